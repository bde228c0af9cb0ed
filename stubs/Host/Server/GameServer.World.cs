// Stand-in for the game server, world area: the players in the own player's space (each on a
// seat numbered from 1; other roles join and leave it), the conference hall (EnterConference, and
// leaving it by SceneChange or BCP "#leaveScn") and the cross-screen shows (CROSS_SCREEN_MSG:
// fireworks, red envelopes whose subtype is a coupon type of section "coupons").
// Answers EnterConference, SceneChange and BCP; sends CreateNetworkPlayer/RemoveNetworkPlayer, and SkyboxData
// when the own player goes from one space into another (here for "#leaveScn", in ApplyEnter for its own ask).
// Commands: `fireworks SUBTYPE SECONDS`, `redenvelope COUPON SECONDS`; role commands `join`, `leave`.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Baidu.VR.Zion.Internal.Message;
using GlobalMessage = Baidu.VR.Zion.Global.Message;

namespace Baidu.VR.Zion.Server
{
    public partial class GameServer
    {
        /// <summary>The players in each space (by space id), the own player among them, each with its seat number.</summary>
        public readonly Dictionary<ulong, List<NetworkPlayer>> SpacePlayers = new Dictionary<ulong, List<NetworkPlayer>>();
        /// <summary>The space whose conference the own player attends (after EnterConference), or null.</summary>
        public SpaceData Conference { get; private set; }
        // The space the own player entered last (its scene may still be loading).
        SpaceData ownSpace;

        [Area]
        void StartWorld()
        {
            Listen(CoreEventType.EnterConference, m =>
            {
                Conference = ownSpace;
                var me = GlobalData.Instance.Me;
                Debug.Log($"[Server] EnterConference {Conference?.name} seat {me?.nSitNO}");
            });
            Listen(GlobalMessage.Type.SceneChange, m => Leave((SyncObject)m.Data));
            Listen(GlobalMessage.Type.BCP, m => Leave((SyncObject)m.Data));

            RoleCommand("join", (role, a) =>
            {
                var space = CurrentSpace;
                if (space == null) return "the own player is in no space";
                if (PlayersIn(space.id).Any(p => p.NetworkId == role)) return "already in " + space.name;
                var player = Seat(space, role);
                Announce(player);
                return $"{player.name} sits on seat {player.nSitNO} of {space.name}";
            });
            RoleCommand("leave", (role, a) =>
            {
                var space = CurrentSpace;
                var player = space == null ? null : PlayersIn(space.id).FirstOrDefault(p => p.NetworkId == role);
                if (player == null) return "not in the space";
                PlayersIn(space.id).Remove(player);
                Send(CoreEventType.RemoveNetworkPlayer, player, player.name);
                // The host takes the avatar away once the client heard of it.
                Later(() => { if (player.Avatar != null) Object.Destroy(player.Avatar.gameObject); });
                return $"{player.name} leaves seat {player.nSitNO} of {space.name}";
            });
            Command("fireworks", a => CrossScreen("Fireworks", a, false));
            Command("redenvelope", a => CrossScreen("RedEnvelope", a, true));
        }

        List<NetworkPlayer> PlayersIn(ulong spaceId)
        {
            if (!SpacePlayers.TryGetValue(spaceId, out var players)) SpacePlayers[spaceId] = players = new List<NetworkPlayer>();
            return players;
        }

        /// <summary>The role takes the lowest free seat of the space (leaving any other space).</summary>
        NetworkPlayer Seat(SpaceData space, ulong roleId, NetworkPlayer player = null)
        {
            foreach (var list in SpacePlayers.Values) list.RemoveAll(p => p.NetworkId == roleId);
            var players = PlayersIn(space.id);
            uint seat = 1;
            while (players.Any(p => p.nSitNO == seat)) seat++;
            var role = Roles.FirstOrDefault(r => r.id == roleId);
            player = player ?? new NetworkPlayer { NetworkId = roleId, name = role?.name, faces = role?.faces, equipment = role?.equipment };
            player.nSitNO = seat;
            players.Add(player);
            return player;
        }

        /// <summary>
        /// The own player enters the space (null: none) before its scene loads: its avatar stands
        /// under the rig, it takes a seat, and the players already there are shown to it.
        /// </summary>
        void EnterSpace(SpaceData space)
        {
            var me = GlobalData.Instance.Me;
            if (Conference != space) Conference = null;
            ownSpace = space;
            if (me == null) return;
            if (space == null) { foreach (var list in SpacePlayers.Values) list.Remove(me); return; }
            me.Avatar = OwnAvatar(me.NetworkId);
            Seat(space, me.NetworkId, me);
            foreach (var other in PlayersIn(space.id).Where(p => p != me)) Announce(other);
        }

        /// <summary>The player's avatar is made in the space's scene and the client hears of it.</summary>
        void Announce(NetworkPlayer player)
        {
            Later(() => player.Avatar = NewAvatar("Avatar " + player.name, player.NetworkId, null));
            Send(CoreEventType.CreateNetworkPlayer, player, $"{player.name} seat {player.nSitNO}");
        }

        static NetworkAvatar OwnAvatar(ulong id)
        {
            var rig = Player.Instance.transform;
            var own = rig.Find("Avatar")?.GetComponent<NetworkAvatar>();
            if (own == null) own = NewAvatar("Avatar", id, rig);
            own.Id = id;
            return own;
        }

        // An avatar: the networked object and its model, which the animations play on.
        static NetworkAvatar NewAvatar(string name, ulong id, Transform parent)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            var avatar = go.AddComponent<NetworkAvatar>();
            avatar.Id = id;
            var model = new GameObject("Model");
            model.transform.SetParent(go.transform, false);
            model.AddComponent<Animator>();
            model.AddComponent<GPUSkinningPlayerMono>();
            // The body that pointers and rays hit (the avatar panel's halo sits on it); the own avatar's is the rig's.
            if (parent != null) return avatar;
            var body = new GameObject("PlayerCollider");
            body.transform.SetParent(go.transform, false);
            body.transform.localPosition = new Vector3(0, 1, 0);
            body.AddComponent<CapsuleCollider>();
            return avatar;
        }

        /// <summary>SceneChange/BCP: "#leaveScn" from a venue; the sky of the lobby comes first.</summary>
        void Leave(SyncObject msg)
        {
            var lobby = CurrentWorld?.spaces.FirstOrDefault();
            if (msg.cmd == "#leaveScn" && lobby != null && CurrentSpace != lobby)
                Send(GlobalMessage.CoreEventType.SkyboxData, lobby.name, lobby.name);
            Sync(msg);
        }

        /// <summary>A cross-screen show for everyone in the world: a fireworks subtype, or a red envelope of a coupon type.</summary>
        string CrossScreen(string type, string[] a, bool coupon)
        {
            if (a.Length < 2 || !int.TryParse(a[0], out int subtype) || !float.TryParse(a[1], out float duration))
                return $"usage: {type.ToLower()} {(coupon ? "COUPON" : "SUBTYPE")} SECONDS";
            if (coupon && Coupons.All(c => c.type != subtype)) return "no coupon " + subtype;
            var json = JsonConvert.SerializeObject(new { type, data = new EffectData { duration = duration, subtype = subtype } });
            Send(CoreEventType.CROSS_SCREEN_MSG, json, json);
            return type + " " + subtype;
        }
    }
}
