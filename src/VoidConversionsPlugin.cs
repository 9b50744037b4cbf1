using BepInEx;
using BepInEx.Configuration;
using On;
using RoR2.Items;
using RoR2.UI;
using RoR2;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using RoR2.Stats;
using System.Reflection;

namespace FensaNia
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public class VoidConversionsPlugin : BaseUnityPlugin
    {
        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once InconsistentNaming
        public const string PluginAuthor     = "Valmeren";
        public const string PluginName       = "VoidConversions";
        public const string PluginGUID       = PluginAuthor + "." + PluginName;
        public const string PluginVersion    = "1.0.0";

        public List<ItemDef.Pair> voidItemsTranformations;

        public AssetBundle voidIcons;

        // ReSharper disable once ArrangeTypeMemberModifiers
        // ReSharper disable once UnusedMember.Local
        public void Awake()
        {
            Log.Init(Logger);

            voidItemsTranformations = new List<ItemDef.Pair>();
            // The icon bundle lies in this assembly's own folder, whatever the DLL is named.
            voidIcons = AssetBundle.LoadFromFile(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "voidconversions"));

            ItemCatalog.availability.onAvailable += ConvertVoids;

            On.RoR2.Items.ContagiousItemManager.Init += ApplyTransformations;

        }

        private void ConvertVoids()
        {
            AddVoidConversion(RoR2Content.Items.SprintOutOfCombat, DLC1Content.Items.MoveSpeedOnKill, "MoveSpeedOnKill");
            AddVoidConversion(RoR2Content.Items.JumpBoost, DLC3Content.Items.JumpDamageStrike, "JumpDamageStrike");
            AddVoidConversion(RoR2Content.Items.Feather, DLC2Content.Items.KnockBackHitEnemies, "KnockBackHitEnemies");

        }

        private void ApplyTransformations(On.RoR2.Items.ContagiousItemManager.orig_Init orig)
        {
            //modifies the item relationship types, so the game knows about the void transformations
            ItemCatalog.itemRelationships[DLC1Content.ItemRelationshipTypes.ContagiousItem] = ItemCatalog.itemRelationships[DLC1Content.ItemRelationshipTypes.ContagiousItem].Union(voidItemsTranformations).ToArray();
            // The union must run before orig(), so the manager builds its corruption tables with
            // the added pairs included; Union also drops pairs already present.
            orig();
        }

        //sets up the new void item stats, while also adding it to the list
        private void AddVoidConversion(ItemDef baseItem, ItemDef corruptedItem, string corruptedItemName)
        {
            // 1000 is a sentinel outside the tiers checked below, so any tier other than Tier1-3
            // is detected.
            ItemTier tier = (ItemTier)1000;
            if (corruptedItem.tier == ItemTier.Tier1)       //attempting to convert from white
            {
                tier = ItemTier.VoidTier1;
            }
            if (corruptedItem.tier == ItemTier.Tier2)  //attempting to convert from green
            {
                tier = ItemTier.VoidTier2;
            }
            if (corruptedItem.tier == ItemTier.Tier3)      //attempting to convert from red
            {
                tier = ItemTier.VoidTier3;
            }

            // An item in a tier with no void counterpart is left unchanged and no pairing is
            // added.
            if (tier == (ItemTier)1000)     //didnt convert correctly, exit
            {
                return;
            }
            corruptedItem.tier = tier;
            // The asset name must match a sprite in the bundle; the tier is already changed before
            // this load.
            corruptedItem.pickupIconSprite = voidIcons.LoadAsset<Sprite>(corruptedItemName);

            // Each pair maps itemDef1, the standard item, to itemDef2, the item it corrupts into.
            voidItemsTranformations.Add(new ItemDef.Pair() //adds the new transformation
            {
                itemDef1 = baseItem,
                itemDef2 = corruptedItem,
            });
        }
    }
}
