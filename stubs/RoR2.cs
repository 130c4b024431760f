// Plain stand-in for the game (RoR2, RoR2.ContentManagement): only the members that the plugin and
// the other stand-ins call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MonoMod.RuntimeDetour;
using RoR2.ContentManagement;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public enum ItemIndex { None = -1 }

    /// <summary>
    /// The game also has VoidTier2, VoidTier3, VoidBoss and AssignedAtRuntime, which this stub
    /// leaves out. Program.Start makes one game item per value listed here, which gives seven.
    /// </summary>
    public enum ItemTier { Tier1, Tier2, Tier3, Lunar, Boss, NoTier, VoidTier1 }

    public class ItemDef : ScriptableObject
    {
        public ItemIndex itemIndex = ItemIndex.None;
        public ItemTier tier;
    }

    public class BuffDef : ScriptableObject { }

    public static class ItemCatalog
    {
        /// <summary>Built by ContentManager.LoadContentPacks; each item's itemIndex is its place here.</summary>
        public static ItemDef[] allItemDefs;
    }

    public class Inventory : MonoBehaviour
    {
        private readonly Dictionary<ItemIndex, int> itemStacks = new Dictionary<ItemIndex, int>();

        /// <summary>Raised on the server after items are given.</summary>
        public static event Action<Inventory, ItemIndex, int> onServerItemGiven;

        public int GetItemCount(ItemIndex itemIndex) => itemStacks.TryGetValue(itemIndex, out var count) ? count : 0;

        public int GetItemCount(ItemDef itemDef) => itemDef ? GetItemCount(itemDef.itemIndex) : 0;

        /// <summary>Only the server gives items; on a client this does nothing.</summary>
        public void GiveItem(ItemIndex itemIndex, int count = 1)
        {
            if (!NetworkServer.active) return;
            itemStacks[itemIndex] = GetItemCount(itemIndex) + count;
            onServerItemGiven?.Invoke(this, itemIndex, count);
        }

        public void RemoveItem(ItemIndex itemIndex, int count = 1) => itemStacks[itemIndex] = Math.Max(0, GetItemCount(itemIndex) - count);
    }

    public class HealthComponent : MonoBehaviour
    {
        public bool alive = true;
    }

    public class CharacterBody : MonoBehaviour
    {
        public Inventory inventory;
        public HealthComponent healthComponent;
        public Transform coreTransform;
        public readonly List<BuffDef> buffs = new List<BuffDef>();

        public float baseDamage, baseMaxHealth, baseMoveSpeed, baseAttackSpeed, baseArmor, baseCrit, baseRegen, baseJumpPower, baseMaxShield;
        public float damage, maxHealth, moveSpeed, attackSpeed, armor, crit, critMultiplier, regen, jumpPower, maxShield;

        /// <summary>One frame of the body; hookable, its own part recalculates the stats.</summary>
        public void FixedUpdate() => Hook.Call(MethodBase.GetCurrentMethod(), (CharacterBody body) => body.RecalculateStats(), this);

        /// <summary>Hookable; its own part sets each stat from its base.</summary>
        public void RecalculateStats() => Hook.Call(MethodBase.GetCurrentMethod(), (CharacterBody body) => body.SetBaseStats(), this);

        private void SetBaseStats()
        {
            damage = baseDamage;
            maxHealth = baseMaxHealth;
            moveSpeed = baseMoveSpeed;
            attackSpeed = baseAttackSpeed;
            armor = baseArmor;
            crit = baseCrit;
            critMultiplier = 2f;
            regen = baseRegen;
            jumpPower = baseJumpPower;
            maxShield = baseMaxShield;
        }

        public bool HasBuff(BuffDef buffDef) => buffs.Contains(buffDef);

        /// <summary>
        /// This stub recalculates the stats at once and has no server check. The game's AddBuff is
        /// server-only and instead marks the stats dirty for a later recalculation.
        /// </summary>
        public void AddBuff(BuffDef buffDef)
        {
            buffs.Add(buffDef);
            RecalculateStats();
        }

        public void RemoveBuff(BuffDef buffDef)
        {
            buffs.Remove(buffDef);
            RecalculateStats();
        }
    }

    public class TeleporterInteraction : MonoBehaviour
    {
        /// <summary>The teleporter that woke last.</summary>
        public static TeleporterInteraction instance;
        public bool isCharging;

        private void Awake() => instance = this;
    }

    public class HoldoutZoneController : MonoBehaviour
    {
        public float currentRadius;
    }
}

namespace RoR2.ContentManagement
{
    public interface IContentPackProvider
    {
        string identifier { get; }
        IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args);
        IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args);
        IEnumerator FinalizeAsync(FinalizeAsyncArgs args);
    }

    public class NamedAssetCollection<T> : List<T>
    {
        public void Add(T[] assets) => AddRange(assets);
    }

    public class ContentPack
    {
        public NamedAssetCollection<ItemDef> itemDefs = new NamedAssetCollection<ItemDef>();
        public NamedAssetCollection<BuffDef> buffDefs = new NamedAssetCollection<BuffDef>();

        public static void Copy(ContentPack from, ContentPack to)
        {
            to.itemDefs.Add(from.itemDefs.ToArray());
            to.buffDefs.Add(from.buffDefs.ToArray());
        }
    }

    /// <summary>
    /// Keeps nothing of the pack it is given, while the game's ReadOnlyContentPack is a read-only
    /// view over that pack.
    /// </summary>
    public readonly struct ReadOnlyContentPack
    {
        public ReadOnlyContentPack(ContentPack contentPack) { }
    }

    /// <summary>There is no loading screen here, so progress goes nowhere.</summary>
    public class ContentLoadArgs
    {
        public void ReportProgress(float progress) { }
    }

    public class LoadStaticContentAsyncArgs : ContentLoadArgs { }

    public class GetContentPackAsyncArgs : ContentLoadArgs
    {
        public ContentPack output = new ContentPack();
    }

    public class FinalizeAsyncArgs : ContentLoadArgs { }

    public static class ContentManager
    {
        public delegate void AddContentPackProviderDelegate(IContentPackProvider provider);

        public static event Action<AddContentPackProviderDelegate> collectContentPackProviders;

        public static readonly List<ContentPack> allLoadedContentPacks = new List<ContentPack>();

        /// <summary>The game's content loading; the item catalog holds the game's items, then the packs'.</summary>
        public static void LoadContentPacks(params ItemDef[] gameItems)
        {
            var providers = new List<IContentPackProvider>();
            collectContentPackProviders?.Invoke(providers.Add);
            foreach (var provider in providers) RunToEnd(provider.LoadStaticContentAsync(new LoadStaticContentAsyncArgs()));
            foreach (var provider in providers)
            {
                var args = new GetContentPackAsyncArgs();
                RunToEnd(provider.GenerateContentPackAsync(args));
                allLoadedContentPacks.Add(args.output);
            }
            ItemCatalog.allItemDefs = gameItems.Concat(allLoadedContentPacks.SelectMany(pack => pack.itemDefs)).ToArray();
            for (int i = 0; i < ItemCatalog.allItemDefs.Length; i++) ItemCatalog.allItemDefs[i].itemIndex = (ItemIndex)i;
            foreach (var provider in providers) RunToEnd(provider.FinalizeAsync(new FinalizeAsyncArgs()));
        }

        private static void RunToEnd(IEnumerator coroutine)
        {
            while (coroutine.MoveNext()) { }
        }
    }
}
