using System;
using System.Collections.Generic;
using System.Linq;
using Baidu.VR;
using Baidu.VR.Zion.Global.Event;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Zion.Server;
using Baidu.Zion.Internal.UI;
using Hotfix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Props
{
    // The world the props live in: the program started in-process into the big world (or only the engine and the
    // game server), where a test places each scene object as the scene would.
    static class PropsScene
    {
        public static void Boot(int platform = DllMain.PLATFORM_PCWIN, string account = null)
        {
            PlayerLoop.Reset();
            GameServer.Start(account: account);
            DllMain.DllLoaded();
            DllMain.Main(platform);
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "BigWorld" && GameServer.Instance.CurrentSpace != null, 30));
        }

        // A guest who looks around from the welcome window.
        public static void BootGuest()
        {
            PlayerLoop.Reset();
            GameServer.Start(account: "nobody");
            DllMain.DllLoaded();
            DllMain.Main(DllMain.PLATFORM_PCWIN);
            Button lookAround = null;
            Assert.True(Until(() => (lookAround = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == "LookAround")) != null, 30));
            lookAround.onClick.Invoke();
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "BigWorld" && GameServer.Instance.CurrentSpace != null, 30));
        }

        // The log lines from now on.
        public static List<string> Logs()
        {
            var logs = new List<string>();
            Application.LogCallback log = (text, stack, type) => logs.Add(text);
            Application.logMessageReceived += log;
            PlayerLoop.OnReset += () => Application.logMessageReceived -= log;
            return logs;
        }

        public static bool Until(Func<bool> done, float seconds = 10) => PlayerLoop.RunUntil(done, seconds);

        // The scene objects of the prefab text, after their first frame.
        public static Transform Place(string prefab)
        {
            var go = PrefabFile.Parse(prefab);
            PlayerLoop.Step();
            return go.transform;
        }

        // The player's body: the rig's collider, as the scene's triggers see it.
        public static Collider Body() => Player.Instance.GetComponentInChildren<Collider>();

        public static void Enter(Transform trigger) => Physics.MoveIn(trigger.gameObject, Body());
        public static void Exit(Transform trigger) => Physics.MoveOut(trigger.gameObject, Body());

        // A pointer click (trigger) on the object's listener.
        public static void Click(Transform target) => target.GetComponentInChildren<TeleportEventListener>(true).OnTriggerClick(Teleport.GazeType.RightHand);

        // The host of the hot-fix class (shown or hidden).
        public static XRBehaviourUnity Host(string scriptClass) =>
            UnityEngine.Object.FindObjectsOfType<XRBehaviourUnity>(true).FirstOrDefault(h => h.scriptClassName == scriptClass);

        // The dialog on show (waits for it).
        public static CommonRemindWindow Dialog(float seconds = 5)
        {
            CommonRemindWindow dialog = null;
            Until(() => (dialog = UnityEngine.Object.FindObjectsOfType<CommonRemindWindow>().FirstOrDefault(d => d.gameObject.activeInHierarchy)) != null, seconds);
            return dialog;
        }
    }
}
