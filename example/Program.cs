// The host: starts the plugin as the mod loader and game would, then runs a frame per input line.
using System;
using System.Globalization;
using System.Linq;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;
using UnityEngine.Networking;
using ValneVo;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Reads commands until input ends. After every line, known or not, it runs one body frame
        /// and prints the status, so each output line shows the state after that command.
        /// </summary>
        public static void Main()
        {
            Start();
            // AddComponent runs the teleporter's Awake, which makes it
            // TeleporterInteraction.instance. The holdout zone sits on the same object at the
            // origin.
            var teleporter = new GameObject("Teleporter").AddComponent<TeleporterInteraction>();
            var zone = teleporter.gameObject.AddComponent<HoldoutZoneController>();
            var body = Player();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Empty words are dropped, so extra spaces are harmless. A blank line has no first
                // word, so it gives null and falls through to the unknown-command case.
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                switch (words.FirstOrDefault())
                {
                    case "give":
                        // Items are found by exact name. An optional third word is the count, so
                        // "give MyItem 3" adds three stacks, while a non-number throws and ends
                        // the program.
                        var itemDef = ItemCatalog.allItemDefs.FirstOrDefault(def => def.name == words.ElementAtOrDefault(1));
                        if (itemDef == null) Console.WriteLine($"unknown item: {words.ElementAtOrDefault(1)}");
                        else body.inventory.GiveItem(itemDef.itemIndex, words.Length > 2 ? int.Parse(words[2]) : 1);
                        break;
                    case "move":
                        // Needs three numbers; with fewer words this throws and ends the program.
                        body.transform.position = new Vector3(Number(words[1]), Number(words[2]), Number(words[3]));
                        break;
                    case "charge":
                        // "charge off" stops charging. Any other second word turns charging on and
                        // must be a number, which becomes the radius, so "charge 10" charges with
                        // radius 10.
                        teleporter.isCharging = words[1] != "off";
                        if (teleporter.isCharging) zone.currentRadius = Number(words[1]);
                        break;
                    default:
                        Console.WriteLine($"unknown command: {line}");
                        break;
                }
                body.FixedUpdate();
                Console.WriteLine(Status(body));
            }
        }

        /// <summary>Starts the plugin as the mod loader does, then loads the content with one game item of each tier.</summary>
        public static void Start()
        {
            // The single-player host is the server.
            NetworkServer.active = true;
            // AddComponent runs the plugin's Awake at once, as the engine would, before the
            // content below is loaded.
            new GameObject().AddComponent<ValneVoMain>();
            var tiers = (ItemTier[])Enum.GetValues(typeof(ItemTier));
            // Makes one game item per ItemTier value, named like "Tier1Item". These go ahead of
            // the content packs' items in the catalog.
            ContentManager.LoadContentPacks(tiers.Select(tier => new ItemDef { name = tier + "Item", tier = tier }).ToArray());
            foreach (var itemDef in ItemCatalog.allItemDefs) Console.WriteLine($"item {(int)itemDef.itemIndex} {itemDef.name} {itemDef.tier}");
            foreach (var buffDef in ContentManager.allLoadedContentPacks.SelectMany(pack => pack.buffDefs)) Console.WriteLine($"buff {buffDef.name}");
        }

        /// <summary>A player at 0 0 0 with plain base stats.</summary>
        public static CharacterBody Player()
        {
            var player = new GameObject("Player");
            var body = player.AddComponent<CharacterBody>();
            body.inventory = player.AddComponent<Inventory>();
            body.healthComponent = player.AddComponent<HealthComponent>();
            // The core is a child of the player object, and Status reports an icon whenever the
            // core has any child.
            body.coreTransform = new GameObject("Core").transform;
            body.coreTransform.parent = player.transform;
            // baseArmor is left at 0. These values match the tests' baseStats.
            body.baseDamage = 12f;
            body.baseMaxHealth = 110f;
            body.baseMoveSpeed = 7f;
            body.baseAttackSpeed = 1f;
            body.baseCrit = 1f;
            body.baseRegen = 1f;
            body.baseJumpPower = 15f;
            body.baseMaxShield = 10f;
            return body;
        }

        /// <summary>
        /// Invariant culture keeps "2.5" valid on any locale; text that is not a number throws.
        /// </summary>
        private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        private static string Status(CharacterBody body)
        {
            var items = ItemCatalog.allItemDefs.Where(def => body.inventory.GetItemCount(def) > 0).Select(def => $"{def.name} x{body.inventory.GetItemCount(def)}");
            // Prints each public float field whose name does not start with "base" with at most
            // two decimals, so 15.6 stays 15.6 and 143.0 prints as 143.
            var stats = typeof(CharacterBody).GetFields().Where(field => field.FieldType == typeof(float) && !field.Name.StartsWith("base"))
                .Select(field => $"{field.Name} {((float)field.GetValue(body)).ToString("0.##", CultureInfo.InvariantCulture)}");
            return $"items [{string.Join(", ", items)}] buffs [{string.Join(", ", body.buffs.Select(buff => buff.name))}] icon {(body.coreTransform.childCount > 0 ? "yes" : "no")} {string.Join(" ", stats)}";
        }
    }
}
