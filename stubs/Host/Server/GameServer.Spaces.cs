// Stand-in for the game server, spaces area: entering a world space, the scene switch with its
// loading events (the own player's LeavePlayerSpace and EnterPlayerSpace around it), and the sync
// commands (section "coupons" of ServerData.json).
// Answers APPLY_ENTER_WORLD_SPACE, SWITCH_SPACE and SYNC_CMD.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Baidu.VR.Internal.DataAnalysis;
using Baidu.VR.Zion.Internal.Message;
using Type = Baidu.VR.Zion.Internal.Message.Type;
using GlobalMessage = Baidu.VR.Zion.Global.Message;

namespace Baidu.VR.Zion.Server
{
    public partial class GameServer
    {
        public class Coupon
        {
            public int type;
            public uint staticId;
            public string name;
        }

        public List<Coupon> Coupons;
        /// <summary>The space the own player is in (after its scene loaded).</summary>
        public SpaceData CurrentSpace { get; private set; }
        bool enteredSinceLogin;
        string playerCG; // the own player's CG (#playCG), kept for its next entry; an entry without one plays none
        readonly Dictionary<ulong, HashSet<int>> pickedCoupons = new Dictionary<ulong, HashSet<int>>();
        readonly Dictionary<string, Func<SyncObject, string[], (NetworkErrorCode, string)>> syncCommands =
            new Dictionary<string, Func<SyncObject, string[], (NetworkErrorCode, string)>>();

        // The progress events (SCENE_LOADING) that every loading scene hears, in order: the download, then the load.
        static readonly (GlobalMessage.SceneLoadingStatus, float)[] loadingSteps =
        {
            (GlobalMessage.SceneLoadingStatus.CREATE_PROGRESS, 0f), (GlobalMessage.SceneLoadingStatus.UPDATE_PROGRESS, 0.5f),
            (GlobalMessage.SceneLoadingStatus.UPDATE_PROGRESS, 1f), (GlobalMessage.SceneLoadingStatus.DOWNLOAD_COMPLETE, 1f),
            (GlobalMessage.SceneLoadingStatus.SCENE_LOADING, 0f), (GlobalMessage.SceneLoadingStatus.LOADING_PROGRESS, 0.5f),
            (GlobalMessage.SceneLoadingStatus.LOADING_PROGRESS, 1f), (GlobalMessage.SceneLoadingStatus.LOADING_COMPLETE, 1f),
        };

        [Area]
        void StartSpaces()
        {
            Coupons = Section<List<Coupon>>("coupons");

            Listen(Type.APPLY_ENTER_WORLD_SPACE, m => ApplyEnter(((ApplyEnterWorldSpace)m.Data).spaceId, true));
            Listen(Type.SWITCH_SPACE, m => Run(SwitchSpace((SwitchSpace)m.Data)));
            Listen(GlobalMessage.Type.SYNC_CMD, m => Sync((SyncObject)m.Data));

            SyncCommand("#leaveScn", (msg, a) =>
            {
                // Leaving a venue goes back to the world's first space (the big world).
                var lobby = CurrentWorld?.spaces.FirstOrDefault();
                if (lobby == null) return (NetworkErrorCode.FAILED, "世界不存在");
                ApplyEnter(lobby.id);
                return (NetworkErrorCode.OP_DONE, lobby.name);
            });
            SyncCommand("#playCG", (msg, a) =>
            {
                if (a.Length < 1 || Me == null) return (NetworkErrorCode.FAILED, "");
                if (msg.instanceIds.Count == 0 || msg.instanceIds.Contains(Me.id)) ClientManager.Instance.CurPlayerCG = playerCG = a[0];
                return (NetworkErrorCode.OP_DONE, a[0]);
            });
            SyncCommand("#cliAddCoupon", (msg, a) =>
            {
                var coupon = a.Length < 1 ? null : Coupons.FirstOrDefault(c => c.type.ToString() == a[0]);
                if (coupon == null || Me == null) return (NetworkErrorCode.FAILED, "没有这种优惠券");
                if (!pickedCoupons.TryGetValue(Me.id, out var picked)) pickedCoupons[Me.id] = picked = new HashSet<int>();
                if (!picked.Add(coupon.type)) return (NetworkErrorCode.AlreadyPicked, coupon.name);
                var package = ClientManager.Instance.Package;
                ulong id = package.Count == 0 ? 1 : package.Keys.Max() + 1;
                package[id] = new PackItem { nId = id, nStaticId = coupon.staticId, nNum = 1, nPos = (uint)package.Count, nNew = true };
                return (NetworkErrorCode.OP_DONE, coupon.name);
            });

            Command("enter", a => a.Length < 1 ? "usage: enter SPACE" : ApplyEnter(SpaceByName(a[0])?.id ?? (ulong.TryParse(a[0], out var id) ? id : 0)));
            Command("down", a => SetDown(a, true));
            Command("up", a => SetDown(a, false));
        }

        /// <summary>A `#name args…` command of SYNC_CMD; returns the code and text handed to the response.</summary>
        protected void SyncCommand(string name, Func<SyncObject, string[], (NetworkErrorCode, string)> run) => syncCommands[name] = run;

        void Sync(SyncObject msg)
        {
            var words = (msg.cmd ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var (code, text) = words.Length > 0 && syncCommands.TryGetValue(words[0], out var run)
                ? run(msg, words.Skip(1).ToArray()) : (NetworkErrorCode.FAILED, "unknown command");
            Later(() =>
            {
                Debug.Log($"[Server] SYNC_CMD {msg.cmd}: {code} {text}");
                msg.response?.Invoke(code, text);
            });
        }

        /// <summary>A space of the current world by name or id.</summary>
        public SpaceData SpaceByName(string nameOrId) => CurrentWorld?.spaces.FirstOrDefault(s => s.name == nameOrId || s.id.ToString() == nameOrId);

        string SetDown(string[] a, bool down)
        {
            if (a.Length < 1)
            {
                Room.down = down;
                return "login " + (down ? "is down" : "is up");
            }
            var space = SpaceByName(a[0]);
            if (space == null) return "no space " + a[0];
            space.down = down;
            return space.name + (down ? " is down" : " is up");
        }

        /// <summary>APPLY_ENTER_WORLD_SPACE: id 0 lets the server pick the world's first space; ownAsk: the client asked.</summary>
        string ApplyEnter(ulong id, bool ownAsk = false)
        {
            var world = CurrentWorld;
            string error = Session == null ? "未登录" : Me == null ? "没有角色" : world == null ? "世界不存在" : null;
            SpaceData space = null;
            if (error == null)
            {
                space = id == 0 ? world.spaces.FirstOrDefault() : world.spaces.FirstOrDefault(s => s.id == id);
                if (space == null) error = "空间不存在: " + id;
            }
            var info = new WorldSpaceInfo
            {
                world = world?.name, space = space?.name, spaceId = space?.id ?? id,
                resourceName = space?.resourceName, resourceDir = space?.resourceDir,
                // The first entry after login is the entry into the world.
                message = error ?? (enteredSinceLogin ? "" : "EnterWorld"),
            };
            if (error != null)
            {
                Send(CoreEventType.ENTER_WORLD_SPACE_FAILED, info, error);
                return error;
            }
            // As for "#leaveScn", the client's own ask to go into another space (the return to the spawn point) brings
            // the sky of that space first: the hall's HUD ends the conference on it.
            if (ownAsk && CurrentSpace != null && space != CurrentSpace) Send(GlobalMessage.CoreEventType.SkyboxData, space.name, space.name);
            enteredSinceLogin = true;
            ClientManager.Instance.CurPlayerCG = playerCG;
            playerCG = null;
            Send(CoreEventType.ENTER_WORLD_SPACE_SUCCESSED, info, space.name);
            return "entering " + space.name;
        }

        /// <summary>SWITCH_SPACE: the loading scene with its progress, then the target scene; the own player is in the space.</summary>
        IEnumerator SwitchSpace(SwitchSpace msg)
        {
            var load = msg.loadScene ?? new LoadScene();
            SpaceData space = null;
            if (msg.spaceId != 0)
            {
                space = CurrentWorld?.spaces.FirstOrDefault(s => s.id == msg.spaceId);
                if (space == null || space.down)
                {
                    Send(CoreEventType.SWITCH_SPACE_FAILED, msg, space == null ? "no space " + msg.spaceId : space.name + " does not answer");
                    yield break;
                }
            }
            if (CurrentSpace != null) Send(GlobalMessage.CoreEventType.LeavePlayerSpace, CurrentSpace.id, CurrentSpace.name);
            CurrentSpace = null;
            Send(GlobalMessage.CoreEventType.LOADING_SCENE_BEGIN, load.targetScene, load.targetScene);
            if (!string.IsNullOrEmpty(load.loadingScene))
            {
                SceneManager.LoadScene(load.loadingScene);
                foreach (var (status, progress) in loadingSteps)
                {
                    yield return new WaitForSeconds(0.1f);
                    Send(GlobalMessage.CoreEventType.SCENE_LOADING, new GlobalMessage.SceneLoading { status = status, progress = progress, targetScene = load.targetScene }, $"{status} {progress}");
                }
                // The loading scene hears of the completion before the target scene replaces it.
                yield return null;
            }
            var me = Me;
            if (space != null && me != null)
                GlobalData.Instance.Me = new NetworkPlayer { NetworkId = me.id, name = me.name, faces = me.faces, equipment = me.equipment, AppealNO = (long)me.id };
            EnterSpace(space);
            SceneManager.LoadScene(load.targetScene ?? "");
            Later(() => Debug.Log($"[Server] scene \"{load.targetScene}\" loading \"{load.loadingScene}\" space {msg.spaceId}"));
            yield return null;
            ClientManager.Instance.CurSpaceId = msg.spaceId;
            CommonInfo.currentSpaceId = msg.spaceId;
            if (space != null) CommonInfo.currentSpace = new Baidu.VR.Zion.Internal.Message.Space { id = space.id, name = space.name };
            CurrentSpace = space;
            Send(CoreEventType.SWITCH_SPACE_SUCCESSED, msg, load.targetScene);
            if (space != null) Send(GlobalMessage.CoreEventType.EnterPlayerSpace, space.id, space.name);
        }
    }
}
