using System;
using System.Collections.Generic;
using System.Linq;
using Baidu.VR.Zion.Server;
using Baidu.Zion.Internal.UI;
using Hotfix;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.World
{
    // Scenes are not written: a world test names, per scene, the objects that scene holds (prefab text), and they
    // are built when the scene loads, as the scene would place them.
    static class WorldScenes
    {
        static readonly Dictionary<string, Action> holds = new Dictionary<string, Action>();

        static WorldScenes()
        {
            PlayerLoop.OnReset += holds.Clear;
            SceneManager.sceneLoaded += (scene, mode) => { if (holds.TryGetValue(scene.name, out var build)) build(); };
        }

        // Starts the program (platform 4) into the big world, calling watch each frame; scenes: pairs of a scene name
        // and what it holds.
        public static void Start(string account, Action watch, params string[] scenes)
        {
            Boot(account, scenes);
            Assert.True(Until(() => Scene() == "BigWorld" && GameServer.Instance.CurrentSpace != null, 30, watch));
        }

        // Starts the program (platform 4) with the game server on the account (null: the first).
        public static void Boot(string account, params string[] scenes)
        {
            PlayerLoop.Reset();
            // The hot-fix's statics outlive the reset (a reloaded DLL would start afresh).
            DllMain.isExitWigwam = false;
            for (int i = 0; i + 1 < scenes.Length; i += 2) Holds(scenes[i], scenes[i + 1]);
            GameServer.Start(account: account);
            DllMain.DllLoaded();
            DllMain.Main(DllMain.PLATFORM_PCWIN);
        }

        public static void Holds(string scene, string prefab) => holds[scene] = () => PrefabFile.Parse(prefab);
        public static void Holds(string scene, Action build) => holds[scene] = build;

        public static string Scene() => SceneManager.GetActiveScene().name;

        public static void Enter(string space)
        {
            GameServer.Instance.Execute("enter " + space);
            Assert.True(PlayerLoop.RunUntil(() => GameServer.Instance.CurrentSpace?.name == space, 20));
        }

        // Runs frames, calling watch each frame, until done (false after maxSeconds).
        public static bool Until(Func<bool> done, float maxSeconds, Action watch = null) =>
            PlayerLoop.RunUntil(() => { watch?.Invoke(); return done(); }, maxSeconds);

        // The dialog on show (waits for it), or null.
        public static CommonRemindWindow Dialog(float maxSeconds = 5)
        {
            CommonRemindWindow dialog = null;
            Until(() => (dialog = UnityEngine.Object.FindObjectsOfType<CommonRemindWindow>().FirstOrDefault(d => d.gameObject.activeInHierarchy)) != null, maxSeconds);
            return dialog;
        }

        // Adds text to the list when it differs from the last one.
        public static void Note(List<string> seen, string text)
        {
            if (text != null && (seen.Count == 0 || seen[seen.Count - 1] != text)) seen.Add(text);
        }
    }
}
