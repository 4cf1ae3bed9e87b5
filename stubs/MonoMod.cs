// Stand-in for MonoMod.RuntimeDetour.HookGen's HookEndpointManager: lays On-hooks of the form (orig, self)
// through Lib.Harmony, which patches the method itself, so plain calls and calls by reflection both reach the hooks.
using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;

namespace MonoMod.RuntimeDetour.HookGen
{
    public static class HookEndpointManager
    {
        private static readonly Harmony harmony = new Harmony("MonoMod.RuntimeDetour.HookGen");
        private static readonly Dictionary<MethodBase, List<Delegate>> hooks = new Dictionary<MethodBase, List<Delegate>>();
        [ThreadStatic]
        private static MethodBase passingOn;

        public static void Add(MethodBase method, Delegate hookDelegate)
        {
            if (!hooks.TryGetValue(method, out List<Delegate> methodHooks))
            {
                hooks[method] = methodHooks = new List<Delegate>();
                harmony.Patch(method, new HarmonyMethod(typeof(HookEndpointManager).GetMethod(nameof(Prefix), BindingFlags.Static | BindingFlags.NonPublic)));
            }
            methodHooks.Add(hookDelegate);
        }

        public static void Remove(MethodBase method, Delegate hookDelegate)
        {
            if (hooks.TryGetValue(method, out List<Delegate> methodHooks))
            {
                methodHooks.Remove(hookDelegate);
            }
        }

        /// <summary>
        /// Unlike MonoMod, whose hooks take orig, self and the method's arguments and can return
        /// its result, this stub only handles (orig, self) hooks: it passes no arguments on and
        /// leaves any return value at its default.
        /// </summary>
        private static bool Prefix(MethodBase __originalMethod, object __instance)
        {
            if (passingOn == __originalMethod)
            {
                passingOn = null;
                return true;
            }
            List<Delegate> methodHooks = hooks[__originalMethod];
            if (methodHooks.Count == 0)
            {
                return true;
            }
            new Link(__originalMethod, methodHooks.ToArray(), methodHooks.Count - 1).Call(__instance);
            return false;
        }

        // One step of the chain: the hook at index, whose orig is the step below it; below the oldest hook, the method's own body.
        private class Link
        {
            private readonly MethodBase method;
            private readonly Delegate[] chain;
            private readonly int index;

            public Link(MethodBase method, Delegate[] chain, int index)
            {
                this.method = method;
                this.chain = chain;
                this.index = index;
            }

            public void Call(object self)
            {
                if (index < 0)
                {
                    passingOn = method;
                    method.Invoke(self, BindingFlags.DoNotWrapExceptions, null, null, null);
                    return;
                }
                Delegate hook = chain[index];
                Type origType = hook.Method.GetParameters()[0].ParameterType;
                Delegate orig = Delegate.CreateDelegate(origType, new Link(method, chain, index - 1), typeof(Link).GetMethod(nameof(Call)));
                hook.Method.Invoke(hook.Target, BindingFlags.DoNotWrapExceptions, null, new[] { orig, self }, null);
            }
        }
    }
}
