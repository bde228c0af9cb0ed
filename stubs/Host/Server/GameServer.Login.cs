// Stand-in for the game server, login area: the server's room and its queue, accounts, their
// roles, the worlds and their spaces (sections "server", "accounts", "roles", "worlds" of
// ServerData.json). Answers APPLY_LOGIN (LOGIN; NETWORK_DISCONNECT for a device without an account;
// LOGIN_FAILED while the login service is down: `down`/`up` without a space), LOGIN_SUCCESS and
// SkipSMSAuthRequest (a guest looks around), GET_ROLES, SEND_WORLD_LIST and SEND_SPACE_LIST.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Baidu.VR.Zion.Internal.Message;
using Space = Baidu.VR.Zion.Internal.Message.Space;
using Queue = Baidu.VR.Zion.Internal.Message.Queue;
using GlobalMessage = Baidu.VR.Zion.Global.Message;

namespace Baidu.VR.Zion.Server
{
    public partial class GameServer
    {
        /// <summary>The server's room: the players it holds at once (0: no limit) and those in it now.</summary>
        public class RoomState
        {
            public int capacity;
            public int online;
            /// <summary>The login service is down (`server down`): every login fails.</summary>
            public bool down;
        }

        /// <summary>Seconds between two steps of the login queue (one player ahead leaves).</summary>
        public static float QueueStep = 2f;

        public class Account
        {
            public string name;
            /// <summary>Ids of the account's roles (section "roles").</summary>
            public List<ulong> roles = new List<ulong>();
            /// <summary>This device's guest account: looking around logs in as it.</summary>
            public bool anonymous;
        }

        public class WorldData
        {
            public ulong id;
            public string name;
            public List<SpaceData> spaces = new List<SpaceData>();
        }

        public class SpaceData
        {
            public ulong id;
            public string name;
            public string resourceName;
            public string resourceDir;
            /// <summary>True while the space's server does not answer (its scene switch fails).</summary>
            public bool down;
        }

        public RoomState Room;
        bool inRoom;
        public List<Account> Accounts;
        public List<Role> Roles;
        public List<WorldData> Worlds;
        /// <summary>The account the client logs in with (HostApp --account); null: the first account.</summary>
        public string AccountName;
        /// <summary>The logged-in account, null before login.</summary>
        public Account Session { get; private set; }
        /// <summary>The own role: the session's first role (null without one).</summary>
        public Role Me => Session == null ? null : Roles.FirstOrDefault(r => Session.roles.Contains(r.id));

        [Area]
        void StartLogin()
        {
            Room = Section<RoomState>("server");
            Accounts = Section<List<Account>>("accounts");
            Roles = Section<List<Role>>("roles");
            Worlds = Section<List<WorldData>>("worlds");
            if (AccountName == null && Accounts.Count > 0) AccountName = Accounts[0].name;

            Listen(Type.APPLY_LOGIN, m => Run(Login()));
            // Looking around (the welcome window, or the login window's visitor button): an anonymous
            // session, as the device's guest account when it has one (with the role it made before),
            // else as a new guest account without a role, who creates one in the NewPlayer scene.
            // A guest's own visitor button (the login window of its invitation) looks around again.
            System.Action<com.ootii.Messages.IMessage> lookAround = m =>
            {
                if (Session != null && !Session.anonymous) return;
                var account = Accounts.FirstOrDefault(a => a.anonymous);
                if (account == null) Accounts.Add(account = new Account { name = "游客" + (900000 + Accounts.Count), anonymous = true });
                Later(() => StartSession(account, true));
                Send(CoreEventType.ANONYMOUSE_LOGIN_SUCCEED, null, account.name);
            };
            Listen(Type.LOGIN_SUCCESS, lookAround);
            Listen(Type.SkipSMSAuthRequest, lookAround);
            Listen(Type.GET_ROLES, m =>
            {
                if (Session == null) Send(CoreEventType.ROLE_LIST_FAILED, "未登录");
                else Send(CoreEventType.ROLE_LIST, Roles.Where(r => Session.roles.Contains(r.id)).Select(r => new Role { id = r.id, name = r.name, staticid = r.staticid,
                    gender = r.gender, faces = r.faces, equipment = r.equipment, faceModeId = r.faceModeId }).ToArray(), Session.name);
            });
            Listen(Type.SEND_WORLD_LIST, m =>
            {
                if (Session == null) Send(CoreEventType.WORLD_LIST_FAILED, "未登录");
                else Send(CoreEventType.WORLD_LIST, Worlds.Select(w => new World { id = w.id, name = w.name }).ToArray());
            });
            Listen(Type.SEND_SPACE_LIST, m =>
            {
                var world = CurrentWorld;
                if (Session == null || world == null) Send(CoreEventType.SPACE_LIST_FAILED, Session == null ? "未登录" : "世界不存在");
                else Send(CoreEventType.SPACE_LIST, world.spaces.Select(s => new Space { id = s.id, name = s.name }).ToArray(), world.name);
            });

            Command("register", a =>
            {
                if (a.Length < 1 || Accounts.Any(x => x.name == a[0])) return "usage: register NEW_ACCOUNT";
                Accounts.Add(new Account { name = a[0] });
                return "registered " + a[0];
            });
            Command("online", a =>
            {
                if (a.Length < 1 || !int.TryParse(a[0], out Room.online)) return "usage: online COUNT";
                return $"{Room.online} online, room for {Room.capacity}";
            });
            Command("otherslogin", a =>
            {
                if (Session == null) return "not logged in";
                EndSession();
                Send(CoreEventType.OTHERS_LOGIN, null, "(the account logged in elsewhere)");
                return "logged in elsewhere";
            });
        }

        /// <summary>The world the client chose (ClientManager.WorldIndex from the world list).</summary>
        public WorldData CurrentWorld
        {
            get { int i = ClientManager.Instance.WorldIndex; return i >= 0 && i < Worlds.Count ? Worlds[i] : null; }
        }

        /// <summary>APPLY_LOGIN: the connection, the queue while the room is full, then the account.</summary>
        IEnumerator Login()
        {
            var client = ClientManager.Instance;
            if (!client.NetworkConnected || !NetworkManager.Instance.Networker.Connected)
            {
                LeaveRoom();
                // The client authenticates on NETWORK_CONNECT.
                client.NetworkConnected = true;
                NetworkManager.Instance.Networker.Connected = true;
                Send(GlobalMessage.CoreEventType.NETWORK_CONNECT);
            }
            if (!inRoom)
            {
                for (int ahead = Room.capacity > 0 ? Room.online - Room.capacity + 1 : 0; ahead > 0; ahead--)
                {
                    Send(CoreEventType.NETWORK_QUEUE_EVENT, new Queue { leftUsrCount = ahead }, ahead.ToString());
                    yield return new WaitForSeconds(QueueStep);
                    Room.online--;
                }
                Room.online++;
                inRoom = true;
                Send(CoreEventType.ENTER_ROOM_SUCCEED);
            }
            // A guest's anonymous session logs in again as it is.
            if (Room.down)
            {
                Send(CoreEventType.LOGIN_FAILED, "服务器维护中", AccountName);
                yield break;
            }
            var account = client.AnonymousLogin && Session != null ? Session : Accounts.FirstOrDefault(a => a.name == AccountName);
            if (account == null)
            {
                // No account on this device (not logged in): the client shows its welcome.
                Send(CoreEventType.NETWORK_DISCONNECT, null, "no account " + AccountName);
                yield break;
            }
            if (InviteGate(account)) yield break;
            StartSession(account, client.AnonymousLogin);
            Send(CoreEventType.LOGIN, account.name, account.name);
        }

        void StartSession(Account account, bool anonymous)
        {
            var client = ClientManager.Instance;
            Session = account;
            enteredSinceLogin = false;
            client.IsLogin = true;
            client.AnonymousLogin = anonymous;
            client.AccountInfo.isLogin = true;
            client.AccountInfo.name = account.name;
        }

        void EndSession()
        {
            CurrentSpace = null;
            LeaveRoom();
            Session = null;
            var client = ClientManager.Instance;
            client.IsLogin = false;
            client.AnonymousLogin = false;
            client.AccountInfo.isLogin = false;
            client.NetworkConnected = false;
            NetworkManager.Instance.Networker.Connected = false;
        }

        void LeaveRoom()
        {
            if (inRoom) Room.online--;
            inRoom = false;
        }

        /// <summary>A role by id or by name; 0 when none.</summary>
        public ulong FindRoleId(string idOrName)
        {
            var role = Roles.FirstOrDefault(r => r.id.ToString() == idOrName || r.name == idOrName);
            return role == null ? 0 : role.id;
        }
    }
}
