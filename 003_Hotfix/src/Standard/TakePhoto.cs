/*
 * Takes in-game photos on the VR platform. A button click plays a countdown animation, and when
 * the UI event "CountDownComplete" arrives, the render texture shown by one RawImage is copied
 * into a new Texture2D. The copy is shown in a second image, a shutter sound plays, and the photo
 * is uploaded as a base64 JPEG through the message dispatcher and saved to the device gallery. On
 * other platforms the whole root is hidden.
 */
using System;
using Baidu.VR;
using Baidu.VR.Internal.Core;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Internal.Core.Native;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using UnityEngine.UI;
using Message = Baidu.VR.Zion.Internal.Message;

namespace Hotfix.Standard
{
    public class TakePhoto : XRBehaviour
    {
        private Transform _root;
        private Animation _takePhotoAni;
        private Button _takePhotoBtn;
        private RawImage _rawImageOrigin;
        private RawImage _storeImage;
        private AudioSource _audio;

        /// <summary>
        /// Returns false only for the countdown event it handles; every other event type returns
        /// true.
        /// </summary>
        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            if (EventType == "CountDownComplete")
            {
                CountComplete();
                return false;
            }

            return true;
        }

        public override void Awake()
        {
            // ExtralDatas slots are positional: 0 animation, 1 button, 2 source image, 3 preview
            // image, 4 root transform, 5 shutter audio.
            _takePhotoBtn = BaseMono.ExtralDatas[1].parama.GetComponent<Button>();
            _takePhotoAni = BaseMono.ExtralDatas[0].parama.GetComponent<Animation>();
            _rawImageOrigin = BaseMono.ExtralDatas[2].parama.GetComponent<RawImage>();
            _storeImage = BaseMono.ExtralDatas[3].parama.GetComponent<RawImage>();
            _root = BaseMono.ExtralDatas[4].parama;
            _audio = BaseMono.ExtralDatas[5].parama.GetComponent<AudioSource>();
            _takePhotoBtn.onClick.AddListener(OnClick);
            if (DllMain.curPlatform != PlatformPath.VR)
            {
                _root.gameObject.SetActive(false);
            }
        }

        public void CountComplete()
        {
            // The source image must hold a RenderTexture for this cast to succeed.
            var tempTexture = (RenderTexture)_rawImageOrigin.texture;
            var newTexture = new Texture2D(tempTexture.width, tempTexture.height, TextureFormat.ARGB32, false);
            // ReadPixels copies from the active render target, so the source texture has to be
            // made active first. Apply then uploads the read pixels so the preview can show them.
            RenderTexture.active = tempTexture;
            newTexture.ReadPixels(new Rect(0, 0, tempTexture.width, tempTexture.height), 0, 0);
            newTexture.Apply();
            _storeImage.texture = newTexture;
            _audio.Play();
            SendPicture(newTexture);
            // Each photo is saved under a new GUID file name, so no two saves share a name.
            Singleton2<ZionDeviceInterface>.Instance.SaveImageToGallery(newTexture, Guid.NewGuid().ToString(), "xirang");
        }

        private void SendPicture(Texture2D newTexture)
        {
            var base64 = Convert.ToBase64String(newTexture.EncodeToJPG());
            var sendTextMessage = new Message.UploadPhoto();
            sendTextMessage.photo = base64;
            com.ootii.Messages.MessageDispatcher.SendMessageData(Message.Type.UploadPhoto.ToString(), sendTextMessage);
        }

        public static string GuidTo16String()
        {
            // Multiplies each of the 16 GUID bytes plus one, for example bytes 1 and 2 giving 2 ×
            // 3 = 6. In an unchecked context the product wraps within a long. The current tick
            // count is then subtracted and the result is formatted as hex.
            long i = 1;
            foreach (byte b in Guid.NewGuid().ToByteArray())
                i *= ((int)b + 1);
            return string.Format("{0:x}", i - DateTime.Now.Ticks);
        }

        private void OnClick()
        {
            _takePhotoAni.Play();
        }
    }
}
