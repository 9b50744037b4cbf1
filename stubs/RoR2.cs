// Stand-in for the game: only what the plug-ins in src/ call, plus the host's calls to start a
// run, set the item defs, resume, and read the chat log, the droplets and the corruption table.
// Not the real game. Each hooked method runs its On.* hooks around its own body.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RoR2
{
    public static class RoR2Application
    {
        public static bool isInMultiPlayer;
    }

    public class Run
    {
        public static Run instance;
        public static Action<Run> onRunStartGlobal;
        public int participatingPlayerCount;
        public int stageClearCount;

        public void Start()
        {
            instance = this;
            onRunStartGlobal?.Invoke(this);
        }
    }

    public class PauseStopController
    {
        public static PauseStopController instance;
        public bool allowMultiplayerPause;
    }

    public static class PauseManager
    {
        public static bool IsAbleToPause;
        public static bool isPaused;

        // The player closes the pause menu: a paused game resumes and says so in chat.
        public static void Resume()
        {
            if (isPaused)
            {
                isPaused = false;
                Chat.SendPlayerResumedMessage("Player");
            }
        }
    }

    public static class Chat
    {
        public static List<ChatMessageBase> log = new List<ChatMessageBase>();

        public class ChatMessageBase
        {
            public string formatStringToken, baseToken;
        }

        public class NpcChatMessage : ChatMessageBase
        {
            public GameObject sender;
        }

        /// <summary>
        /// Only appends to a local list, where the real game sends the message over the network to
        /// every client.
        /// </summary>
        public static void SendBroadcastChat(ChatMessageBase message) => log.Add(message);

        public static void SendPlayerPausedMessage(string playerName) =>
            On.RoR2.Chat.ChainPaused(name => SendBroadcastChat(new ChatMessageBase { formatStringToken = "PLAYER_PAUSED", baseToken = name }))(playerName);

        public static void SendPlayerResumedMessage(string playerName) =>
            On.RoR2.Chat.ChainResumed(name => SendBroadcastChat(new ChatMessageBase { formatStringToken = "PLAYER_RESUMED", baseToken = name }))(playerName);
    }

    public class CharacterBody
    {
        public Vector3 footPosition;
    }

    public enum ItemIndex { None = -1 }

    /// <summary>
    /// Lacks the game's Lunar and NoTier tiers, so every value after Tier3 differs from the real
    /// enum.
    /// </summary>
    public enum ItemTier { Tier1, Tier2, Tier3, Boss, VoidTier1, VoidTier2, VoidTier3 }

    public class ItemDef : UnityEngine.Object
    {
        public ItemTier tier;
        public Sprite pickupIconSprite;
        public ItemIndex itemIndex = ItemIndex.None;

        public struct Pair
        {
            public ItemDef itemDef1, itemDef2;
        }
    }

    public class ItemRelationshipType : UnityEngine.Object { }

    public class ResourceAvailability
    {
        public Action onAvailable;
    }

    public static class ItemCatalog
    {
        public static ItemDef[] itemDefs = new ItemDef[0];
        public static ResourceAvailability availability = new ResourceAvailability();
        public static Dictionary<ItemRelationshipType, ItemDef.Pair[]> itemRelationships = new Dictionary<ItemRelationshipType, ItemDef.Pair[]>();

        public static void SetItemDefs(ItemDef[] defs)
        {
            itemDefs = defs;
            for (int i = 0; i < defs.Length; i++)
            {
                defs[i].itemIndex = (ItemIndex)i;
            }
            availability.onAvailable?.Invoke();
        }
    }

    public struct PickupIndex
    {
        public ItemIndex itemIndex;
    }

    public static class PickupCatalog
    {
        /// <summary>
        /// Wraps the item index with no lookup, so even ItemIndex.None gives a pickup; the real
        /// catalog maps through its own table and gives PickupIndex.none for an unknown item.
        /// </summary>
        public static PickupIndex FindPickupIndex(ItemIndex itemIndex) => new PickupIndex { itemIndex = itemIndex };
    }

    public struct UniquePickup
    {
        public PickupIndex pickupIndex;
        public UniquePickup(PickupIndex pickupIndex) => this.pickupIndex = pickupIndex;
    }

    public class PickupDropletController
    {
        public static List<PickupDropletController> droplets = new List<PickupDropletController>();
        public UniquePickup pickup;
        public Vector3 position, velocity;

        /// <summary>
        /// Ignores the last argument and only records the call in a list, where the real one spawns
        /// a droplet object on the network.
        /// </summary>
        public static void CreatePickupDroplet(UniquePickup pickup, Vector3 position, Vector3 velocity, bool flag) =>
            droplets.Add(new PickupDropletController { pickup = pickup, position = position, velocity = velocity });
    }

    // The game's content; the host fills the item fields.
    public static class RoR2Content
    {
        public static class Items
        {
            public static ItemDef SprintOutOfCombat, JumpBoost, Feather, ShinyPearl;
        }
    }

    public static class DLC1Content
    {
        public static class Items
        {
            public static ItemDef MoveSpeedOnKill;
        }

        public static class ItemRelationshipTypes
        {
            public static ItemRelationshipType ContagiousItem = new ItemRelationshipType { name = "ContagiousItem" };
        }
    }

    public static class DLC2Content
    {
        public static class Items
        {
            public static ItemDef KnockBackHitEnemies;
        }
    }

    public static class DLC3Content
    {
        public static class Items
        {
            public static ItemDef JumpDamageStrike;
        }
    }
}

namespace RoR2.Items
{
    public static class ContagiousItemManager
    {
        // Each base item and the item it corrupts into, built by Init.
        public static Dictionary<ItemDef, ItemDef> corruptionTable = new Dictionary<ItemDef, ItemDef>();

        public static void Init() => On.RoR2.Items.ContagiousItemManager.Chain(() =>
            corruptionTable = ItemCatalog.itemRelationships[DLC1Content.ItemRelationshipTypes.ContagiousItem].ToDictionary(pair => pair.itemDef1, pair => pair.itemDef2))();
    }
}

namespace RoR2.UI
{
    public class PauseScreenController : MonoBehaviour
    {
        public GameObject pauseButtonObject;
        public float resumeButtonTimer;

        private void Awake() => On.RoR2.UI.PauseScreenController.Chain(self =>
        {
            self.pauseButtonObject = new GameObject();
            self.resumeButtonTimer = RoR2Application.isInMultiPlayer ? 1f : 0f;
        })(this);

        public void ServerPauseGameButton()
        {
            PauseManager.isPaused = true;
            Chat.SendPlayerPausedMessage("Player");
        }
    }
}

namespace RoR2.Networking
{
    public class NetworkManagerSystem { }
}

namespace RoR2.Skills
{
    public class SkillDef { }
}

namespace RoR2.Stats
{
    public class StatDef { }
}

namespace EntityStates
{
    public class EntityState
    {
        public RoR2.CharacterBody characterBody;
        public bool entered;
    }
}

namespace EntityStates.BrotherMonster
{
    public class SkySpawnState : EntityState
    {
        public void OnEnter() => On.EntityStates.BrotherMonster.SkySpawnState.Chain(self => self.entered = true)(this);
    }

    public class SkyLeapDeathState : EntityState
    {
        public void OnEnter() => On.EntityStates.BrotherMonster.SkyLeapDeathState.Chain(self => self.entered = true)(this);
    }
}
