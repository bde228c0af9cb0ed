// Stand-in for the game server, NPC area: the synchronised vars and client functions of the scene's
// networked objects (NPCs, screens, shells; section "npc" of ServerData.json), handed to each object when
// it joins the space; their interaction requests ("#type name": a shell "pick", a "transfer" to a space,
// within the function's "time,start,end|…" windows when it has them); the web pages the client opens
// (Global OpenWeb); and the main app's HTTP relay (Internal HTTP), which calls the URL and hands back
// response(0, body), or the HTTP status (-1 when nothing answers).
// Commands: `var ID KEY VALUE [KEY VALUE…]` (the object's vars change), `as ROLE pick ID` (another
// player picks the shell: its avatar, the NetworkAvatar with the role's id, shows "$pick_success ID").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Type = Baidu.VR.Zion.Internal.Message.Type;
using CoreEventType = Baidu.VR.Zion.Internal.Message.CoreEventType;
using HTTP = Baidu.VR.Zion.Internal.Message.HTTP;
using GlobalMessage = Baidu.VR.Zion.Global.Message;

namespace Baidu.VR.Zion.Server
{
    public partial class GameServer
    {
        public class NpcObject
        {
            public Dictionary<string, object> vars = new Dictionary<string, object>();
            public List<ClientFunction> functions = new List<ClientFunction>();
        }

        /// <summary>The networked objects' data by object id.</summary>
        public Dictionary<ulong, NpcObject> NpcObjects;
        /// <summary>The web pages the client opened, in order.</summary>
        public readonly List<string> OpenedPages = new List<string>();
        readonly Dictionary<ulong, HashSet<ulong>> pickedShells = new Dictionary<ulong, HashSet<ulong>>();
        static readonly System.Net.Http.HttpClient http = new System.Net.Http.HttpClient();

        [Area]
        void StartNpc()
        {
            NpcObjects = Section<Dictionary<ulong, NpcObject>>("npc");
            NetworkSetting.Instance.Spawned += o =>
            {
                if (Instance == this && NpcObjects.TryGetValue(o.Id, out var data)) Later(() => Hand(o, data, data.vars));
            };
            NetworkSetting.Instance.InteractionRequested += (o, request) => { if (Instance == this) Interact(o, request); };
            Listen(GlobalMessage.Type.OpenWeb, m =>
            {
                var url = ((GlobalMessage.OpenWeb)m.Data).url;
                OpenedPages.Add(url);
                Later(() => Debug.Log("[Server] OpenWeb " + url));
            });
            Listen(Type.HTTP, m => Relay((HTTP)m.Data));

            Command("var", a =>
            {
                if (a.Length < 3 || a.Length % 2 == 0 || !ulong.TryParse(a[0], out var id)) return "usage: var ID KEY VALUE [KEY VALUE…]";
                if (!NpcObjects.TryGetValue(id, out var data)) NpcObjects[id] = data = new NpcObject();
                var changed = new Dictionary<string, object>();
                for (int i = 1; i < a.Length; i += 2)
                    data.vars[a[i]] = changed[a[i]] = long.TryParse(a[i + 1], out var n) ? n : (object)a[i + 1];
                var o = NetworkSetting.Instance.GetObject(id);
                if (o != null) Later(() => Hand(o, null, changed));
                return $"object {id}: {string.Join(", ", changed.Keys)}";
            });
            RoleCommand("pick", (role, a) =>
            {
                if (a.Length < 1 || !ulong.TryParse(a[0], out var id)) return "usage: as ROLE pick ID";
                var (code, text) = Pick(role, id);
                var avatar = NetworkSetting.Instance.GetObject(role) as NetworkAvatar;
                if (code == NetworkErrorCode.OP_DONE && avatar != null) Later(() => avatar.ReceiveInteractionUpd("$pick_success " + id));
                return $"{role} pick {id}: {code} {text}";
            });
        }

        /// <summary>Hands an object its client functions (when given) and vars.</summary>
        void Hand(NetworkObject o, NpcObject data, Dictionary<string, object> vars)
        {
            if (o == null) return;
            if (data != null && data.functions.Count > 0) o.ReceiveClientFunction(data.functions.ToList());
            if (vars.Count == 0) return;
            var info = new MapObjectInfo();
            foreach (var v in vars) info.Object.Pool.AllVars[v.Key] = new VarObj { Var = v.Value };
            Debug.Log($"[Server] object {o.Id} vars {string.Join(", ", vars.Keys)}");
            o.ReceiveData(info, (ulong)NetworkManager.Instance.SvrTimestamp);
        }

        void Interact(NetworkObject o, string request)
        {
            var words = request.TrimStart('#').Split(' ', 2);
            var function = !NpcObjects.TryGetValue(o.Id, out var data) || words.Length < 2 ? null
                : data.functions.FirstOrDefault(f => f.strTriggerType == words[0] && f.strName == words[1]);
            var (code, text) = function == null ? (NetworkErrorCode.FAILED, "no such function")
                : function.strTriggerType == "pick" ? Pick(Me?.id ?? 0, o.Id)
                : function.strTriggerType == "transfer" ? Transfer(function)
                : (NetworkErrorCode.FAILED, "unknown trigger " + function.strTriggerType);
            Later(() =>
            {
                Debug.Log($"[Server] interaction {o.Id} {request}: {code} {text}");
                o.ReceiveResponse(code, text);
            });
        }

        /// <summary>A role picks a shell: once per role and shell; the own account's coins go up by one.</summary>
        (NetworkErrorCode, string) Pick(ulong role, ulong shell)
        {
            if (role == 0) return (NetworkErrorCode.FAILED, "未登录");
            if (!pickedShells.TryGetValue(role, out var picked)) pickedShells[role] = picked = new HashSet<ulong>();
            if (!picked.Add(shell)) return (NetworkErrorCode.AlreadyPicked, "已拾取");
            if (role == Me?.id)
            {
                ClientManager.Instance.coinXirang = ++SessionData().coins;
                Send(CoreEventType.UpdateAccount, null, SessionData().coins.ToString());
            }
            return (NetworkErrorCode.OP_DONE, "");
        }

        /// <summary>A transfer to the space that the function's description ends with ("type|space"), open in one of its time windows.</summary>
        (NetworkErrorCode, string) Transfer(ClientFunction function)
        {
            var space = SpaceByName((function.strDesc ?? "").Split('|').Last());
            if (space == null) return (NetworkErrorCode.FAILED, "空间不存在: " + function.strDesc);
            var param = function.strTriggerParam ?? "";
            long now = NetworkManager.Instance.SvrTimestamp / 1000;
            bool open = !param.StartsWith("time,") || param.Substring(5).Split('|').Select(w => w.Split(','))
                .Any(w => w.Length == 2 && long.Parse(w[0]) <= now && now < long.Parse(w[1]));
            if (!open) return (NetworkErrorCode.MEETING_ROOM_NOT_AVAILABLE_FOR_USE, space.name + " 未到开放时间");
            Later(() => ApplyEnter(space.id));
            return (NetworkErrorCode.OP_DONE, space.name);
        }

        /// <summary>The main app's HTTP call: the URL is called now, the answer comes on the next frame.</summary>
        void Relay(HTTP msg)
        {
            int code;
            string body;
            try
            {
                var reply = msg.method == "POST"
                    ? http.PostAsync(msg.url, new System.Net.Http.StringContent(msg.param ?? "", Encoding.UTF8, "application/json")).Result
                    : http.GetAsync(msg.url).Result;
                body = reply.Content.ReadAsStringAsync().Result;
                code = reply.IsSuccessStatusCode ? 0 : (int)reply.StatusCode;
            }
            catch (Exception e)
            {
                code = -1;
                body = e.GetBaseException().Message;
            }
            Later(() =>
            {
                Debug.Log($"[Server] HTTP {msg.method} {msg.url}: {code}");
                msg.response?.Invoke(code, body);
            });
        }
    }
}
