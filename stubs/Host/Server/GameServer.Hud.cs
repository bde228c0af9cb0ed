// Stand-in for the game server, HUD and notices area (section "hud" of ServerData.json): the
// connection's latency and the voice bans as the host's ClientManager holds them, the server's
// notices (NOTIFY_MSG for the HUD, MARQUEE_MESSAGE for the bracelet), the invite-code gate, and the
// special windows the client hands the host (Global ShowSpecialWindow, opened through UI_OPEN).
// The server refuses every invite code: the check stays in force. Answers MSG_NET_INVITECODE_BIND;
// commands `latency MS`, `ban SECONDS [ROLE]`, `notice NAME [DESC…]`; role command `walk X Z`.
using System.Collections.Generic;
using System.Linq;
using com.ootii.Messages;
using Newtonsoft.Json;
using UnityEngine;
using Object = UnityEngine.Object;
using Baidu.VR.Zion.Internal.Message;
using CoreEvent = Baidu.VR.Zion.Global.Message.CoreEvent;
using Type = Baidu.VR.Zion.Internal.Message.Type;
using GlobalType = Baidu.VR.Zion.Global.Message.Type;

namespace Baidu.VR.Zion.Server
{
    public partial class GameServer
    {
        public class HudState
        {
            /// <summary>Round trip between the client and the server, in milliseconds.</summary>
            public uint latency = 36;
            /// <summary>Voice bans: role id → seconds of the ban left when the server starts.</summary>
            public Dictionary<ulong, long> bans = new Dictionary<ulong, long>();
            /// <summary>Accounts without a bound invite code: they log in only once one is bound.</summary>
            public List<string> inviteOnly = new List<string>();
        }

        public HudState Hud;
        // Time.time at which each role's ban ends.
        readonly Dictionary<ulong, float> banEnds = new Dictionary<ulong, float>();

        [Area]
        void StartHud()
        {
            Hud = Section<HudState>("hud");
            foreach (var ban in Hud.bans) banEnds[ban.Key] = Time.time + ban.Value;

            Listen(Type.MSG_NET_INVITECODE_BIND, m =>
                Send(CoreEventType.INVITECODE_UPDATE_MESSAGE_FAILED, null, $"\"{(m.Data as InviteCodeBind)?.code}\" refused"));
            // The host shows a special window the client hands it as it shows any window: UI_OPEN.
            Listen(GlobalType.ShowSpecialWindow, m => MessageDispatcher.SendMessageData(GlobalType.UI_OPEN.ToString(), m.Data));

            Command("latency", a =>
            {
                if (a.Length < 1 || !uint.TryParse(a[0], out var ms)) return "usage: latency MS";
                Hud.latency = ms;
                if (Session != null) ClientManager.Instance.Latency = NetworkManager.Instance.Latency = ms;
                return $"latency {ms} ms";
            });
            Command("ban", a =>
            {
                if (a.Length < 1 || !long.TryParse(a[0], out var seconds)) return "usage: ban SECONDS [ROLE] (0 lifts it)";
                ulong role = a.Length > 1 ? FindRoleId(a[1]) : Me?.id ?? 0;
                if (role == 0) return "no role " + (a.Length > 1 ? a[1] : "logged in");
                banEnds[role] = Time.time + seconds;
                if (Me != null && Me.id == role)
                {
                    ApplyBan(role);
                    Send(CoreEventType.UserForbidEvent, null, $"{seconds} s");
                }
                return seconds > 0 ? $"role {role} banned for {seconds} s" : $"role {role} may speak";
            });
            // Another player walks to X Z of the space (the avatar panel needs it in sight).
            RoleCommand("walk", (role, a) =>
            {
                var avatar = Object.FindObjectsOfType<NetworkAvatar>().FirstOrDefault(x => x.Id == role && x.transform.parent == null);
                if (avatar == null || a.Length < 2 || !float.TryParse(a[0], out var x) || !float.TryParse(a[1], out var z)) return "usage: as ROLE walk X Z (a role in the space)";
                avatar.transform.position = new Vector3(x, 0, z);
                return $"{avatar.name} at {x},{z}";
            });
            Command("notice", a =>
            {
                if (a.Length < 1) return "usage: notice NAME [DESC…]";
                var notice = new MapActivityMsg { type = "map_activity", data = new MapActivityData { name = a[0], desc = string.Join(" ", a.Skip(1)) } };
                var msg = new NotifyMsg { message = JsonConvert.SerializeObject(notice) };
                Later(() =>
                {
                    Debug.Log("[Server] NOTIFY_MSG " + msg.message);
                    MessageDispatcher.SendMessageData(Type.NOTIFY_MSG.ToString(), new CoreEvent(CoreEventType.NOTIFY_MSG.ToString(), msg));
                    MessageDispatcher.SendMessageData(Type.MARQUEE_MESSAGE.ToString(), new CoreEvent(CoreEventType.MARQUEE_UP.ToString(), msg));
                });
                return "notice " + a[0];
            });
        }

        // The client's voice state for the role's ban: forbidden with the seconds left, the microphone off.
        void ApplyBan(ulong role)
        {
            long left = banEnds.TryGetValue(role, out var end) ? (long)System.Math.Ceiling(end - Time.time) : 0;
            var client = ClientManager.Instance;
            client.ChatForbid = left > 0;
            client.unForbidTime = left > 0 ? left : 0;
            if (left > 0) client.SetMicrophoneEnable(false);
        }

        /// <summary>
        /// True when the account has no invite code bound: the client is asked for one and the login waits.
        /// Otherwise, once the session started, the client gets the connection's latency and the role's ban.
        /// </summary>
        bool InviteGate(Account account)
        {
            if (Hud.inviteOnly.Contains(account.name))
            {
                Send(CoreEventType.REQUEST_SHOW_INVITECODE_PACKET, null, account.name);
                return true;
            }
            Later(() =>
            {
                ClientManager.Instance.Latency = NetworkManager.Instance.Latency = Hud.latency;
                if (Me != null) ApplyBan(Me.id);
            });
            return false;
        }
    }
}
