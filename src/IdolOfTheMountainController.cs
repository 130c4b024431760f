/*
 * Gives idol holders a stat bonus while they stand inside the charging teleporter's holdout zone,
 * and shows an icon above them while they are there. Init installs a FixedUpdate hook on every
 * body. Each tick that hook measures the body's distance to the teleporter, adds or removes the
 * buff on the server, and spawns or destroys the icon locally. The stat hook grants the bonus only
 * when the item count and the buff are both present. Init must run first, because it sets the
 * item, buff and prefab that both hooks read.
 */
using System;
using System.Collections.Generic;
using R2API;
using RoR2;
using UnityEngine;
using MonoMod.RuntimeDetour;
using System.Reflection;
using UnityEngine.Networking;

namespace ValneVo
{
    public class IdolOfTheMountainController
    {
        private static ItemDef _idolItem;
        private static BuffDef _idolBuff;
        private static GameObject _iconPrefab;
        /// <summary>
        /// Keyed by body so each holder gets at most one icon; entries are dropped when the body
        /// leaves the zone or dies.
        /// </summary>
        private static Dictionary<CharacterBody, GameObject> _activeIcons = new Dictionary<CharacterBody, GameObject>();

        public static AssetBundle MyBundle;

        public static void Init(ItemDef item, BuffDef buff, AssetBundle assetBundle)
        {
            _idolItem = item;
            _idolBuff = buff;
            MyBundle = assetBundle;

            // If either def is missing, no hook is installed and the idol does nothing, though the
            // bundle is still stored above.
            if (_idolItem == null || _idolBuff == null) return;

            RecalculateStatsAPI.GetStatCoefficients += OnGetStatCoefficients;

            // Hook into CharacterBody.FixedUpdate
            new Hook(
                typeof(CharacterBody).GetMethod("FixedUpdate", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance),
                typeof(IdolOfTheMountainController).GetMethod(nameof(CharacterBody_FixedUpdate), BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            );

            if (MyBundle != null)
            {
                // If this asset is absent, _iconPrefab stays null and SpawnHeadIcon returns early,
                // so the buff still works without an icon.
                _iconPrefab = MyBundle.LoadAsset<GameObject>("IdolHeadIcon");
            }
            else
            {
                Debug.LogError("ValneVo: MyBundle is null! Cannot load IdolHeadIcon prefab.");
            }
        }

        private static void OnGetStatCoefficients(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
        {
            if (!sender.inventory) return;
            int itemCount = sender.inventory.GetItemCount(_idolItem);
            // Both the item and the buff are needed, so holding idols outside the zone gives
            // nothing.
            if (itemCount > 0 && sender.HasBuff(_idolBuff))
            {
                // We add it additively. E.g. +15% damage for 1 stack, +30% for 2 stacks.
                args.damageMultAdd += 0.15f * itemCount;
                // With 2 idols this gives +30% health, speed and attack speed, +30 armor, +10 crit
                // chance, +30% crit damage and +3 base regen.
                args.healthMultAdd += 0.15f * itemCount;
                args.moveSpeedMultAdd += 0.15f * itemCount;
                args.attackSpeedMultAdd += 0.15f * itemCount;
                args.armorAdd += 15f * itemCount; 
                args.critAdd += 5f * itemCount;
                args.critDamageMultAdd += 0.15f * itemCount;
                args.baseRegenAdd += 1.5f * itemCount;
            }
        }

        private static void CharacterBody_FixedUpdate(Action<CharacterBody> orig, CharacterBody self)
        {
            // The original update runs first, and the zone check follows it.
            orig(self);

            // Dead or inventory-less bodies are skipped; a dead one only loses its icon.
            if (!self || !self.inventory || !self.healthComponent || !self.healthComponent.alive) { RemoveHeadIcon(self); return; }
            int itemCount = self.inventory.GetItemCount(_idolItem);
            // Without idols, a leftover buff or icon still goes below.
            if (itemCount <= 0 && !self.HasBuff(_idolBuff) && !_activeIcons.ContainsKey(self)) return;

            // Check if inside teleporter
            Vector3 position = self.coreTransform ? self.coreTransform.position : self.gameObject.transform.position;
            // Only the single current teleporter counts; with no teleporter, or one that is not
            // charging, inside stays false and the else branch clears the buff and icon.
            var tele = TeleporterInteraction.instance;
            bool inside = false;
            // Requiring itemCount > 0 sends a body with a leftover buff but no idols to the
            // removal branch.
            if (itemCount > 0 && tele && tele.isCharging)
            {
                // The zone controller may sit on the teleporter or on a child; if neither has one,
                // inside stays false.
                var holdout = tele.GetComponent<HoldoutZoneController>() ?? tele.GetComponentInChildren<HoldoutZoneController>();
                if (holdout)
                {
                    float radius = holdout.currentRadius;
                    // Squared distances avoid a square root. For example, radius 20 and distance
                    // 25 give 625 > 400, so the body is outside. Height counts too, since the full
                    // 3D offset is used.
                    inside = (position - tele.transform.position).sqrMagnitude <= radius * radius;
                }
            }

            if (inside)
            {
                // Only the server changes buffs; other machines skip this step but still run the
                // icon logic below.
                if (NetworkServer.active && !self.HasBuff(_idolBuff))
                {
                    self.AddBuff(_idolBuff);
                }
                
                // Add Icon
                if (!_activeIcons.ContainsKey(self) || _activeIcons[self] == null)
                {
                    SpawnHeadIcon(self);
                }
            }
            else
            {
                if (NetworkServer.active && self.HasBuff(_idolBuff))
                {
                    self.RemoveBuff(_idolBuff);
                }
                
                // Remove Icon
                RemoveHeadIcon(self);
            }
        }

        private static void SpawnHeadIcon(CharacterBody body)
        {
            if (_iconPrefab == null) return;
            // Parenting the icon to the body makes it follow the body and be destroyed with it.
            var t = body.coreTransform ? body.coreTransform : body.transform;
            var icon = UnityEngine.Object.Instantiate(_iconPrefab, t);
            // adjust height so it sits on top of the head
            icon.transform.localPosition = new Vector3(0f, 2.5f, 0f);
            // Overwrites any stale entry for this body.
            _activeIcons[body] = icon;
        }

        private static void RemoveHeadIcon(CharacterBody body)
        {
            // A body with no entry is ignored, which lets this run every tick outside the zone.
            if (_activeIcons.TryGetValue(body, out var icon))
            {
                if (icon != null)
                {
                    UnityEngine.Object.Destroy(icon);
                }
                _activeIcons.Remove(body);
            }
        }
    }
}
