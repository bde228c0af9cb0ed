using System.IO;
using System.Linq;
using Baidu.VR;
using Baidu.VR.Zion.Internal.Core.Native;
using Baidu.VR.Zion.Server;
using Hotfix;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Photos
{
    // The camera panel shoots, writes the picture, uploads it and opens the share panel, which shares it with a
    // quick friend (desktop); the headset's in-world camera counts down, captures its lens, uploads the JPEG and
    // saves it to the gallery.
    public class CameraTests
    {
        const string Camera = "Canvas/Panel/CameraShootPanel/";
        const string Share = "Canvas/Window/PhotoSharePanel/";

        [Fact]
        public void DesktopPhotoIsWrittenUploadedOnceAndShared()
        {
            var output = HostAppRun.Run("--platform 4",
                "click Canvas/Panel/MainUIPanel/StatusAllatro/Menu/Camera", "frames 2", $"click {Camera}CameraBtn", "wait 2",
                $"click {Share}Platforms/WeixinQR", $"look {Share}Platforms/Weixin/QR", $"look {Share}Platforms/Weixin/QR/Cover", "frames 1", $"click {Share}Platforms/Weixin/QR", $"look {Share}Platforms/Weixin/QR", $"click {Share}Friends/Friend1", "frames 1", $"click {Share}Friends/Send", "frames 3",
                "server as 1001 album", "server as 1005 shares", $"click {Camera}CloseBtn", "frames 2", "look Canvas/Panel/CameraShootPanel");

            string file = HostAppRun.Lines(output, "[UploadFile]path：").Single().Split('：')[1];
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(file).Take(4));
            // One upload, though the share panel asks for the share address before it is done.
            Assert.Single(HostAppRun.Lines(output, "[Server] MATERIAL_UPLOAD m5 PHOTO"));
            Assert.Contains("[Server] 1001 album: p1 PHOTO, p2 PHOTO, p3 PHOTO, m5 PHOTO", output);
            // The share panel waited for the upload; then the QR code replaced the cover.
            Assert.Single(HostAppRun.Lines(output, "是否同步完成 : True"));
            // A click on the code closes it again.
            Assert.Equal(new[] { "shown", "hidden" }, HostAppRun.Looks(output, Share + "Platforms/Weixin/QR"));
            Assert.EndsWith("Platforms/Weixin/QR/Cover: hidden", HostAppRun.Lines(output, "[Look] " + Share + "Platforms/Weixin/QR/Cover:").Single());
            Assert.Contains("[Server] 1005 shares: m5 from 1001", output);
            // Its close button closes it (it shows the HUD again first).
            Assert.EndsWith("CameraShootPanel: hidden", HostAppRun.Lines(output, "[Look] Canvas/Panel/CameraShootPanel").Single());
        }

        [Fact]
        public void HeadsetCamerasCountDownThenCaptureUploadAndKeepTheShot()
        {
            PlayerLoop.Reset();
            GameServer.Start();
            DllMain.DllLoaded();
            DllMain.Main(DllMain.PLATFORM_VR);
            Assert.True(PlayerLoop.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "BigWorld", 30));
            var album = GameServer.Instance.Materials.albums[1001];

            // The bracelet's camera panel: a 3 s countdown, then the shot is written, uploaded and shrinks to an icon.
            GameObject panel = null;
            AssetsCenter.Platform = DllMain.PLATFORM_VR;
            try
            {
                Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/CameraShootPanel.prefab")).Completed += h => Hotfix.Standard.Zion.Instance.uiCanvas.Open(panel = h.Result);
                PlayerLoop.Step(2);
            }
            finally { AssetsCenter.Platform = 0; }
            panel.transform.Find("CameraBtn").GetComponent<Button>().onClick.Invoke();
            PlayerLoop.Run(2.5f);
            Assert.True(panel.transform.Find("CountDownAnim").gameObject.activeSelf);
            Assert.Equal(3, album.Count);
            PlayerLoop.Run(2.5f);
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(album.Last().file).Take(4));
            Assert.True(panel.transform.Find("ScreenShootIcon").gameObject.activeSelf);
            // A video stopped during its countdown is not recorded afterwards.
            foreach (var b in new[] { "Modes/Video", "VideoNode/Record", "VideoNode/Stop" })
            {
                panel.transform.Find(b).GetComponent<Button>().onClick.Invoke();
                PlayerLoop.Run(1);
            }
            PlayerLoop.Run(4);
            Assert.False(panel.transform.Find("BreathLight").gameObject.activeSelf);
            Assert.Equal("00:00", panel.transform.Find("VideoDuration").GetComponent<Text>().text);

            // The in-world camera as the scene places it: the countdown animation calls back at its end, the lens shows
            // the camera's render texture.
            var go = PrefabFile.Parse(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Photos", "Scenes", "VRCamera.prefab")));
            go.transform.Find("Shutter").GetComponent<Button>().onClick.Invoke();
            PlayerLoop.Run(2.5f);
            Assert.Equal(4, album.Count);
            PlayerLoop.Run(1f);
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(album.Last().file).Take(2));
            Assert.Equal(go.transform.Find("Lens").GetComponent<RawImage>().texture.width, go.transform.Find("Store").GetComponent<RawImage>().texture.width);
            Assert.Single(Singleton2<ZionDeviceInterface>.Instance.SavedImages, s => s.StartsWith("xirang/"));
        }
    }
}
