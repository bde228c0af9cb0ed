using System.Reflection;
using System.Runtime.CompilerServices;
using Hotfix;
using UnityEngine;

namespace Game.Tests
{
    // One load of the hot-fix serves every in-process test, so its statics outlive PlayerLoop.Reset(), while a program
    // that starts afresh has them empty. Those that keep a run's scene objects are dropped with each reset, whatever
    // test ran before.
    static class HotfixStatics
    {
        [ModuleInitializer]
        internal static void DropWithEachReset() => PlayerLoop.OnReset += () =>
        {
            // The bracelet (destroyed by the reset) would still take the notices.
            Hotfix.Standard.UI.Bracelet.BraceletModel.Instance = null;
            // The sound player's pool holds the sources the reset destroyed.
            Drop("Hotfix.Standard.AudioEffectPlayer", "_instance");
            // The elevator's OnDestroy (run by the reset) writes the scene it stood in as the one the player comes from.
            Drop("Hotfix.Standard.CGPlayer", "lastSceneName");
            // The guest logic, made once per run, lost its listener with the reset.
            Drop("Hotfix.DllMain", "guestLogic");
        };

        static void Drop(string type, string field) =>
            typeof(DllMain).Assembly.GetType(type).GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }
}
