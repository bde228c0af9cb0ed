// Stand-in for the game server, settings area: each account's coins and package (section "settings"
// of ServerData.json), the role's name and looks, the voice session and leaving the login.
// Answers RoleLightChangeName (ChangeRoleRename), RoleLightChangeAvatar and ChangeRole (ChangeRole),
// START_VOICE, ExitsLogin and Logout (Global LOGIN_OUT); command `coins N` (the account's balance).
using System.Collections.Generic;
using System.Linq;
using Baidu.VR.Zion.Internal.Message;
using Type = Baidu.VR.Zion.Internal.Message.Type;
using GlobalMessage = Baidu.VR.Zion.Global.Message;

namespace Baidu.VR.Zion.Server
{
    public partial class GameServer
    {
        public class AccountData
        {
            public long coins;
            /// <summary>The package by item id; the client holds this same dictionary while logged in.</summary>
            public Dictionary<ulong, PackItem> package = new Dictionary<ulong, PackItem>();
        }

        public class SettingsState
        {
            public Dictionary<string, AccountData> accounts = new Dictionary<string, AccountData>();
        }

        public SettingsState Settings;

        /// <summary>The logged-in account's coins and package (a new empty one for an account the data file lacks).</summary>
        AccountData SessionData()
        {
            if (!Settings.accounts.TryGetValue(Session.name, out var data)) Settings.accounts[Session.name] = data = new AccountData();
            return data;
        }

        [Area]
        void StartSettings()
        {
            Settings = Section<SettingsState>("settings");

            // After the login area let the account in: its coins and package.
            Listen(Type.APPLY_LOGIN, m => Later(() =>
            {
                if (Session == null) return;
                var data = SessionData();
                ClientManager.Instance.coinXirang = data.coins;
                ClientManager.Instance.Package = data.package;
            }));
            Listen(Type.RoleLightChangeName, m =>
            {
                string name = m.Data as string;
                Send(CoreEventType.ChangeRoleRename, NameError(name) ?? NetworkErrorCode.OP_DONE.ToString(), name);
            });
            Listen(Type.RoleLightChangeAvatar, m => ChangeRole((ChangeRole)m.Data, true));
            Listen(Type.ChangeRole, m => ChangeRole((ChangeRole)m.Data, false));
            Listen(Type.START_VOICE, m =>
            {
                var voice = (StartVoice)m.Data;
                ClientManager.Instance.SetMicrophoneEnable(voice.enableMic);
                ClientManager.Instance.GetRtcClient().SetSpeakerEnable(voice.enableSpeaker);
            });
            // The settings' exit login and the develop build's scene list both log the account out.
            System.Action<com.ootii.Messages.IMessage> logout = m =>
            {
                if (Session == null) return;
                string account = Session.name;
                EndSession();
                Send(GlobalMessage.CoreEventType.LOGIN_OUT, null, account);
            };
            Listen(Type.ExitsLogin, logout);
            Listen(Type.Logout, logout);

            Command("coins", a =>
            {
                if (a.Length < 1 || !long.TryParse(a[0], out var coins)) return "usage: coins N";
                if (Session == null) return "not logged in";
                SessionData().coins = ClientManager.Instance.coinXirang = coins;
                Send(CoreEventType.UpdateAccount, null, coins.ToString());
                return $"{Session.name} has {coins} coins";
            });
        }

        /// <summary>Why the own role may not take the name (null: it may).</summary>
        string NameError(string name)
        {
            if (Me == null) return NetworkErrorCode.FAILED.ToString();
            if (string.IsNullOrEmpty(name)) return "NAME_EMPTY";
            if (Roles.Any(r => r.name == name && r.id != Me.id)) return "NAME_EXISTS";
            return null;
        }

        /// <summary>Changes the own role: a light change keeps its model and gender; the name must be given.</summary>
        void ChangeRole(ChangeRole msg, bool light)
        {
            var me = Me;
            var role = msg?.role;
            string error = role == null ? NetworkErrorCode.FAILED.ToString() : NameError(role.name);
            if (error == null)
            {
                me.name = role.name;
                if (!string.IsNullOrEmpty(role.faces)) me.faces = role.faces;
                if (!string.IsNullOrEmpty(role.equipment)) me.equipment = role.equipment;
                if (!light && msg.has_staticid) me.staticid = role.staticid;
                if (!light && msg.has_gender) me.gender = role.gender;
                var player = GlobalData.Instance.Me;
                if (player != null && player.NetworkId == me.id)
                {
                    player.name = me.name;
                    player.faces = me.faces;
                    player.equipment = me.equipment;
                }
            }
            Send(CoreEventType.ChangeRole, error ?? NetworkErrorCode.OP_DONE.ToString(), error ?? $"{me.id} \"{me.name}\" staticid {me.staticid}");
        }
    }
}
