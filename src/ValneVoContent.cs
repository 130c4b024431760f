/*
 * Loads the mod's items and buff from an asset bundle, gives them to the game as a content pack,
 * then wires up their effects. The content manager calls the three provider steps in turn. Static
 * loading fills the shared pack from the bundle, generation copies it into the game's output, and
 * finalization installs the hooks. Only defs that loaded are registered, and an error is logged
 * for each one that did not. Finalization subscribes the server item-given handler, starts the
 * idol controller and adds a per-stack stat bonus for the first item.
 */
using RoR2.ContentManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BepInEx;
using RoR2;
using System.Linq;
using System;
using R2API;
using UnityEngine.Networking;

namespace ValneVo
{
    public class ValneVoContent : IContentPackProvider
    {
        /// <summary>
        /// Ties this pack to the plugin's GUID.
        /// </summary>
        public string identifier => ValneVoMain.GUID;
        /// <summary>
        /// Static, so the loading step and the generation step fill and copy the same pack.
        /// </summary>
        internal static ContentPack ValneVoContentPack { get; } = new ContentPack();
        
        private static ItemDef _myItem;
        private static ItemDef _allItemsItem;
        private static ItemDef _allItemsItemConsumed;
        private static ItemDef _idolItem;
        private static BuffDef _idolBuff;
        private static AssetBundle _myBundle;

        /// <summary>
        /// Builds a new read-only wrapper around the shared pack on every access.
        /// </summary>
        public static ReadOnlyContentPack readOnlyContentPack => new ReadOnlyContentPack(ValneVoContentPack);

        public IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args)
        {
            // Reads the file at ValneVoMain.assetBundleDir and reports its progress once per frame
            // until loading finishes.
            var asyncOperation = AssetBundle.LoadFromFileAsync(ValneVoMain.assetBundleDir);
            while (!asyncOperation.isDone)
            {
                args.ReportProgress(asyncOperation.progress);
                yield return null;
            }
            _myBundle = asyncOperation.assetBundle;

            _myItem = _myBundle.LoadAsset<ItemDef>("MyItem");
            _allItemsItem = _myBundle.LoadAsset<ItemDef>("AllItemsItem");
            _allItemsItemConsumed = _myBundle.LoadAsset<ItemDef>("AllItemsItemConsumed");
            _idolItem = _myBundle.LoadAsset<ItemDef>("IdolOfTheMountain");
            _idolBuff = _myBundle.LoadAsset<BuffDef>("bdIdolOfTheMountain");

            // Collecting into a list means a missing asset is skipped instead of a null def being
            // registered.
            var newItems = new List<ItemDef>();
            if (_myItem != null) newItems.Add(_myItem); else ValneVoMain.LogError("Failed to load asset: MyItem");
            if (_allItemsItem != null) newItems.Add(_allItemsItem); else ValneVoMain.LogError("Failed to load asset: AllItemsItem");
            if (_allItemsItemConsumed != null) newItems.Add(_allItemsItemConsumed); else ValneVoMain.LogError("Failed to load asset: AllItemsItemConsumed");
            if (_idolItem != null) newItems.Add(_idolItem); else ValneVoMain.LogError("Failed to load asset: IdolOfTheMountain");

            ValneVoContentPack.itemDefs.Add(newItems.ToArray());
            // If the buff is missing, the idol item is still registered, but
            // IdolOfTheMountainController.Init returns early and leaves it without effect.
            if (_idolBuff != null) ValneVoContentPack.buffDefs.Add(new BuffDef[] { _idolBuff });
            
            args.ReportProgress(1f);
        }

        public IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args)
        {
            // Hands the game a copy of everything gathered during static loading.
            ContentPack.Copy(ValneVoContentPack, args.output);
            args.ReportProgress(1f);
            yield break;
        }

        public IEnumerator FinalizeAsync(FinalizeAsyncArgs args)
        {
            Inventory.onServerItemGiven += OnServerItemGiven;
            
            // Passes the defs and bundle loaded above; the idol hooks read them each tick.
            IdolOfTheMountainController.Init(_idolItem, _idolBuff, _myBundle);

            RecalculateStatsAPI.GetStatCoefficients += (sender, statArgs) =>
            {
                if (!sender.inventory) return;
                int itemCount = sender.inventory.GetItemCount(_myItem);
                // For example, 3 stacks give +30% to each multiplier and +3 crit chance.
                if (itemCount > 0)
                {
                    statArgs.attackSpeedMultAdd += 0.1f * itemCount;
                    statArgs.critDamageMultAdd += 0.1f * itemCount;
                    statArgs.damageMultAdd += 0.1f * itemCount;
                    statArgs.healthMultAdd += 0.1f * itemCount;
                    statArgs.jumpPowerMultAdd += 0.1f * itemCount;
                    statArgs.moveSpeedMultAdd += 0.1f * itemCount;
                    statArgs.regenMultAdd += 0.1f * itemCount;
                    statArgs.shieldMultAdd += 0.1f * itemCount;
                    statArgs.critAdd += 1f * itemCount;
                }
            };

            args.ReportProgress(1f);
            yield break;
        }

        /// <summary>
        /// Grants one of every Common, Uncommon, Legendary and Boss item when the all-items item is given, then swaps it for its consumed version.
        /// </summary>
        private void OnServerItemGiven(Inventory inventory, ItemIndex itemIndex, int count)
        {
            // Item grants happen only on the server; this check stops other machines from running
            // the grant loop.
            if (!NetworkServer.active) return;
            if (_allItemsItem == null) return;

            if (itemIndex == _allItemsItem.itemIndex && count > 0)
            {
                foreach (var itemDef in ItemCatalog.allItemDefs)
                {
                    if (itemDef == null) continue;

                    // Skipping the item itself and its consumed form keeps the loop from granting
                    // either of them.
                    if (itemDef.itemIndex != _allItemsItem.itemIndex)
                    {
                        if (_allItemsItemConsumed == null || itemDef.itemIndex != _allItemsItemConsumed.itemIndex)
                        {
                            // Only these four tiers are granted, so lunar, void and untiered items
                            // are left out.
                            if (itemDef.tier == ItemTier.Tier1 || itemDef.tier == ItemTier.Tier2 || itemDef.tier == ItemTier.Tier3 || itemDef.tier == ItemTier.Boss)
                            {
                                // Gives one of each item whatever the count, so receiving 3 at
                                // once still yields a single set.
                                inventory.GiveItem(itemDef.itemIndex, 1);
                            }
                        }
                    }
                }

                // Every given copy is removed and the same number of consumed copies added, e.g. 2
                // in and 2 consumed out; if the consumed def is missing, the item simply
                // disappears.
                inventory.RemoveItem(_allItemsItem.itemIndex, count);

                if (_allItemsItemConsumed != null)
                {
                    inventory.GiveItem(_allItemsItemConsumed.itemIndex, count);
                }
            }
        }

        /// <summary>
        /// Called by ContentManager when it is ready to start collecting ContentPacks
        /// </summary>
        /// <param name="addContentPackProvider">Action to call to register this IContentPackProvider</param>
        private void AddSelf(ContentManager.AddContentPackProviderDelegate addContentPackProvider)
        {
            // Registers this instance so the content manager will call the three loading steps
            // above.
            addContentPackProvider(this);
        }

        internal ValneVoContent()
        {
            // Registration is delayed until the content manager collects providers, so creating
            // the object in Awake is enough.
            ContentManager.collectContentPackProviders += AddSelf;
        }
    }
}
