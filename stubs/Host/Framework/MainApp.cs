// Stand-in for the main app's own start-up, before it loads the hot-fix: the per-frame pump of
// the avatar parts' UpdateManager, the load of the face-node table that avatars are built on,
// the VR pointer's input module (004), which aims and clicks the registered laser pointers (on the
// headset with its controllers' input, Baidu.VR.DeviceInputController), and the host's own pages (FlutterHost).
// HostApp calls MainApp.Boot() before DllMain.DllLoaded().
using UnityEngine;
using ALLATRO.Nuwa;

namespace Baidu.VR.Zion.Internal
{
    public class MainApp : MonoBehaviour
    {
        public static MainApp Boot()
        {
            var go = new GameObject("[MainApp]");
            DontDestroyOnLoad(go);
            var app = go.AddComponent<MainApp>();
            go.AddComponent<LaserPointerInputModule>();
            if (AssetsCenter.Platform == 1) go.AddComponent<DeviceInputController>();
            app.StartCoroutine(InnerClassSingleton<NodeInfoDataManager>.GetInstance().UnityWebRequestReadLitJsonData());
            FlutterHost.Start(AssetsCenter.Platform);
            return app;
        }

        void Update() => UpdateManager.GetInstance().RunCallBack();
    }
}
