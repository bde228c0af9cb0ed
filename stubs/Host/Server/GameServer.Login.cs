// Stand-in for the game server, login area: accounts, their roles, the worlds and their spaces
// (sections "accounts", "roles", "worlds" of ServerData.json). Answers APPLY_LOGIN, GET_ROLES,
// SEND_WORLD_LIST and SEND_SPACE_LIST.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Baidu.VR.Zion.Internal.Message;
using Space = Baidu.VR.Zion.Internal.Message.Space;
using GlobalMessage = Baidu.VR.Zion.Global.Message;

namespace Baidu.VR.Zion.Server
{
    public partial class GameServer
    {
        public class Account
        {
            public string name;
            /// <summary>Ids of the account's roles (section "roles").</summary>
            public List<ulong> roles = new List<ulong>();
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
            /// <summary>Players the space holds at once (0: no limit); more wait in the queue.</summary>
            public int capacity;
            /// <summary>Other players in the space now.</summary>
            public int online;
            /// <summary>True while the space's server does not answer (its scene switch fails).</summary>
            public bool down;
        }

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
            Accounts = Section<List<Account>>("accounts");
            Roles = Section<List<Role>>("roles");
            Worlds = Section<List<WorldData>>("worlds");
            if (AccountName == null && Accounts.Count > 0) AccountName = Accounts[0].name;

            Listen(Type.APPLY_LOGIN, m => Login());
            Listen(Type.GET_ROLES, m =>
            {
                if (Session == null) Send(CoreEventType.ROLE_LIST_FAILED, "未登录");
                else Send(CoreEventType.ROLE_LIST, Roles.Where(r => Session.roles.Contains(r.id)).ToArray(), Session.name);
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

        void Login()
        {
            var client = ClientManager.Instance;
            if (!client.NetworkConnected || !NetworkManager.Instance.Networker.Connected)
            {
                // The connection comes first; the client authenticates on NETWORK_CONNECT.
                client.NetworkConnected = true;
                NetworkManager.Instance.Networker.Connected = true;
                Send(GlobalMessage.CoreEventType.NETWORK_CONNECT);
            }
            var account = Accounts.FirstOrDefault(a => a.name == AccountName);
            if (account == null)
            {
                Send(CoreEventType.LOGIN_FAILED, "账号不存在: " + AccountName, AccountName);
                return;
            }
            Session = account;
            enteredSinceLogin = false;
            client.IsLogin = true;
            client.AnonymousLogin = false;
            client.AccountInfo.isLogin = true;
            client.AccountInfo.name = account.name;
            Send(CoreEventType.LOGIN, account.name, account.name);
        }

        void EndSession()
        {
            LeaveSpace();
            Session = null;
            var client = ClientManager.Instance;
            client.IsLogin = false;
            client.AccountInfo.isLogin = false;
            client.NetworkConnected = false;
            NetworkManager.Instance.Networker.Connected = false;
        }

        /// <summary>A role by id or by name; 0 when none.</summary>
        public ulong FindRoleId(string idOrName)
        {
            var role = Roles.FirstOrDefault(r => r.id.ToString() == idOrName || r.name == idOrName);
            return role == null ? 0 : role.id;
        }
    }
}
