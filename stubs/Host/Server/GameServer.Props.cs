// Stand-in for the game server, props area (section "props" of ServerData.json): the map's activities
// (GetActivityList: those of the space and area asked for), the route between two points over the
// space's roads (GetMapNaviData: the shortest way between the road nodes nearest to them), the shared
// big screens (their content lists and what each shows, handed to a screen when it joins; its controls
// change them for every client), the halls' custom statuses, and the showcase models (Global MODEL:
// CreateObject makes the networked model under the showcase, then MODEL_CREATED).
// Role commands: `as ROLE screen ID content NAME|page N|play|pause|seek SECONDS` (another visitor works
// the screen), `as ROLE status ID TEXT` (another visitor's click sets a hall's status).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Baidu.VR.Zion.Internal.Message;
using Type = Baidu.VR.Zion.Internal.Message.Type;
using GlobalMessage = Baidu.VR.Zion.Global.Message;
using ScreenEvent = Baidu.VR.Zion.NetworkBigScreen.EventType;

namespace Baidu.VR.Zion.Server
{
    public partial class GameServer
    {
        public class PropsState
        {
            public List<MapActivity> activities = new List<MapActivity>();
            /// <summary>Each space's roads: nodes [x, y, z] and the links between them (node indices).</summary>
            public Dictionary<ulong, Roads> roads = new Dictionary<ulong, Roads>();
            /// <summary>The big screens by object id.</summary>
            public Dictionary<ulong, ScreenState> screens = new Dictionary<ulong, ScreenState>();
            /// <summary>The halls' statuses by object id.</summary>
            public Dictionary<ulong, string> statuses = new Dictionary<ulong, string>();
            /// <summary>The showcase models by static id.</summary>
            public Dictionary<uint, string> models = new Dictionary<uint, string>();
        }

        public class MapActivity : UserActivity
        {
            public ulong space, area;
        }

        public class Roads
        {
            public List<float[]> nodes = new List<float[]>();
            public List<int[]> links = new List<int[]>();
        }

        public class ScreenState
        {
            public List<NetworkBigScreen.ScreenContent> contents = new List<NetworkBigScreen.ScreenContent>();
            public string content;
            public uint page;
            public bool playing;
            public double time;
        }

        public PropsState Props;
        ulong nextModelId = 900001;

        [Area]
        void StartProps()
        {
            Props = Section<PropsState>("props");
            Listen(Type.GetActivityList, m =>
            {
                var msg = (GetActivityList)m.Data;
                var found = Props.activities.Where(a => (!msg.useSpaceId || a.space == msg.spaceId) && (!msg.useAreaId || a.area == msg.areaId)).ToArray<UserActivity>();
                Later(() =>
                {
                    Debug.Log($"[Server] GetActivityList space {msg.spaceId} area {msg.areaId}: {found.Length}");
                    msg.response?.Invoke(0, found);
                });
            });
            Listen(Type.GetMapNaviData, m =>
            {
                var msg = (GetMapNaviData)m.Data;
                var space = CurrentSpace;
                var route = space == null ? null : Route(space.id, msg.startPos, msg.endPos);
                Later(() =>
                {
                    Debug.Log($"[Server] GetMapNaviData {msg.startPos} → {msg.endPos}: {route?.Count ?? 0} points");
                    msg.response?.Invoke(route == null ? 1 : 0, route);
                });
            });
            Listen(GlobalMessage.Type.MODEL, m => CreateModel((GlobalMessage.CreateObject)m.Data));

            NetworkBigScreen.Requested = (screen, type, value) => { if (Instance == this) WorkScreen(screen.Id, type, value); };
            NetworkCustomStatus.Requested = (o, text) => { if (Instance == this) SetStatus(o.Id, text); };
            NetworkSetting.Instance.Spawned += o =>
            {
                if (Instance != this) return;
                // A screen joins showing what the others see; a hall hears its status.
                if (o is NetworkBigScreen screen && Props.screens.TryGetValue(o.Id, out var st))
                {
                    screen.ContentList = st.contents.ToList();
                    screen.CurrentContent = st.contents.FirstOrDefault(c => c.name == st.content);
                    screen.PPTCurPage = st.page;
                    screen.VideoPlaying = st.playing;
                    screen.VideoCurProcess = st.time;
                }
                if (o is NetworkCustomStatus status && Props.statuses.TryGetValue(o.Id, out var text))
                    Later(() => status.Receive(text, 0));
            };

            RoleCommand("screen", (role, a) =>
            {
                if (a.Length < 2 || !ulong.TryParse(a[0], out var id)) return "usage: as ROLE screen ID content NAME|page N|play|pause|seek SECONDS";
                var arg = string.Join(" ", a.Skip(2));
                switch (a[1])
                {
                    case "content": return WorkScreen(id, ScreenEvent.START_PLAY_CONTENT, arg);
                    case "page": return WorkScreen(id, ScreenEvent.UPDATE_PPT_PAGE, uint.Parse(arg));
                    case "play": return WorkScreen(id, ScreenEvent.UPDATE_VIDEO_PLAY_STATE, true);
                    case "pause": return WorkScreen(id, ScreenEvent.UPDATE_VIDEO_PLAY_STATE, false);
                    case "seek": return WorkScreen(id, ScreenEvent.UPDATE_VIDEO_TIMESTAMP, double.Parse(arg));
                    default: return "unknown screen action " + a[1];
                }
            });
            RoleCommand("status", (role, a) =>
                a.Length < 2 || !ulong.TryParse(a[0], out var id) ? "usage: as ROLE status ID TEXT" : SetStatus(id, string.Join(" ", a.Skip(1))));
        }

        /// <summary>The route from start to end: over the space's roads between the nodes nearest to them (straight without roads).</summary>
        List<Vector3> Route(ulong spaceId, Vector3 start, Vector3 end)
        {
            var route = new List<Vector3> { start };
            if (Props.roads.TryGetValue(spaceId, out var roads) && roads.nodes.Count > 0)
            {
                var nodes = roads.nodes.Select(n => new Vector3(n[0], n[1], n[2])).ToList();
                int Nearest(Vector3 p) => Enumerable.Range(0, nodes.Count).OrderBy(i => Vector3.Distance(nodes[i], p)).First();
                int from = Nearest(start), to = Nearest(end);
                var dist = nodes.Select(n => float.MaxValue).ToArray();
                var prev = nodes.Select(n => -1).ToArray();
                var open = new HashSet<int>(Enumerable.Range(0, nodes.Count));
                dist[from] = 0;
                while (open.Count > 0)
                {
                    int u = open.OrderBy(i => dist[i]).First();
                    open.Remove(u);
                    if (u == to || dist[u] == float.MaxValue) break;
                    foreach (var link in roads.links.Where(l => l.Contains(u)))
                    {
                        int v = link[0] == u ? link[1] : link[0];
                        float d = dist[u] + Vector3.Distance(nodes[u], nodes[v]);
                        if (d < dist[v]) { dist[v] = d; prev[v] = u; }
                    }
                }
                var way = new List<Vector3>();
                for (int i = to; i != -1 && dist[to] < float.MaxValue; i = prev[i]) way.Insert(0, nodes[i]);
                route.AddRange(way);
            }
            route.Add(end);
            return route;
        }

        /// <summary>A screen control: the screen's state changes (pages stay within the slides) and every client's screen hears it.</summary>
        string WorkScreen(ulong id, ScreenEvent type, object value)
        {
            if (!Props.screens.TryGetValue(id, out var st)) return "no screen " + id;
            var current = st.contents.FirstOrDefault(c => c.name == st.content);
            object param = value;
            switch (type)
            {
                case ScreenEvent.START_PLAY_CONTENT:
                    var content = st.contents.FirstOrDefault(c => c.name == (string)value);
                    if (content == null) return "no content " + value;
                    st.content = content.name;
                    st.page = 0;
                    st.time = 0;
                    st.playing = content.type == NetworkBigScreen.ScreenContentType.VIDEO;
                    param = content;
                    break;
                case ScreenEvent.UPDATE_PPT_PAGE:
                    uint page = (uint)value;
                    if (current == null || page >= current.paths.Length) return $"no page {page} of {st.content}";
                    st.page = page;
                    break;
                case ScreenEvent.UPDATE_VIDEO_PLAY_STATE:
                    st.playing = (bool)value;
                    break;
                case ScreenEvent.UPDATE_VIDEO_TIMESTAMP:
                    st.time = (double)value;
                    break;
            }
            Later(() =>
            {
                Debug.Log($"[Server] screen {id} {type} {value}");
                (NetworkSetting.Instance.GetObject(id) as NetworkBigScreen)?.Receive(type, param);
            });
            return $"screen {id} {type} {value}";
        }

        string SetStatus(ulong id, string text)
        {
            Props.statuses[id] = text;
            Later(() =>
            {
                Debug.Log($"[Server] status {id} {text}");
                (NetworkSetting.Instance.GetObject(id) as NetworkCustomStatus)?.Receive(text, 0);
            });
            return $"status {id} {text}";
        }

        /// <summary>CreateObject: the model of the static id under the parent, then MODEL_CREATED with its handler.</summary>
        void CreateModel(GlobalMessage.CreateObject msg)
        {
            if (!Props.models.TryGetValue(msg.staticid, out var name))
            {
                Later(() => msg.response?.Invoke(NetworkErrorCode.FAILED, "no model " + msg.staticid));
                return;
            }
            ulong id = nextModelId++;
            Later(() =>
            {
                var go = new GameObject(name);
                go.transform.SetParent(msg.parent, false);
                go.transform.position = msg.position;
                go.transform.eulerAngles = msg.rotation;
                go.AddComponent<BoxCollider>();
                go.AddComponent<NetworkAnimator>().Id = id;
                var handler = go.AddComponent<ModelHandler>();
                Send(GlobalMessage.CoreEventType.MODEL_CREATED, handler, $"{msg.staticid} {name} object {id}");
                msg.response?.Invoke(NetworkErrorCode.OP_DONE, name);
            });
        }
    }
}
