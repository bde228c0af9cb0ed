// Stand-in for the game server, onboarding area: the passport's SMS login and QR-code login, and
// the role-name check of role creation (section "sms" of ServerData.json). Answers
// TransferSMSAuthRequest (a code is sent to the phone), SMSAuthLoginRequest (the phone's account
// logs in, a new phone registers one) and ZION_MESSAGE__UPDATE_MESSAGE_UI (MODIFY_PROFILE).
using System.Collections.Generic;
using System.Linq;
using Baidu.VR.Zion.Internal.Message;
using Type = Baidu.VR.Zion.Internal.Message.Type;

namespace Baidu.VR.Zion.Server
{
    public partial class GameServer
    {
        public class SmsState
        {
            /// <summary>The account of each registered phone number.</summary>
            public Dictionary<string, string> phones = new Dictionary<string, string>();
            /// <summary>Phone numbers whose account is banned.</summary>
            public List<string> banned = new List<string>();
            /// <summary>The codes the SMS gateway hands out, in order.</summary>
            public List<string> codes = new List<string>();
            /// <summary>The code last sent to each phone, until it logs in.</summary>
            public Dictionary<string, string> sent = new Dictionary<string, string>();
        }

        public SmsState Sms;

        [Area]
        void StartOnboarding()
        {
            Sms = Section<SmsState>("sms");

            Listen(Type.TransferSMSAuthRequest, m =>
            {
                var phone = (string)m.Data;
                if (phone == null || phone.Length != 11 || !phone.StartsWith("1") || !phone.All(char.IsDigit))
                    Send(CoreEventType.TransferSMSError, new SMSErrorInfo { resultCode = 3, resultMsg = "手机号格式错误" }, "3 " + phone);
                else if (Sms.banned.Contains(phone))
                    Send(CoreEventType.TransferSMSError, new SMSErrorInfo { resultCode = 33, resultMsg = "账号已被封禁" }, "33 " + phone);
                else if (Sms.codes.Count == 0)
                    Send(CoreEventType.TransferSMSError, new SMSErrorInfo { resultCode = 1, resultMsg = "短信发送频率超限" }, "1 " + phone);
                else
                {
                    Sms.sent[phone] = Sms.codes[0];
                    Sms.codes.RemoveAt(0);
                    Send(CoreEventType.TransferSMSAuthResponse, phone, $"code {Sms.sent[phone]} to {phone}");
                }
            });
            Listen(Type.SMSAuthLoginRequest, m =>
            {
                var info = (AccountVerifyNumberLoginInfo)m.Data;
                if (info.phoneNumber == null || !Sms.sent.TryGetValue(info.phoneNumber, out var code) || code != info.verifyNumber)
                {
                    Send(CoreEventType.TransferSMSError, new SMSErrorInfo { resultCode = 2, resultMsg = "验证码错误或失效" }, $"2 {info.phoneNumber} {info.verifyNumber}");
                    return;
                }
                Sms.sent.Remove(info.phoneNumber);
                if (!Sms.phones.TryGetValue(info.phoneNumber, out var name)) Sms.phones[info.phoneNumber] = name = info.phoneNumber;
                PassportLogin(name);
            });
            Listen(Type.ZION_MESSAGE__UPDATE_MESSAGE_UI, m =>
            {
                var name = m.Data as string;
                var code = Session == null ? "NOT_LOGIN" : string.IsNullOrEmpty(name) ? "ROLE_NAME_EMPTY"
                    : Roles.Any(r => r.name == name && !Session.roles.Contains(r.id)) ? "ROLE_NAME_EXISTS" : NetworkErrorCode.OP_DONE.ToString();
                Send(CoreEventType.MODIFY_PROFILE, code, $"{code} {name}");
            });

            Command("qrlogin", a =>
            {
                // The user scans the login window's QR code with the phone app of account a[0].
                if (a.Length < 1) return "usage: qrlogin ACCOUNT";
                if (Accounts.All(x => x.name != a[0]))
                {
                    Send(CoreEventType.LOGIN_ZIONWEB_ERROR, "账号不存在: " + a[0], a[0]);
                    return "no account " + a[0];
                }
                PassportLogin(a[0]);
                return "scanned as " + a[0];
            });
        }

        /// <summary>The passport logged the client in as account name (registered when new): the web login succeeds, then the game login
        /// (an account without its invite code is asked for one instead, as on APPLY_LOGIN).</summary>
        void PassportLogin(string name)
        {
            var account = Accounts.FirstOrDefault(x => x.name == name);
            if (account == null) Accounts.Add(account = new Account { name = name });
            AccountName = name;
            if (InviteGate(account)) return;
            bool guest = Session != null && Session.anonymous;
            StartSession(account, false);
            Send(CoreEventType.LOGIN, account.name, account.name);
            Send(CoreEventType.LOGIN_ZIONWEB_SUCCESS, account.name, account.name);
            // A guest session's login: the host hands the hot-fix the login status change (it restarts into the account).
            if (guest) Later(FlutterHost.LoginStatusChanged);
        }
    }
}
