// Stand-in for the game server, friends area: friendships, friend applications, notes and phone
// calls between the roles (section "friends" of ServerData.json). Answers GET_FRIEND_LIST,
// GET_FRIEND_APPLY_LIST, GET_FRIEND_APPLY_HISTORY_LIST, QUERY_USER_INFO, SEND_FRIEND_APPLY,
// SEND_FRIEND_APPLY_REPLY, SEND_FRIEND_DELETE, SEND_FRIEND_SET_NOTE, SEND_PHONE_CALL,
// SEND_PHONE_ANSWER and SEND_PHONE_HUNGUP; `server as ROLE apply|reply|delete|call|answer|hangup`
// lines act as another role, and the own client hears what concerns its role as core events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Baidu.VR.Zion.Internal.Message;
using Type = Baidu.VR.Zion.Internal.Message.Type;
using ZionFriendApply = Baidu.VR.Zion.FriendApply;
using ApplyRequest = Baidu.VR.Zion.Internal.Message.FriendApply;

namespace Baidu.VR.Zion.Server
{
    public partial class GameServer
    {
        public class FriendsState
        {
            /// <summary>Friendships: pairs of role ids, with the time they were agreed.</summary>
            public List<Friendship> friends = new List<Friendship>();
            /// <summary>Every application ever sent (the history); INIT ones are pending.</summary>
            public List<Application> applies = new List<Application>();
            /// <summary>Roles online besides the own one (which is online while logged in).</summary>
            public List<ulong> online = new List<ulong>();
            /// <summary>Notes: owner → (friend → note).</summary>
            public Dictionary<ulong, Dictionary<ulong, string>> notes = new Dictionary<ulong, Dictionary<ulong, string>>();
            /// <summary>Calls going on: a caller and the ones called; live once one answered.</summary>
            public List<Call> calls = new List<Call>();
        }

        public class Friendship { public ulong a, b, time; public ulong Other(ulong id) => a == id ? b : b == id ? a : 0; }
        public class Application { public ulong from, to; public ulong time; public FriendApplyStatus status; }
        public class Call { public ulong caller; public List<ulong> callees = new List<ulong>(); public bool live; }

        public FriendsState Friends;
        ulong lastStamp;

        [Area]
        void StartFriends()
        {
            Friends = Section<FriendsState>("friends");

            Listen(Type.GET_FRIEND_LIST, m =>
            {
                ulong id = ((ApplyRequest)m.Data).id;
                ListAnswer(CoreEventType.GET_FRIEND_LIST_SUCCEED, CoreEventType.GET_FRIEND_LIST_FAILED,
                    FriendsOf(id).Select(f => Info(f.Other(id), id, f.time, 0)));
            });
            Listen(Type.GET_FRIEND_APPLY_LIST, m =>
            {
                ulong id = ((ApplyRequest)m.Data).id;
                ListAnswer(CoreEventType.GET_FRIEND_APPLY_LIST_SUCCEED, CoreEventType.GET_FRIEND_APPLY_LIST_FAILED,
                    Friends.applies.Where(a => a.to == id && a.status == FriendApplyStatus.INIT).Select(a => Info(a.from, id, 0, a.time)));
            });
            Listen(Type.GET_FRIEND_APPLY_HISTORY_LIST, m =>
            {
                ulong id = ((ApplyRequest)m.Data).id;
                ListAnswer(CoreEventType.GET_FRIEND_APPLY_HISTORY_LIST_SUCCEED, CoreEventType.GET_FRIEND_APPLY_HISTORY_LIST_FAILED,
                    Friends.applies.Where(a => a.from == id).Select(a => Info(a.to, id, 0, a.time, a.status)));
            });
            Listen(Type.QUERY_USER_INFO, m =>
            {
                var q = (QueryUserInfo)m.Data;
                // The name is an SQL LIKE pattern: % stands for any text.
                var like = new Regex("^" + string.Join(".*", (q.fuzzyName ?? "").Split('%').Select(Regex.Escape)) + "$");
                ListAnswer(CoreEventType.QUERY_USER_INFO_SUCCEED, CoreEventType.QUERY_USER_INFO_FAILED,
                    Roles.Where(r => q.id != 0 ? r.id == q.id : like.IsMatch(r.name)).Select(r => Info(r.id, Me?.id ?? 0, 0, 0)));
            });

            Listen(Type.SEND_FRIEND_APPLY, m => Reply(((ApplyRequest)m.Data).response, ApplyFriend(Me?.id ?? 0, ((ApplyRequest)m.Data).id)));
            Listen(Type.SEND_FRIEND_APPLY_REPLY, m =>
            {
                var r = (FriendApplyReply)m.Data;
                Reply(r.response, ReplyApply(Me?.id ?? 0, r.id, r.accept));
            });
            Listen(Type.SEND_FRIEND_DELETE, m => Reply(((FriendDelete)m.Data).response, Unfriend(Me?.id ?? 0, ((FriendDelete)m.Data).id)));
            Listen(Type.SEND_FRIEND_SET_NOTE, m =>
            {
                var n = (FriendSetNote)m.Data;
                string error = Me == null ? "未登录" : FriendsOf(Me.id).Any(f => f.Other(Me.id) == n.id) ? null : "不是好友";
                if (error == null)
                {
                    if (!Friends.notes.TryGetValue(Me.id, out var mine)) Friends.notes[Me.id] = mine = new Dictionary<ulong, string>();
                    mine[n.id] = n.note;
                    Note($"{Me.name} notes {NameOf(n.id)}: {n.note}");
                }
                Reply(n.response, error);
            });

            Listen(Type.SEND_PHONE_CALL, m => Reply(((PhoneCall)m.Data).response, Ring(Me?.id ?? 0, ((PhoneCall)m.Data).ids)));
            Listen(Type.SEND_PHONE_ANSWER, m =>
            {
                var a = (PhoneAnswer)m.Data;
                Reply(a.response, AnswerCall(Me?.id ?? 0, a.id, a.accept));
            });
            Listen(Type.SEND_PHONE_HUNGUP, m => Reply(((PhoneHungUp)m.Data).response, HangUp(Me?.id ?? 0)));

            RoleCommand("apply", (role, a) => a.Length < 1 ? "usage: as ROLE apply TO" : ApplyFriend(role, FindRoleId(a[0])) ?? "applied");
            RoleCommand("reply", (role, a) => a.Length < 2 ? "usage: as ROLE reply FROM yes|no"
                : ReplyApply(role, FindRoleId(a[0]), a[1] == "yes") ?? "replied");
            RoleCommand("delete", (role, a) => a.Length < 1 ? "usage: as ROLE delete FRIEND" : Unfriend(role, FindRoleId(a[0])) ?? "deleted");
            RoleCommand("call", (role, a) => a.Length < 1 ? "usage: as ROLE call TO…"
                : Ring(role, a.Select(FindRoleId).ToList()) ?? "calling");
            RoleCommand("answer", (role, a) =>
            {
                var call = Friends.calls.FirstOrDefault(c => !c.live && c.callees.Contains(role));
                return call == null ? "no call to answer" : AnswerCall(role, call.caller, a.Length < 1 || a[0] == "yes") ?? "answered";
            });
            RoleCommand("hangup", (role, a) => HangUp(role) ?? "hung up");
        }

        // ---- state changes, each from one role; null when done, else the error ----

        string ApplyFriend(ulong from, ulong to)
        {
            if (from == 0 || to == 0 || from == to) return "无效的用户";
            if (FriendsOf(from).Any(f => f.Other(from) == to)) return "已经是好友";
            Friends.applies.Add(new Application { from = from, to = to, time = Stamp() });
            Note($"{NameOf(from)} applies to {NameOf(to)}");
            if (to == Me?.id) Send(CoreEventType.FRIENDLISTAPPLY_UPDATE, null, NameOf(from));
            return null;
        }

        string ReplyApply(ulong who, ulong applicant, bool accept)
        {
            var pending = Friends.applies.Where(a => a.from == applicant && a.to == who && a.status == FriendApplyStatus.INIT).ToList();
            if (who == 0 || pending.Count == 0) return "没有该申请";
            foreach (var a in pending) a.status = accept ? FriendApplyStatus.PassStatus : FriendApplyStatus.RefuseStatus;
            if (accept) Friends.friends.Add(new Friendship { a = applicant, b = who, time = Stamp() });
            Note($"{NameOf(who)} {(accept ? "accepts" : "refuses")} {NameOf(applicant)}");
            if (applicant == Me?.id) Send(CoreEventType.FRIEND_APPLY_REPLY, new ZionFriendApply { id = who, accept = accept }, NameOf(who));
            if (accept && (applicant == Me?.id || who == Me?.id)) Send(CoreEventType.FRIENDLIST_UPDATED);
            return null;
        }

        string Unfriend(ulong who, ulong friend)
        {
            if (Friends.friends.RemoveAll(f => f.Other(who) == friend) == 0) return "不是好友";
            Note($"{NameOf(who)} deletes {NameOf(friend)}");
            if (who == Me?.id || friend == Me?.id) Send(CoreEventType.FRIENDLIST_UPDATED);
            return null;
        }

        string Ring(ulong caller, List<ulong> ids)
        {
            if (caller == 0 || ids == null || ids.Count == 0 || ids.Contains(0)) return "无效的用户";
            var call = new Call { caller = caller };
            foreach (ulong id in ids)
            {
                // An offline callee refuses at once and one whose phone rings already is busy; one in a
                // call hears the ring too and may take it or not.
                var status = !Online(id) ? PhoneAnswerStatus.PAS_Reject : Ringing(id) ? PhoneAnswerStatus.PAS_Busy : PhoneAnswerStatus.PAS_Calling;
                Note($"{NameOf(caller)} calls {NameOf(id)}: {status}");
                if (status != PhoneAnswerStatus.PAS_Calling) { Heard(caller, CoreEventType.PHONE_ANSWER, id, status); continue; }
                call.callees.Add(id);
                Heard(id, CoreEventType.PHONE_CALL, caller, status);
            }
            if (call.callees.Count > 0) Friends.calls.Add(call);
            return null;
        }

        string AnswerCall(ulong who, ulong caller, bool accept)
        {
            var call = Friends.calls.FirstOrDefault(c => c.caller == caller && c.callees.Contains(who));
            if (call == null) return "没有该来电";
            if (accept) call.live = true;
            else call.callees.Remove(who);
            if (call.callees.Count == 0) Friends.calls.Remove(call);
            Note($"{NameOf(who)} {(accept ? "answers" : "declines")} {NameOf(caller)}");
            Heard(caller, CoreEventType.PHONE_ANSWER, who, accept ? PhoneAnswerStatus.PAS_Accept : PhoneAnswerStatus.PAS_Reject);
            return null;
        }

        string HangUp(ulong who)
        {
            var mine = Friends.calls.Where(c => c.caller == who || (c.live && c.callees.Contains(who))).ToList();
            if (mine.Count == 0) return "没有通话";
            foreach (var call in mine)
            {
                // A caller who gives up before anyone answered aborts the call.
                var type = call.live ? CoreEventType.PHONE_HUNGUP : CoreEventType.PHONE_ABORT;
                var others = call.callees.Append(call.caller).Where(id => id != who).ToList();
                call.callees.Remove(who);
                if (call.caller == who || call.callees.Count == 0) Friends.calls.Remove(call);
                Note($"{NameOf(who)} hangs up: {type}");
                foreach (ulong other in others) Heard(other, type, who, PhoneAnswerStatus.PAS_Reject);
            }
            return null;
        }

        // ---- helpers ----

        IEnumerable<Friendship> FriendsOf(ulong id) => Friends.friends.Where(f => f.a == id || f.b == id);
        bool Online(ulong id) => id == Me?.id || Friends.online.Contains(id);
        bool Ringing(ulong id) => Friends.calls.Any(c => !c.live && c.callees.Contains(id));
        string NameOf(ulong id) => Roles.FirstOrDefault(r => r.id == id)?.name ?? id.ToString();

        /// <summary>A role as the viewer sees it: name, online state and the viewer's note.</summary>
        Friend Info(ulong id, ulong viewer, ulong agreed, ulong applied, FriendApplyStatus status = FriendApplyStatus.INIT) => new Friend
        {
            id = id, name = NameOf(id), icon = "", online = Online(id), status = status, agreeTimeSnamp = agreed, applyTimeSnamp = applied,
            note = Friends.notes.TryGetValue(viewer, out var notes) && notes.TryGetValue(id, out var n) ? n : "",
        };

        /// <summary>A list answer: the failure (no data) while not logged in.</summary>
        void ListAnswer(CoreEventType succeed, CoreEventType failed, IEnumerable<Friend> list)
        {
            if (Session == null) { Send(failed, null, "未登录"); return; }
            var friends = list.ToArray();
            Send(succeed, new FriendList { friends = friends }, string.Join(",", friends.Select(f => f.name)));
        }

        /// <summary>A phone event heard by the own client only (the other roles' clients are not here).</summary>
        void Heard(ulong listener, CoreEventType type, ulong from, PhoneAnswerStatus status)
        {
            if (listener != Me?.id) return;
            Send(type, new Phone { id = from, strSrcRoleName = NameOf(from), strSrcHeadIcon = "", status = status }, NameOf(from) + " " + status);
        }

        void Reply(Action<NetworkErrorCode, string> response, string error)
        {
            if (error != null) Note("refused: " + error);
            if (response != null) Later(() => response(error == null ? NetworkErrorCode.OP_DONE : NetworkErrorCode.FAILED, error ?? ""));
        }

        void Note(string text) => Later(() => Debug.Log("[Server] " + text));

        ulong Stamp() => lastStamp = Math.Max(lastStamp + 1, (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
    }
}
