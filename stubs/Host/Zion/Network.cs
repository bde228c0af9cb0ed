// Stand-in for the main app's networked scene objects: NetworkObject and its synchronised
// variables, avatars, animators, the shared big screen and custom status. They hold the state
// they are set to and raise their events when the server stand-in (or a test) hands them data.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Baidu.VR.Zion
{
    /// <summary>A synchronised variable.</summary>
    public class VarObj
    {
        public object Var;
    }

    /// <summary>The synchronised variables of an object, by name.</summary>
    public class VarPool
    {
        public Dictionary<string, VarObj> AllVars = new Dictionary<string, VarObj>();
    }

    public class MapObject
    {
        public VarPool Pool = new VarPool();
    }

    /// <summary>An object's data as the server sends it.</summary>
    public class MapObjectInfo
    {
        public MapObject Object = new MapObject();
    }

    /// <summary>A function that the server offers on an object ("#type name" triggers it).</summary>
    public class ClientFunction
    {
        public string strName;
        public string strDesc;
        public string strTriggerType;
        public string strTriggerParam;
    }

    public class NetworkObject : MonoBehaviour
    {
        public ulong Id;
        public bool IsOwner = true;
        public event Action<MapObjectInfo, ulong> OnReceiveData;
        public event Action<List<ClientFunction>> OnReceiveClientFunction;
        /// <summary>The interaction requests sent from this object, in order.</summary>
        public readonly List<string> SentRequests = new List<string>();
        Action<NetworkErrorCode, string> pendingResponse;

        /// <summary>The object's uniform scale.</summary>
        public float LocalScale
        {
            get => transform.localScale.x;
            set => transform.localScale = Vector3.one * value;
        }

        /// <summary>The object joins the space (its id set by then): the server hands it its data.</summary>
        void Start() => NetworkSetting.Instance.Add(this);

        public void SetOwner(NetworkPlayer owner) => IsOwner = owner == null || owner == GlobalData.Instance.Me;
        public void DestorySelf() => Destroy(gameObject);

        public void SendInteractionRequest(string request, Action<NetworkErrorCode, string> response = null)
        {
            SentRequests.Add(request);
            pendingResponse = response;
            NetworkSetting.Instance.InteractionRequested?.Invoke(this, request);
        }

        /// <summary>The server's answer to the last interaction request.</summary>
        public void ReceiveResponse(NetworkErrorCode code, string message)
        {
            var response = pendingResponse;
            pendingResponse = null;
            response?.Invoke(code, message);
        }

        public void ReceiveData(MapObjectInfo info, ulong timeStamp) => OnReceiveData?.Invoke(info, timeStamp);
        public void ReceiveClientFunction(List<ClientFunction> functions) => OnReceiveClientFunction?.Invoke(functions);
    }

    /// <summary>A player's avatar in the space.</summary>
    public class NetworkAvatar : NetworkObject
    {
        public event Action<PlayerInfo> OnReceivePlayerInfo;
        public event Action<string> OnReceivePlayerFaceData;
        public event Action<string> OnReceiveInteractionUpd;

        public void ReceivePlayerInfo(PlayerInfo info) => OnReceivePlayerInfo?.Invoke(info);
        public void ReceivePlayerFaceData(string faces) => OnReceivePlayerFaceData?.Invoke(faces);
        public void ReceiveInteractionUpd(string data) => OnReceiveInteractionUpd?.Invoke(data);
    }

    /// <summary>A player's public data as the server sends it.</summary>
    public class PlayerInfo
    {
        public string equipment;
    }

    /// <summary>A networked object with an animation: playing or paused.</summary>
    public class NetworkAnimator : NetworkObject
    {
        public bool Playing = true;
        public void Pause() => Playing = false;
        public void Resume() => Playing = true;
    }

    /// <summary>Marks a networked model object (created through Global CreateObject).</summary>
    public class ModelHandler : MonoBehaviour { }

    /// <summary>
    /// A networked free-form status string with a progress value. A change goes through the server
    /// (Requested), which hands it to every client's object (Receive).
    /// </summary>
    public class NetworkCustomStatus : NetworkObject
    {
        public string Status;
        public float Process;
        public event Action<string, float> OnStatusUpdated;
        public static Action<NetworkCustomStatus, string> Requested;

        public void SetStatusStr(string status) => Requested?.Invoke(this, status);

        public void Receive(string status, float process)
        {
            Status = status;
            Process = process;
            OnStatusUpdated?.Invoke(Status, Process);
        }
    }

    /// <summary>
    /// The shared big screen: its content list, the content on show and its play state. Its controls ask
    /// the server (Requested: the event and its value); the server's answer changes the state and is heard
    /// by EventListener (Receive).
    /// </summary>
    public class NetworkBigScreen : NetworkObject
    {
        public enum ScreenContentType
        {
            STATIC_PPT, DYNAMIC_PPT, VIDEO, IMAGE,
        }

        public enum EventType
        {
            SHOW_BIGSCREEN_CONTENT_SELECTOR, START_PLAY_CONTENT, UPDATE_PPT_PAGE, UPDATE_VIDEO_PLAY_STATE, UPDATE_VIDEO_TIMESTAMP,
        }

        [Serializable]
        public class ScreenContent
        {
            public string name;
            public ScreenContentType type;
            public string[] paths;
        }

        public List<ScreenContent> ContentList = new List<ScreenContent>();
        public ScreenContent CurrentContent;
        public uint PPTCurPage;
        public bool VideoPlaying;
        public double VideoCurProcess;
        public event Action<EventType, object> EventListener;
        public static Action<NetworkBigScreen, EventType, object> Requested;

        void Ask(EventType type, object value) => Requested?.Invoke(this, type, value);

        public void SetContent(string name) => Ask(EventType.START_PLAY_CONTENT, name);
        public void NextPage() => Ask(EventType.UPDATE_PPT_PAGE, PPTCurPage + 1);
        public void PrePage() => Ask(EventType.UPDATE_PPT_PAGE, PPTCurPage > 0 ? PPTCurPage - 1 : 0u);
        public void PauseVideo() => Ask(EventType.UPDATE_VIDEO_PLAY_STATE, false);
        public void ResumeVideo() => Ask(EventType.UPDATE_VIDEO_PLAY_STATE, true);
        public void SeekVideo(double pos) => Ask(EventType.UPDATE_VIDEO_TIMESTAMP, pos);

        /// <summary>The server's update: the state changes, then the listeners hear it (START_PLAY_CONTENT carries the content).</summary>
        public void Receive(EventType type, object param)
        {
            switch (type)
            {
                case EventType.START_PLAY_CONTENT:
                    CurrentContent = (ScreenContent)param;
                    PPTCurPage = 0;
                    VideoCurProcess = 0;
                    VideoPlaying = CurrentContent.type == ScreenContentType.VIDEO;
                    break;
                case EventType.UPDATE_PPT_PAGE: PPTCurPage = (uint)param; break;
                case EventType.UPDATE_VIDEO_PLAY_STATE: VideoPlaying = (bool)param; break;
                case EventType.UPDATE_VIDEO_TIMESTAMP: VideoCurProcess = (double)param; break;
            }
            EventListener?.Invoke(type, param);
        }
    }

    /// <summary>The networked objects and players of the current space.</summary>
    public class NetworkSetting : Singleton2<NetworkSetting>
    {
        public readonly Dictionary<ulong, NetworkObject> Objects = new Dictionary<ulong, NetworkObject>();
        public readonly List<NetworkPlayer> Players = new List<NetworkPlayer>();
        /// <summary>An object joined the space; an object sent an interaction request ("#type name").</summary>
        public Action<NetworkObject> Spawned;
        public Action<NetworkObject, string> InteractionRequested;

        public void Add(NetworkObject o)
        {
            Objects[o.Id] = o;
            Spawned?.Invoke(o);
        }

        public NetworkObject GetObject(ulong id) => Objects.TryGetValue(id, out var o) && o != null ? o : null;
        public List<NetworkPlayer> GetAllPlayer() => Players;
    }

    /// <summary>Streams the big world's prefab sets in and out.</summary>
    public class PrefabHandlerManager : Singleton2<PrefabHandlerManager>
    {
        public int LoadingSet { get; private set; } = -1;
        public void StartLoadPrefab(int set) => LoadingSet = set;
        public void StopLoadPrefab() => LoadingSet = -1;
    }

    /// <summary>Marks the global network settings object (loaded as NetworkSettingGlobal.prefab).</summary>
    public class NetworkSettingGlobal : MonoBehaviour { }

    /// <summary>Binds the own player's avatar to the phone's third-person controls.</summary>
    public class SelfPlayerBinder_MobilePhone : MonoBehaviour { }

    /// <summary>A scene character that shows a player's looks (refreshed by its id).</summary>
    public class Adam_Player_NPC : MonoBehaviour
    {
        public int Id;
        public void Refresh(int id) => Id = id;
    }
}
