using BepInEx;
using RoR2;
using RoR2.UI;

namespace FensaNia
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public class AutoPauseSoloMultiplayer : BaseUnityPlugin
    {
        public const string PluginAuthor = "Valmeren";
        public const string PluginName = "AutoPauseSoloMultiplayer";
        public const string PluginGUID = PluginAuthor + "." + PluginName;
        public const string PluginVersion = "1.0.0";
        public bool isCurrentlyActive;

        public void Awake()
        {
            Log.Init(Logger);
            isCurrentlyActive = false;
            // Hooking Awake means the check runs each time a pause screen is created, that is,
            // whenever the menu opens.
            On.RoR2.UI.PauseScreenController.Awake += OnPauseMenuOpened;
            On.RoR2.Chat.SendPlayerPausedMessage += SendPlayerPausedMessageOverride;
            On.RoR2.Chat.SendPlayerResumedMessage += SendPlayerResumedMessageOverride;
        }

        private void OnPauseMenuOpened(On.RoR2.UI.PauseScreenController.orig_Awake orig, PauseScreenController self)
        {
            // The original Awake runs first so the pause button object and other fields are set up
            // before they are read or changed.
            orig(self);
            if (!RoR2Application.isInMultiPlayer)
            {
                //Normal Solo game, normal behaviour
            }
            else if (Run.instance.participatingPlayerCount != 1)
            {
                //The run has more than one participating player, so more than one player has joined in the lobby
                //This init has to be here, because the lobby does not know its player count at game start
                if (isCurrentlyActive)
                {
                    // Only restored if this plugin hid it earlier; otherwise the button state is
                    // left as the game set it.
                    ShowPauseButton(self);
                    isCurrentlyActive = false;
                }
            }
            else
            {
                //The run has one participating player, but multiplayer is active:
                //Normal solo behaviour

                //Check if pausing is disabled
                if (!PauseStopController.instance.allowMultiplayerPause)
                {
                    //multiplayer pausing is not allowed, normal behaviour
                    return;
                }
                //Check if it is currently impossible to pause
                //This is for example halcyon seed fight or specific map events
                if (!PauseManager.IsAbleToPause)
                {
                    //It is currently not possible to pause, normal behaviour
                    return;
                }
                // Set before the pause call so the paused chat message it may trigger is
                // suppressed by the chat hooks below.
                isCurrentlyActive = true;
                self.ServerPauseGameButton();
                // Zeroing the timer lets the resume button be used right away instead of after the
                // usual multiplayer delay.
                self.resumeButtonTimer = 0;
                HidePauseButton(self);
            }
        }
        private void HidePauseButton(PauseScreenController screen)
        {
            screen.pauseButtonObject.SetActive(false);
        }
        private void ShowPauseButton(PauseScreenController screen)
        {
            screen.pauseButtonObject.SetActive(true);
        }
        private void SendPlayerPausedMessageOverride(On.RoR2.Chat.orig_SendPlayerPausedMessage orig, string playerName)
        {
            // While the flag is set, the original is skipped, so no paused message reaches chat.
            if (isCurrentlyActive)
            {
                //Mod is active, do nothing
            }
            else orig(playerName);
        }
        private void SendPlayerResumedMessageOverride(On.RoR2.Chat.orig_SendPlayerResumedMessage orig, string playerName)
        {
            // Same rule as the paused message: the resume message is dropped while the flag is
            // set.
            if (isCurrentlyActive)
            {
                //Mod is active, do nothing
            }
            else orig(playerName);
        }
    }
}
