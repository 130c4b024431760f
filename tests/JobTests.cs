/*
 * Tests the plugin's behaviour through the host. StartFixture runs Program.Start once for the test
 * class, so the catalog, the loaded packs and the plugin's hooks are set up once and shared by
 * every test. Each test builds fresh players with Program.Player and drives them through items,
 * position, teleporter state and FixedUpdate, which runs the hooked stat recalculation. Stats
 * rounds nine stats to three decimals so that float error does not fail the comparisons, and
 * baseStats is what a body with no plugin effect shows.
 */
using System;
using System.Linq;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;
using UnityEngine.Networking;
using Example;
using Xunit;

namespace ValneVo.Tests
{
    /// <summary>Starts once per run, as the game does.</summary>
    public class StartFixture
    {
        public StartFixture() => Program.Start();
    }

    public class JobTests : IClassFixture<StartFixture>
    {
        /// <summary>
        /// Single throws unless exactly one catalog item has the name.
        /// </summary>
        private static ItemIndex Item(string name) => ItemCatalog.allItemDefs.Single(def => def.name == name).itemIndex;

        /// <summary>damage, maxHealth, moveSpeed, attackSpeed, jumpPower, armor, crit, critMultiplier and regen.</summary>
        private static double[] Stats(CharacterBody body) => new[] { body.damage, body.maxHealth, body.moveSpeed, body.attackSpeed, body.jumpPower,
            body.armor, body.crit, body.critMultiplier, body.regen }.Select(value => Math.Round(value, 3)).ToArray();

        private static readonly double[] baseStats = { 12, 110, 7, 1, 15, 0, 1, 2, 1 };

        [Fact]
        public void LoadingPutsThePluginItemsAfterTheGameItemsAndItsBuffInItsPack()
        {
            var names = new[] { "MyItem", "AllItemsItem", "AllItemsItemConsumed", "IdolOfTheMountain" };
            // Skip(7) passes over the game items that Program.Start made, one per ItemTier value.
            Assert.Equal(names, ItemCatalog.allItemDefs.Skip(7).Select(def => def.name));
            // Each item's itemIndex must equal its own place in the catalog.
            Assert.All(ItemCatalog.allItemDefs, def => Assert.Same(def, ItemCatalog.allItemDefs[(int)def.itemIndex]));
            Assert.Equal("bdIdolOfTheMountain", ContentManager.allLoadedContentPacks.SelectMany(pack => pack.buffDefs).Single().name);
        }

        [Fact]
        public void EachMyItemStackAddsTenPercentAndOneCrit()
        {
            var holder = Program.Player();
            var other = Program.Player();
            holder.inventory.GiveItem(Item("MyItem"), 3);
            holder.FixedUpdate();
            other.FixedUpdate();
            // Three stacks add 30% to damage, health, speed, attack speed, jump power and regen,
            // e.g. 12 × 1.3 = 15.6; they add 0.3 to the crit multiplier (2 to 2.3) and 3 to crit
            // (1 to 4).
            Assert.Equal(new[] { 15.6, 143, 9.1, 1.3, 19.5, 0, 4, 2.3, 1.3 }, Stats(holder));
            Assert.Equal(baseStats, Stats(other));
        }

        [Fact]
        public void AllItemsItemGrantsOneOfEachTieredItemAndTurnsConsumed()
        {
            var tiers = new[] { ItemTier.Tier1, ItemTier.Tier2, ItemTier.Tier3, ItemTier.Boss };
            foreach (var count in new[] { 1, 3 })
            {
                // A fresh player for each count keeps the first round's stacks out of the second.
                var inventory = Program.Player().inventory;
                inventory.GiveItem(Item("AllItemsItem"), count);
                var others = ItemCatalog.allItemDefs.Where(def => !def.name.StartsWith("AllItemsItem"));
                // Even three stacks give just one of each item in those four tiers, and items of
                // any other tier get none.
                Assert.All(others, def => Assert.Equal(tiers.Contains(def.tier) ? 1 : 0, inventory.GetItemCount(def)));
                Assert.Equal(0, inventory.GetItemCount(Item("AllItemsItem")));
                Assert.Equal(count, inventory.GetItemCount(Item("AllItemsItemConsumed")));
            }
        }

        [Fact]
        public void IdolGivesBuffIconAndBonusOnlyInsideTheChargingZone()
        {
            var teleporter = new GameObject().AddComponent<TeleporterInteraction>();
            teleporter.gameObject.AddComponent<HoldoutZoneController>().currentRadius = 10f;
            var body = Program.Player();
            var buff = ContentManager.allLoadedContentPacks.SelectMany(pack => pack.buffDefs).Single();
            body.inventory.GiveItem(Item("IdolOfTheMountain"), 2);

            // Each action is one way of losing the bonus: walking out of the zone, the teleporter
            // stopping, or losing the items. Each round first puts the body back inside.
            foreach (var leave in new Action[] { () => body.transform.position = new Vector3(20f, 0f, 0f), () => teleporter.isCharging = false,
                () => body.inventory.RemoveItem(Item("IdolOfTheMountain"), 2) })
            {
                // (3, 0, 4) is 5 away from the teleporter at the origin, so it is inside the
                // radius of 10, while (20, 0, 0) is outside.
                body.transform.position = new Vector3(3f, 0f, 4f);
                teleporter.isCharging = true;
                body.FixedUpdate();
                Assert.True(body.HasBuff(buff));
                var icon = body.coreTransform.GetChild(0);
                Assert.StartsWith("IdolHeadIcon", icon.gameObject.name);
                Assert.Equal((0f, 2.5f, 0f), (icon.localPosition.x, icon.localPosition.y, icon.localPosition.z));
                // These match three MyItem stacks, except that jumpPower stays 15, armor is 30,
                // crit is 11 and regen is 4.
                Assert.Equal(new[] { 15.6, 143, 9.1, 1.3, 15, 30, 11, 2.3, 4 }, Stats(body));

                leave();
                body.FixedUpdate();
                Assert.False(body.HasBuff(buff));
                Assert.Equal(0, body.coreTransform.childCount);
                Assert.Equal(baseStats, Stats(body));
            }

            // In the zone a client adds no buff; a body that dies loses its icon.
            body.inventory.GiveItem(Item("IdolOfTheMountain"));
            // Server mode is switched back on before anything is asserted, because later GiveItem
            // calls do nothing on a client.
            NetworkServer.active = false;
            body.FixedUpdate();
            NetworkServer.active = true;
            Assert.False(body.HasBuff(buff));
            body.healthComponent.alive = false;
            body.FixedUpdate();
            Assert.Equal(0, body.coreTransform.childCount);
        }
    }
}
