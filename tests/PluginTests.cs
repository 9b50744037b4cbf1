/*
 * Checks three plug-ins against the stub game: pausing a multiplayer run that has one player, the
 * boss's extra lines and pearl drops, and void item conversions; it also checks the log prefix.
 * The hook fields and the game state are static, so the constructor resets them before every test,
 * and parallel runs are off for the same reason. Each test adds its plug-in as a component and
 * drives the game through calls such as Run.Start, OnEnter, Time.Advance and the pause buttons. It
 * then reads the results from Chat.log, PickupDropletController.droplets and the item catalog.
 */
using System;
using System.IO;
using System.Linq;
using EntityStates.BrotherMonster;
using RoR2;
using RoR2.Items;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FensaNia.Tests
{
    public class PluginTests
    {
        // Each test starts on the server of a multiplayer game with no hooks and an empty chat.
        public PluginTests()
        {
            // A plug-in added by an earlier test would otherwise still wrap these methods; null
            // drops every subscriber at once.
            On.RoR2.UI.PauseScreenController.Awake = null;
            On.RoR2.Chat.SendPlayerPausedMessage = null;
            On.RoR2.Chat.SendPlayerResumedMessage = null;
            On.EntityStates.BrotherMonster.SkySpawnState.OnEnter = null;
            On.EntityStates.BrotherMonster.SkyLeapDeathState.OnEnter = null;
            On.RoR2.Items.ContagiousItemManager.Init = null;
            Run.onRunStartGlobal = null;
            // A fresh object drops the onAvailable callbacks of earlier plug-ins, so SetItemDefs
            // fires only this test's.
            ItemCatalog.availability = new ResourceAvailability();
            Chat.log.Clear();
            PickupDropletController.droplets.Clear();
            Time.waiting.Clear();
            PauseManager.isPaused = false;
            // Server and multiplayer both on is the case where the pause and boss behaviour apply;
            // tests that need another case change these values afterwards.
            RoR2Application.isInMultiPlayer = NetworkServer.active = true;
            SceneManager.LoadScene("stage1");
        }

        /// <summary>
        /// Start sets Run.instance and fires onRunStartGlobal, so a plug-in subscribed there sees
        /// this player count.
        /// </summary>
        private static void StartRun(int players) => new Run { participatingPlayerCount = players }.Start();

        /// <summary>
        /// The pause controller, IsAbleToPause and the run must be set before AddComponent. Adding
        /// the component runs Awake and its hooks, and the tests tie their outcome to this state.
        /// </summary>
        private static PauseScreenController OpenPauseMenu(int players, bool allowed = true, bool able = true)
        {
            PauseStopController.instance = new PauseStopController { allowMultiplayerPause = allowed };
            PauseManager.IsAbleToPause = able;
            StartRun(players);
            return new GameObject().AddComponent<PauseScreenController>();
        }

        [Fact]
        public void PauseMenuAloneInMultiplayerPausesAtOnceWithoutChat()
        {
            new GameObject().AddComponent<AutoPauseSoloMultiplayer>();
            var screen = OpenPauseMenu(1);
            // The menu opening alone must pause, with a zero resume timer and the pause button
            // hidden.
            Assert.True(PauseManager.isPaused);
            Assert.Equal(0, screen.resumeButtonTimer);
            Assert.False(screen.pauseButtonObject.activeSelf);
            PauseManager.Resume();
            Assert.False(PauseManager.isPaused);
            // Resume does send the resumed line when paused, so an empty log means the plug-in
            // held back both the pause and the resume line.
            Assert.Empty(Chat.log);
        }

        [Theory]
        [InlineData(false, true, true)]
        [InlineData(true, false, true)]
        [InlineData(true, true, false)]
        public void PauseMenuIsLeftAloneWhereAutoPauseDoesNotApply(bool multiplayer, bool allowed, bool able)
        {
            new GameObject().AddComponent<AutoPauseSoloMultiplayer>();
            RoR2Application.isInMultiPlayer = multiplayer;
            var screen = OpenPauseMenu(1, allowed, able);
            Assert.False(PauseManager.isPaused);
            Assert.True(screen.pauseButtonObject.activeSelf);
            // The Awake body sets the timer to 1 in multiplayer and to 0 otherwise, so this checks
            // that the hook left that value alone.
            Assert.Equal(multiplayer, screen.resumeButtonTimer > 0);
            screen.ServerPauseGameButton();
            PauseManager.Resume();
            // Nothing is held back here: a manual pause and resume both reach chat, in order.
            Assert.Equal(new[] { "PLAYER_PAUSED", "PLAYER_RESUMED" }, Chat.log.Select(line => line.formatStringToken));
        }

        [Fact]
        public void SecondPlayerAfterAnAutoPauseBringsBackTheButtonAndTheChatLines()
        {
            new GameObject().AddComponent<AutoPauseSoloMultiplayer>();
            OpenPauseMenu(1);
            PauseManager.Resume();
            // A second run with two players must not keep what the plug-in changed for the solo
            // run.
            var screen = OpenPauseMenu(2);
            Assert.False(PauseManager.isPaused);
            Assert.True(screen.pauseButtonObject.activeSelf);
            screen.ServerPauseGameButton();
            PauseManager.Resume();
            // Two lines are PLAYER_PAUSED and PLAYER_RESUMED; the earlier solo pause added none.
            Assert.Equal(2, Chat.log.Count);
        }

        [Fact]
        public void BossArrivesWithALineThenTauntsEveryEightSeconds()
        {
            new GameObject().AddComponent<MithrixSurpriseExpandedPlugin>();
            StartRun(1);
            var spawn = new SkySpawnState();
            spawn.OnEnter();
            // The game's own OnEnter body still runs, and exactly one arrival line from the four
            // is added.
            Assert.True(spawn.entered);
            Assert.Contains(Assert.Single(Chat.log).baseToken, new[] { "YOUR END IS NOW.", "RUN, VERMIN.", "TOO SLOW.", "I FOUND YOU." });
            // At 7.5 s no taunt has come yet. After 8.5 s more, 16 s in all, there are two more
            // lines, which fits a taunt at 8 s and another at 16 s.
            Time.Advance(7.5f);
            Assert.Single(Chat.log);
            Time.Advance(8.5f);
            Assert.Equal(3, Chat.log.Count);
            // Taunts use BROTHERHURT_DAMAGEDEALT_ keys numbered 1 to 10.
            Assert.Matches("^BROTHERHURT_DAMAGEDEALT_([1-9]|10)$", Chat.log[2].baseToken);
            Assert.All(Chat.log, line => Assert.Equal("BROTHER_DIALOGUE_FORMAT", line.formatStringToken));
        }

        [Theory]
        [InlineData(true, "moon2")]
        [InlineData(false, "stage1")]
        public void BossSaysAndDropsNothingInTheFinalArenaOrOnAClient(bool server, string scene)
        {
            new GameObject().AddComponent<MithrixSurpriseExpandedPlugin>();
            NetworkServer.active = server;
            SceneManager.LoadScene(scene);
            StartRun(1);
            var spawn = new SkySpawnState();
            var death = new SkyLeapDeathState { characterBody = new CharacterBody() };
            spawn.OnEnter();
            death.OnEnter();
            // Twenty seconds is long enough for taunts and pearl drops to have appeared had they
            // been sent.
            Time.Advance(20);
            Assert.True(spawn.entered && death.entered);
            Assert.Empty(Chat.log);
            Assert.Empty(PickupDropletController.droplets);
        }

        [Fact]
        public void BossLeavesWithAFarewellAndOnePearlPerPlayerEvenlyTurned()
        {
            new GameObject().AddComponent<MithrixSurpriseExpandedPlugin>();
            // Index 7 lets each droplet's pickup be traced back to the pearl.
            RoR2Content.Items.ShinyPearl = new ItemDef { itemIndex = (ItemIndex)7 };
            StartRun(3);
            new SkySpawnState().OnEnter();
            new SkyLeapDeathState { characterBody = new CharacterBody { footPosition = new Vector3(1, 2, 3) } }.OnEnter();
            // Entry 0 is the arrival line, so entry 1 is the farewell.
            Assert.Contains(Chat.log[1].baseToken, new[] { "BE GONE, VERMIN.", "INSIGNIFICANT - AND POINTLESS." });
            Time.Advance(0.9f);
            // At 0.9 s nothing has dropped yet; by 20.9 s there are three droplets, one for each
            // of the three players.
            Assert.Empty(PickupDropletController.droplets);
            Time.Advance(20);
            // Still two lines: the death stopped the taunts that the spawn started.
            Assert.Equal(2, Chat.log.Count);
            var droplets = PickupDropletController.droplets;
            Assert.Equal(3, droplets.Count);
            for (int i = 0; i < 3; i++)
            {
                Vector3 a = droplets[i].velocity, b = droplets[(i + 1) % 3].velocity;
                Assert.Equal((ItemIndex)7, droplets[i].pickup.pickupIndex.itemIndex);
                // The drop point is the foot position plus 3 upward: (1, 2, 3) becomes (1, 5, 3).
                Assert.Equal("(1.00, 5.00, 3.00)", droplets[i].position.ToString());
                Assert.Equal(40, a.y, 3);
                // With equal horizontal speeds this ratio is cos 120°, so the three pearls fly out
                // 360/3 = 120° apart.
                Assert.Equal(-0.5, (a.x * b.x + a.z * b.z) / (a.x * a.x + a.z * a.z), 3);
            }
        }

        [Fact]
        public void NewRunEndsATauntLoop()
        {
            new GameObject().AddComponent<MithrixSurpriseExpandedPlugin>();
            StartRun(1);
            new SkySpawnState().OnEnter();
            // The second run's start must end the first run's taunt loop, so 20 s later only the
            // arrival line remains.
            StartRun(1);
            Time.Advance(20);
            Assert.Single(Chat.log);
        }

        // SprintOutOfCombat, JumpBoost, Feather, then the three items they corrupt into.
        private static ItemDef[] ConvertItems(ItemTier knockBackTier, Func<ItemDef[], ItemDef.Pair> ownPair)
        {
            new GameObject().AddComponent<VoidConversionsPlugin>();
            // Items 3 to 5 start in Tier1, Tier2 and the given tier; the test then checks whether
            // the plug-in moved each of them to the matching void tier.
            var items = new[] { ItemTier.Tier1, ItemTier.Tier1, ItemTier.Tier1, ItemTier.Tier1, ItemTier.Tier2, knockBackTier }.Select(tier => new ItemDef { tier = tier }).ToArray();
            (RoR2Content.Items.SprintOutOfCombat, RoR2Content.Items.JumpBoost, RoR2Content.Items.Feather) = (items[0], items[1], items[2]);
            (DLC1Content.Items.MoveSpeedOnKill, DLC3Content.Items.JumpDamageStrike, DLC2Content.Items.KnockBackHitEnemies) = (items[3], items[4], items[5]);
            // Only the caller's pair is present beforehand, so the test can see which pairs the
            // plug-in appends.
            ItemCatalog.itemRelationships[DLC1Content.ItemRelationshipTypes.ContagiousItem] = new[] { ownPair(items) };
            // This numbers the items 0 to 5 and fires onAvailable; Init then builds the corruption
            // table from the relationship pairs.
            ItemCatalog.SetItemDefs(items);
            ContagiousItemManager.Init();
            return items;
        }

        [Fact]
        public void VoidConversionsJoinTheVoidTiersAndTheCorruptionTable()
        {
            var own = new ItemDef.Pair { itemDef1 = new ItemDef(), itemDef2 = new ItemDef() };
            var items = ConvertItems(ItemTier.Tier3, _ => own);
            Assert.Equal(new[] { ItemTier.VoidTier1, ItemTier.VoidTier2, ItemTier.VoidTier3 }, items.Skip(3).Select(item => item.tier));
            Assert.Equal(new[] { "MoveSpeedOnKill", "JumpDamageStrike", "KnockBackHitEnemies" }, items.Skip(3).Select(item => item.pickupIconSprite.name));
            // Four pairs: the caller's own pair plus the three added ones.
            Assert.Equal(4, ItemCatalog.itemRelationships[DLC1Content.ItemRelationshipTypes.ContagiousItem].Length);
            Assert.Equal(own.itemDef2, ContagiousItemManager.corruptionTable[own.itemDef1]);
            // The first three items corrupt, in order, into the last three.
            Assert.Equal(items.Skip(3), items.Take(3).Select(item => ContagiousItemManager.corruptionTable[item]));
        }

        [Fact]
        public void ItemOfAnotherTierOrAPairAlreadyPresentIsNotAdded()
        {
            // The own pair already maps items[0] to items[3], and items[5] is Boss rather than
            // Tier3. So only items[1] gets a new pair, and items[5] keeps its tier and stays
            // without an icon.
            var items = ConvertItems(ItemTier.Boss, all => new ItemDef.Pair { itemDef1 = all[0], itemDef2 = all[3] });
            Assert.Equal(ItemTier.Boss, items[5].tier);
            Assert.Null(items[5].pickupIconSprite);
            Assert.Equal(new[] { items[0], items[1] }, ItemCatalog.itemRelationships[DLC1Content.ItemRelationshipTypes.ContagiousItem].Select(pair => pair.itemDef1));
        }

        [Fact]
        public void LogPrefixesTheCallersFileAndLine()
        {
            var output = new StringWriter();
            // The console is captured because the stub logger writes straight to it; standard
            // output is restored before the assertion so later tests print normally.
            Console.SetOut(output);
            new GameObject().AddComponent<VoidConversionsPlugin>();
            Log.Warning("hello");
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
            // "Warning" is exactly seven characters, so the -7 padding adds no space. The source
            // is VoidConversions, followed by this file's name and the calling line.
            Assert.Matches(@"^\[Warning:VoidConversions\] \[PluginTests\.cs:\d+\] hello$", output.ToString().Trim());
        }
    }
}
