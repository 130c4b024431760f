// Small working replacement for MonoMod.RuntimeDetour's Hook. There is no IL patching here: a hook
// is recorded for its method, and the stand-in game's hookable methods (CharacterBody.FixedUpdate
// and CharacterBody.RecalculateStats) run through Hook.Call with their own body as the original.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MonoMod.RuntimeDetour
{
    public class Hook
    {
        private static readonly Dictionary<MethodBase, List<MethodInfo>> hooks = new Dictionary<MethodBase, List<MethodInfo>>();

        /// <summary>Records to, a static method taking the original as a delegate and then the instance, for from.</summary>
        public Hook(MethodBase from, MethodInfo to)
        {
            if (!hooks.TryGetValue(from, out var list)) hooks[from] = list = new List<MethodInfo>();
            list.Add(to);
        }

        /// <summary>Runs from's hooks on self, newest outermost; the last one's orig is the method's own body.</summary>
        public static void Call<T>(MethodBase from, Action<T> orig, T self)
        {
            var next = orig;
            if (hooks.TryGetValue(from, out var list))
            {
                foreach (var to in list)
                {
                    var inner = next;
                    next = target => to.Invoke(null, new object[] { inner, target });
                }
            }
            next(self);
        }
    }
}
