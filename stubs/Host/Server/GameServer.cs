// Stand-in for the game server. Its state is seeded from one data file (ServerData.json, one
// section per area); it listens for the hot-fix's request messages and answers, on a later
// frame, with the CORE_EVENT events the hot-fix waits for, computed from that state and the
// request. Each area is a part of this class in its own file (GameServer.<Area>.cs): a method
// marked [Area] reads the area's section and registers its listeners and commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using com.ootii.Messages;
using Newtonsoft.Json.Linq;
using UnityEngine;
using CoreEvent = Baidu.VR.Zion.Global.Message.CoreEvent;

namespace Baidu.VR.Zion.Server
{
    /// <summary>Marks a GameServer method that starts an area; all run when the server starts, in name order.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class AreaAttribute : Attribute { }

    public partial class GameServer
    {
        public static GameServer Instance { get; private set; }

        /// <summary>The seed file read by Start when none is given.</summary>
        public static string DefaultDataFile => Path.Combine(AppContext.BaseDirectory, "ServerData.json");

        /// <summary>The seed data, one section per area.</summary>
        public JObject Data { get; }
        /// <summary>Time.time of the last request heard or answer sent (HostApp waits for quiet).</summary>
        public float LastActivity { get; private set; } = -1;

        readonly List<(string name, MessageHandler handler)> listeners = new List<(string, MessageHandler)>();
        readonly Dictionary<string, Func<string[], string>> commands = new Dictionary<string, Func<string[], string>>();
        readonly Dictionary<string, Func<ulong, string[], string>> roleCommands = new Dictionary<string, Func<ulong, string[], string>>();
        readonly Queue<Action> outbox = new Queue<Action>();
        Ticker ticker;

        static GameServer() { PlayerLoop.OnReset += Stop; }

        GameServer(JObject data) { Data = data; }

        /// <summary>Starts the server on the seed file (default ServerData.json beside the program); account is the one the client logs in with.</summary>
        public static GameServer Start(string dataFile = null, string account = null)
        {
            Stop();
            var data = JObject.Parse(File.ReadAllText(dataFile ?? DefaultDataFile));
            Instance = new GameServer(data);
            Instance.AccountName = account;
            var areas = typeof(GameServer).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Where(m => m.GetCustomAttribute<AreaAttribute>() != null).OrderBy(m => m.Name);
            foreach (var area in areas) area.Invoke(Instance, null);
            return Instance;
        }

        public static void Stop()
        {
            if (Instance == null) return;
            foreach (var (name, handler) in Instance.listeners) MessageDispatcher.RemoveListener(name, handler, true);
            if (Instance.ticker != null) UnityEngine.Object.Destroy(Instance.ticker.gameObject);
            Instance = null;
        }

        // ---- for the areas ----

        /// <summary>The area's section of the data file as T (a new T when the file has none).</summary>
        protected T Section<T>(string name) where T : new() => Data[name] is JToken t ? t.ToObject<T>() : new T();

        /// <summary>Handles a request message (an Internal or Global Message.Type).</summary>
        protected void Listen(Enum type, Action<IMessage> handler)
        {
            MessageHandler h = m => { LastActivity = Time.time; handler(m); };
            listeners.Add((type.ToString(), h));
            MessageDispatcher.AddListener(type.ToString(), h, true);
        }

        /// <summary>Sends the core event type (Internal or Global CoreEventType) with data on the next frame.</summary>
        protected void Send(Enum type, object data = null, string note = null) => Later(() =>
        {
            Debug.Log($"[Server] {type}{(note == null ? "" : " " + note)}");
            MessageDispatcher.SendMessageData(Baidu.VR.Zion.Internal.Message.Type.CORE_EVENT.ToString(), new CoreEvent(type.ToString(), data));
        });

        /// <summary>Runs an answer on the next frame (the server answers after the request returns).</summary>
        protected void Later(Action action)
        {
            LastActivity = Time.time;
            outbox.Enqueue(action);
            Tick();
        }

        /// <summary>Runs a server process over frames (a scene load, a queue).</summary>
        protected Coroutine Run(IEnumerator routine) => Tick().StartCoroutine(Busy(routine));

        IEnumerator Busy(IEnumerator routine)
        {
            while (true)
            {
                LastActivity = Time.time;
                if (!routine.MoveNext()) yield break;
                yield return routine.Current;
            }
        }

        /// <summary>A `server NAME args…` line: the server's operator acts.</summary>
        protected void Command(string name, Func<string[], string> run) => commands[name] = run;

        /// <summary>A `server as ROLE NAME args…` line: another role's client acts (ROLE is the role id).</summary>
        protected void RoleCommand(string name, Func<ulong, string[], string> run) => roleCommands[name] = run;

        /// <summary>Runs one `server …` line ("enter 希壤大世界", "as 1002 apply 1001"); returns what it did.</summary>
        public string Execute(string line)
        {
            LastActivity = Time.time;
            var words = (line ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "commands: " + string.Join(", ", commands.Keys) + "; as ROLE " + string.Join(", ", roleCommands.Keys);
            if (words[0] == "as" && words.Length >= 3)
            {
                ulong role = FindRoleId(words[1]);
                if (role == 0) return "no role " + words[1];
                return roleCommands.TryGetValue(words[2], out var r) ? r(role, words.Skip(3).ToArray()) : "unknown role command " + words[2];
            }
            return commands.TryGetValue(words[0], out var c) ? c(words.Skip(1).ToArray()) : "unknown command " + words[0];
        }

        Ticker Tick()
        {
            if (ticker == null)
            {
                var go = new GameObject("[GameServer]") { hideFlags = HideFlags.HideAndDontSave };
                UnityEngine.Object.DontDestroyOnLoad(go);
                ticker = go.AddComponent<Ticker>();
                ticker.server = this;
            }
            return ticker;
        }

        void Flush()
        {
            int n = outbox.Count;
            for (int i = 0; i < n; i++) outbox.Dequeue()();
        }

        sealed class Ticker : MonoBehaviour
        {
            internal GameServer server;
            void Update() => server.Flush();
        }
    }
}
