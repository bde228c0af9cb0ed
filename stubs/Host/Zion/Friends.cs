// Stand-in for the main app's friend, phone and notice data as the game server hands them to
// the hot-fix in core events, the result codes of its requests, and the sync command.
using System;
using System.Collections.Generic;

namespace Baidu.VR.Zion
{
    /// <summary>Result of a server request; OP_DONE is success.</summary>
    public enum NetworkErrorCode
    {
        OP_DONE = 0,
        FAILED = 1,
        AlreadyPicked = 2,
        MEETING_ROOM_FULL = 3,
        MEETING_ROOM_NOT_AVAILABLE_FOR_USE = 4,
    }

    public enum FriendApplyStatus { INIT = 0, PassStatus = 1, RefuseStatus = 2 }

    /// <summary>A call's state.</summary>
    public enum PhoneAnswerStatus
    {
        PAS_Calling = 0, PAS_Accept = 1, PAS_Reject = 2, PAS_Busy = 3,
    }

    /// <summary>A friend, an applicant or a user found by a query.</summary>
    public class Friend
    {
        public ulong id;
        public string name;
        public string icon;
        public bool online;
        public string note;
        public FriendApplyStatus status;
        public ulong applyTimeSnamp;
        public ulong agreeTimeSnamp;
    }

    public class FriendList
    {
        public Friend[] friends = new Friend[0];
    }

    /// <summary>An answer to the own player's friend application (FRIEND_APPLY_REPLY).</summary>
    public class FriendApply
    {
        public ulong id;
        public bool accept;
    }

    /// <summary>A call between players.</summary>
    public class Phone
    {
        public ulong id;
        public string strSrcRoleName;
        public string strSrcHeadIcon;
        public PhoneAnswerStatus status;
    }

    /// <summary>A server command on some player instances (Global Type.SYNC_CMD), e.g. "#leaveScn".</summary>
    public class SyncObject
    {
        public List<ulong> instanceIds = new List<ulong>();
        public string cmd;
        public Action<NetworkErrorCode, string> response;
    }

    /// <summary>A notice from the server; message holds a JSON BasicMsg.</summary>
    public class NotifyMsg
    {
        public string message;
    }

    /// <summary>The common head of the JSON notices: their kind.</summary>
    public class BasicMsg
    {
        public string type;
    }

    public class PhotoShareMsg : BasicMsg
    {
        public PhotoShareData data;
    }

    public class PhotoShareData
    {
        public string name;
        public string material_id;
        public string url;
    }

    public class MapActivityMsg : BasicMsg
    {
        public MapActivityData data;
    }

    public class MapActivityData
    {
        public string name;
        public string desc;
    }

    /// <summary>A cross-screen fireworks show.</summary>
    public class FireworksMsg : BasicMsg
    {
        public EffectData data;
    }

    /// <summary>A cross-screen red-envelope shower; subtype is the coupon kind.</summary>
    public class RedEnvelopeMsg : BasicMsg
    {
        public EffectData data;
    }

    public class EffectData
    {
        public float duration;
        public int subtype;
    }

    /// <summary>Messages from the Flutter widget.</summary>
    public static class FlutterUnity
    {
        public class MsgFromFlutter
        {
            public string mtd;
        }
    }
}
