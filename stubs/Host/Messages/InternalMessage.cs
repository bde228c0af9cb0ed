// Stand-in for the main app's internal message protocol between the hot-fix and the client
// framework: the message names (Type), the core-event names (CoreEventType) and the payloads.
// A message's name on the ootii MessageDispatcher is the enum value's ToString().
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Baidu.VR.Zion.Internal.Message
{
    /// <summary>Internal message names. CORE_EVENT carries a Global.Message.CoreEvent to the hot-fix.</summary>
    public enum Type
    {
        CORE_EVENT,
        // start-up, login and spaces
        APPLY_LOGIN, LOGIN_SUCCESS, Logout, ExitsLogin, GET_ROLES, SEND_WORLD_LIST, SEND_SPACE_LIST,
        APPLY_ENTER_WORLD_SPACE, APPLY_ACTIVE, AppContext_ApplyActive, SWITCH_SPACE, CheckVersionUpdate,
        TransferSMSAuthRequest, SMSAuthLoginRequest, SkipSMSAuthRequest, MSG_NET_INVITECODE_BIND, MSG_DLG_CONFIRM,
        // role
        UpdateRole, ChangeRole, RoleLightChangeName, RoleLightChangeAvatar, ZION_MESSAGE__UPDATE_MESSAGE_UI,
        // friends and phone
        GET_FRIEND_LIST, GET_FRIEND_APPLY_LIST, GET_FRIEND_APPLY_HISTORY_LIST, QUERY_USER_INFO,
        SEND_FRIEND_APPLY, SEND_FRIEND_APPLY_REPLY, SEND_FRIEND_DELETE, SEND_FRIEND_SET_NOTE,
        SEND_PHONE_CALL, SEND_PHONE_ANSWER, SEND_PHONE_HUNGUP, START_VOICE,
        // materials (album)
        GET_MATERIAL_LIST, GET_MATERIAL_SHARE_LIST, GET_MATERIAL_DETAIL, MATERIAL_UPLOAD, MATERIAL_SHARE,
        MATERIAL_DELETE, SHARE_MATERIAL_DELETE, UploadPhoto,
        // services and notices
        ADD_AUDIO_EFFECT, ENTER_FLUTTER_WIDGET, HTTP, GetConfig, GetActivityList, GetMapNaviData, GiftShellInfo,
        ReceiveNewGiftBear, MARQUEE_MESSAGE, NOTIFY_MSG, REQUEST_PERMISSION_RESULT, Name,
    }

    /// <summary>Internal core-event names (CoreEvent.type).</summary>
    public enum CoreEventType
    {
        // login, roles, worlds, spaces
        LOGIN, LOGIN_FAILED, ANONYMOUSE_LOGIN_SUCCEED, OTHERS_LOGIN, NETWORK_DISCONNECT, NETWORK_QUEUE_EVENT,
        LOGIN_ZIONWEB_SUCCESS, LOGIN_ZIONWEB_ERROR, TransferSMSAuthResponse, TransferSMSError, VrLoginError,
        ROLE_LIST, ROLE_LIST_FAILED, WORLD_LIST, WORLD_LIST_FAILED, SPACE_LIST, SPACE_LIST_FAILED,
        ENTER_WORLD_SPACE_SUCCESSED, ENTER_WORLD_SPACE_FAILED, SWITCH_SPACE_SUCCESSED, SWITCH_SPACE_FAILED,
        ENTER_ROOM_SUCCEED, ENTER_ROOM_FAILED,
        REQUEST_SHOW_INVITECODE_PACKET, OPEN_SHOW_INVITECODE_PACKET, INVITECODE_UPDATE_MESSAGE_FAILED,
        // role and account
        UDPATE_ROLE_SUCCESS, MODIFY_PROFILE, ChangeRole, ChangeRoleRename, UpdateAccount, UserForbidEvent,
        // friends and phone
        GET_FRIEND_LIST_SUCCEED, GET_FRIEND_LIST_FAILED, GET_FRIEND_APPLY_LIST_SUCCEED, GET_FRIEND_APPLY_LIST_FAILED,
        GET_FRIEND_APPLY_HISTORY_LIST_SUCCEED, GET_FRIEND_APPLY_HISTORY_LIST_FAILED,
        QUERY_USER_INFO_SUCCEED, QUERY_USER_INFO_FAILED, FRIENDLIST_UPDATED, FRIENDLISTAPPLY_UPDATE, FRIEND_APPLY_REPLY,
        PHONE_CALL, PHONE_ANSWER, PHONE_HUNGUP, PHONE_ABORT,
        // scene, players and notices
        CreateNetworkPlayer, RemoveNetworkPlayer, EnterConference, MobileJoystickShow, MobileJoystickHide,
        SHOW_MAIN_UI, HIDE_MAIN_UI, SHOW_JOYSTIC, HIDE_JOYSTIC, SHOW_VIOLATION_NOTICE_MAIN_UI, HIDE_VIOLATION_NOTICE_MAIN_UI,
        NOTIFY_MSG, MARQUEE_UP, CROSS_SCREEN_MSG,
    }

    // ---- start-up, login and spaces ----

    public class Role
    {
        public ulong id;
        public string name;
        public ulong staticid;
        public int gender;
        public string faces;
        public string equipment;
        public int faceModeId;
    }

    public class World
    {
        public ulong id;
        public string name;
    }

    public class Space
    {
        public ulong id;
        public string name;
    }

    /// <summary>The space entered, as ENTER_WORLD_SPACE_SUCCESSED reports it.</summary>
    public class WorldSpaceInfo
    {
        public string world;
        public string space;
        public ulong spaceId;
        public string resourceName;
        public string resourceDir;
        public string message;
    }

    public class ApplyEnterWorldSpace
    {
        public ulong spaceId;
    }

    public class ApplyActive
    {
        public bool initPosition;
    }

    public class LoadScene
    {
        public string loadingScene;
        public string loadingSceneDir;
        public bool loadingStandard;
        public string targetScene;
        public string targetSceneDir;
        public bool targetStandard;
        public bool force;
        public bool lerp;
    }

    public class SwitchSpace
    {
        public ulong spaceId;
        public LoadScene loadScene;
    }

    /// <summary>The login queue (NETWORK_QUEUE_EVENT).</summary>
    public class Queue
    {
        public int leftUsrCount;
    }

    public class AccountVerifyNumberLoginInfo
    {
        public string phoneNumber;
        public string verifyNumber;
    }

    public class SMSErrorInfo
    {
        public int resultCode;
        public string resultMsg;
    }

    public class InviteCodeBind
    {
        public string code;
    }

    public class ChangeRole
    {
        public Role role;
        public bool has_gender;
        public bool has_staticid;
    }

    public enum Gender { m = 0, f = 1 }

    /// <summary>Client platforms, on the program's platform table (1 VR, 2 Android, 3 iOS, 4 Windows, 5 the other desktop's web build).</summary>
    public enum ClientPlatformType { pico4 = 1, android = 2, iOS = 3, win64 = 4, wasm = 5 }

    public enum ClientVersionChannelType
    {
        ClientChannelDefault = 0,
        ClientChannelAndroidOpenCloudPhone = 1,
        ClientChannelAndroidPurpleCloudPhone = 2,
    }

    public class PlayAudioEffect
    {
        public string name;
        public Action complete;
    }

    public class StartVoice
    {
        public bool enableMic;
        public bool enableSpeaker;
    }

    // ---- friends and phone (answers arrive as core events) ----

    public class FriendApply
    {
        public ulong id;
        public Action<NetworkErrorCode, string> response;
    }

    public class FriendApplyReply
    {
        public ulong id;
        public bool accept;
        public Action<NetworkErrorCode, string> response;
    }

    public class FriendDelete
    {
        public ulong id;
        public Action<NetworkErrorCode, string> response;
    }

    public class FriendSetNote
    {
        public ulong id;
        public string note;
        public Action<NetworkErrorCode, string> response;
    }

    public class QueryUserInfo
    {
        public ulong id;
        public string fuzzyName;
        public Action<NetworkErrorCode, string> response;
    }

    public class PhoneCall
    {
        public List<ulong> ids;
        public Action<NetworkErrorCode, string> response;
    }

    public class PhoneAnswer
    {
        public ulong id;
        public bool accept;
        public Action<NetworkErrorCode, string> response;
    }

    public class PhoneHungUp
    {
        public Action<NetworkErrorCode, string> response;
    }

    // ---- materials (album); response(code, data), code 0 is success ----

    /// <summary>Kinds of material.</summary>
    public enum MaterialType
    {
        ALL = 0, PHOTO = 1, VIDEO = 2,
    }

    public class UserMaterial
    {
        public string material_id;
        public int material_type;
        public string list_img_url;
        public string thumb_img_url;
        public string shared_img_url;
        public string play_url;
        public long duration;
        public long created_time;
    }

    /// <summary>One page of materials: offset is where the next page starts.</summary>
    public class UserMaterialList
    {
        public UserMaterial[] list = new UserMaterial[0];
        public bool has_next;
        public int offset;
    }

    public class UserMaterialListResponse
    {
        public int code;
        public UserMaterialList data;
    }

    public class UserMaterialDetail
    {
        public string material_id;
        public string location;
    }

    public class GetMaterialList
    {
        public MaterialType type;
        public int per_page;
        public long offset;
        public Action<int, object> response;
    }

    public class GetMaterialShareList : GetMaterialList { }

    public class GetMaterialDetail
    {
        public string materialId;
        public Action<int, object> response;
    }

    public class MaterialUpload
    {
        public MaterialType type;
        public byte[] bytes;
        public string path;
        public long duration;
        public Action<float> progress;
        public Action<int, object> response;
    }

    public class MaterialShare
    {
        public List<ulong> userIds;
        public List<string> materialIds;
        public Action<int, string> response;
    }

    public class MaterialDelete
    {
        public string materialId;
        public Action<int, string> response;
    }

    public class UploadPhoto
    {
        public string photo;
    }

    // ---- services ----

    public class GetConfig
    {
        public string config_name;
        public Action<int, object> response;
    }

    /// <summary>An HTTP call made by the client framework; response(code, body).</summary>
    public class HTTP
    {
        public string url;
        public string method;
        public string param;
        public Action<int, string> response;
    }

    public class UserActivity
    {
        public string name;
        public string desc;
        public string desc_img;
        public ulong begin_time;
        public ulong end_time;
    }

    public class GetActivityList
    {
        public bool useSpaceId;
        public ulong spaceId;
        public bool useAreaId;
        public ulong areaId;
        public Action<int, object> response;
    }

    public class GetMapNaviData
    {
        public Vector3 startPos;
        public Vector3 endPos;
        public Action<int, object> response;
    }
}
