// The example host: loads the plug-ins from FensaNia.dll as the mod loader does, then plays the
// game's part through the stand-in in stubs/. Usage: [participating players] [scene name]
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using EntityStates.BrotherMonster;
using RoR2;
using RoR2.Items;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

int players = args.Length > 0 ? int.Parse(args[0]) : 1;
string scene = args.Length > 1 ? args[1] : "stage1";

// As the mod loader: every public plug-in type in the DLL becomes a component, so its Awake runs.
string folder = Assembly.GetExecutingAssembly().GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "PluginFolder").Value;
foreach (Type type in Assembly.LoadFrom(Path.Combine(folder, "FensaNia.dll")).GetExportedTypes())
{
    var plugin = type.GetCustomAttribute<BepInPlugin>();
    if (plugin != null && typeof(BaseUnityPlugin).IsAssignableFrom(type))
    {
        new GameObject().AddComponent(type);
        Console.WriteLine($"Loaded {plugin.GUID}: {plugin.Name} {plugin.Version}");
    }
}

// As the game: the items, one of its own corruption pairs, then the catalog and the manager.
ItemDef Item(string name, ItemTier tier) => new ItemDef { name = name, tier = tier };
RoR2Content.Items.SprintOutOfCombat = Item("SprintOutOfCombat", ItemTier.Tier1);
RoR2Content.Items.JumpBoost = Item("JumpBoost", ItemTier.Tier1);
RoR2Content.Items.Feather = Item("Feather", ItemTier.Tier1);
RoR2Content.Items.ShinyPearl = Item("ShinyPearl", ItemTier.Boss);
DLC1Content.Items.MoveSpeedOnKill = Item("MoveSpeedOnKill", ItemTier.Tier1);
DLC3Content.Items.JumpDamageStrike = Item("JumpDamageStrike", ItemTier.Tier2);
DLC2Content.Items.KnockBackHitEnemies = Item("KnockBackHitEnemies", ItemTier.Tier3);
var bear = Item("Bear", ItemTier.Tier1);
var bearVoid = Item("BearVoid", ItemTier.VoidTier1);
ItemCatalog.itemRelationships[DLC1Content.ItemRelationshipTypes.ContagiousItem] = new[] { new ItemDef.Pair { itemDef1 = bear, itemDef2 = bearVoid } };
ItemCatalog.SetItemDefs(new[] { RoR2Content.Items.SprintOutOfCombat, RoR2Content.Items.JumpBoost, RoR2Content.Items.Feather, RoR2Content.Items.ShinyPearl,
    DLC1Content.Items.MoveSpeedOnKill, DLC3Content.Items.JumpDamageStrike, DLC2Content.Items.KnockBackHitEnemies, bear, bearVoid });
ContagiousItemManager.Init();
foreach (var item in new[] { DLC1Content.Items.MoveSpeedOnKill, DLC3Content.Items.JumpDamageStrike, DLC2Content.Items.KnockBackHitEnemies })
{
    Console.WriteLine($"{item.name}: {item.tier}, icon {item.pickupIconSprite?.name ?? "none"}");
}
foreach (var corruption in ContagiousItemManager.corruptionTable)
{
    Console.WriteLine($"Corrupts: {corruption.Key.name} -> {corruption.Value.name}");
}

// A multiplayer run on the server; the player opens the pause menu, then closes it.
NetworkServer.active = true;
RoR2Application.isInMultiPlayer = true;
PauseStopController.instance = new PauseStopController { allowMultiplayerPause = true };
PauseManager.IsAbleToPause = true;
SceneManager.LoadScene(scene);
new Run { participatingPlayerCount = players }.Start();
var screen = new GameObject().AddComponent<PauseScreenController>();
Console.WriteLine($"{players} player(s) in {scene}: paused {PauseManager.isPaused}, resume timer {screen.resumeButtonTimer}, pause button shown {screen.pauseButtonObject.activeSelf}");
PauseManager.Resume();

// The boss sky-spawns, 17 seconds pass, the boss leaves, 1 second passes.
var boss = new CharacterBody { footPosition = new Vector3(10, 0, 5) };
new SkySpawnState { characterBody = boss }.OnEnter();
Time.Advance(17);
new SkyLeapDeathState { characterBody = boss }.OnEnter();
Time.Advance(1);

foreach (var line in Chat.log)
{
    Console.WriteLine($"Chat: {line.formatStringToken} {line.baseToken}");
}
foreach (var droplet in PickupDropletController.droplets)
{
    Console.WriteLine($"Droplet: {ItemCatalog.itemDefs[(int)droplet.pickup.pickupIndex.itemIndex].name} at {droplet.position}, velocity {droplet.velocity}");
}
