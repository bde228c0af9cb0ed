// Stand-in for the main app's global message protocol: the message names (Type), the
// core-event names (CoreEventType), the CoreEvent payload and the scene-loading reports.
using System;
using UnityEngine;

namespace Baidu.VR.Zion.Global.Message
{
    /// <summary>Global message names. CORE_EVENT carries a CoreEvent to the hot-fix.</summary>
    public enum Type
    {
        CORE_EVENT, UI_OPEN, UI_CLOSE, SYNC_CMD, BCP, SceneChange, MODEL, OpenWeb, ShowSpecialWindow,
    }

    /// <summary>Global core-event names (CoreEvent.type).</summary>
    public enum CoreEventType
    {
        NETWORK_CONNECT, LOGIN_OUT, LOADING_SCENE_BEGIN, SCENE_LOADING,
        MODEL_CREATED, MODEL_DESTROY, EnterPlayerSpace, LeavePlayerSpace, SkyboxData,
    }

    /// <summary>One core event: its name (a CoreEventType's ToString()) and its data.</summary>
    public class CoreEvent
    {
        public string type;
        public object data;

        public CoreEvent() { }
        public CoreEvent(string type, object data) { this.type = type; this.data = data; }
    }

    /// <summary>Steps of a scene load: the download, then the load of the scene.</summary>
    public enum SceneLoadingStatus
    {
        CREATE_PROGRESS, UPDATE_PROGRESS, DOWNLOAD_COMPLETE, SCENE_LOADING, LOADING_PROGRESS, LOADING_COMPLETE,
    }

    /// <summary>A scene-load report (data of SCENE_LOADING).</summary>
    public class SceneLoading
    {
        public SceneLoadingStatus status;
        public float progress;
        public string targetScene;
    }

    /// <summary>Asks for a networked object of a static id (Type.MODEL).</summary>
    public class CreateObject
    {
        public uint staticid;
        public Transform parent;
        public Vector3 position;
        public Vector3 rotation;
        public Action<NetworkErrorCode, string> response;
    }

    /// <summary>Asks the host to open a web page (Type.OpenWeb).</summary>
    public class OpenWeb
    {
        public string url;
    }
}
