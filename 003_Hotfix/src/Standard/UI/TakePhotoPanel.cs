using System;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix.Standard.UI
{
    /// <summary>
    /// The photo step of avatar creation: the preview shows the photo camera's picture; shooting keeps
    /// the shot in the preview and reports onTakePhotoComplete, back reports onBack. ExtralDatas: 0
    /// preview RawImage, 1 shoot button, 2 back button.
    /// </summary>
    public class TakePhotoPanel : XRBehaviour
    {
        public Action onTakePhotoComplete;
        public Action onBack;

        private RawImage preview;
        private Button shootButton;
        private Button backButton;
        private AvatarGender gender = AvatarGender.None;

        public override void Awake()
        {
            preview = BaseMono.ExtralDatas[0].parama.GetComponent<RawImage>();
            shootButton = BaseMono.ExtralDatas[1].parama.GetComponent<Button>();
            backButton = BaseMono.ExtralDatas[2].parama.GetComponent<Button>();
            shootButton.onClick.AddListener(OnShoot);
            backButton.onClick.AddListener(() => onBack?.Invoke());
        }

        /// <summary>
        /// The gender of the avatar the photo is taken for.
        /// </summary>
        public void SetGender(AvatarGender gender)
        {
            this.gender = gender;
        }

        private void OnShoot()
        {
            // The camera picture is copied out, so the preview keeps showing the shot.
            if (preview.texture is RenderTexture source)
            {
                Texture2D shot = new Texture2D(source.width, source.height, TextureFormat.ARGB32, false);
                RenderTexture active = RenderTexture.active;
                RenderTexture.active = source;
                shot.ReadPixels(new Rect(0, 0, source.width, source.height), 0, 0);
                shot.Apply();
                RenderTexture.active = active;
                preview.texture = shot;
            }
            Debug.Log($"[Zion] TakePhotoPanel photo taken, gender:{gender}");
            onTakePhotoComplete?.Invoke();
        }
    }
}
