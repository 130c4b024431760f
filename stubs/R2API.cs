// Small working replacement for R2API's RecalculateStats module: hooks CharacterBody.RecalculateStats
// and, after the game's own part, applies what the GetStatCoefficients subscribers ask for.
using System;
using System.Reflection;
using MonoMod.RuntimeDetour;
using RoR2;

namespace R2API
{
    public static class RecalculateStatsAPI
    {
        /// <summary>Raised once a recalculation, with one fresh StatHookEventArgs for all subscribers.</summary>
        public static event Action<CharacterBody, StatHookEventArgs> GetStatCoefficients;

        /// <summary>
        /// Holds only some of R2API's fields. The library's class also has others, such as
        /// baseHealthAdd and baseDamageAdd, which subscribers cannot set here.
        /// </summary>
        public class StatHookEventArgs
        {
            public float damageMultAdd, healthMultAdd, moveSpeedMultAdd, attackSpeedMultAdd, jumpPowerMultAdd, shieldMultAdd;
            public float armorAdd, critAdd, critDamageMultAdd, baseRegenAdd, regenMultAdd;
        }

        static RecalculateStatsAPI()
        {
            new Hook(
                typeof(CharacterBody).GetMethod(nameof(CharacterBody.RecalculateStats)),
                typeof(RecalculateStatsAPI).GetMethod(nameof(CharacterBody_RecalculateStats), BindingFlags.Static | BindingFlags.NonPublic));
        }

        private static void CharacterBody_RecalculateStats(Action<CharacterBody> orig, CharacterBody self)
        {
            orig(self);
            var args = new StatHookEventArgs();
            GetStatCoefficients?.Invoke(self, args);
            self.damage *= 1f + args.damageMultAdd;
            self.maxHealth *= 1f + args.healthMultAdd;
            self.moveSpeed *= 1f + args.moveSpeedMultAdd;
            self.attackSpeed *= 1f + args.attackSpeedMultAdd;
            self.jumpPower *= 1f + args.jumpPowerMultAdd;
            self.maxShield *= 1f + args.shieldMultAdd;
            self.armor += args.armorAdd;
            self.crit += args.critAdd;
            self.critMultiplier += args.critDamageMultAdd;
            self.regen = (self.regen + args.baseRegenAdd) * (1f + args.regenMultAdd);
        }
    }
}
