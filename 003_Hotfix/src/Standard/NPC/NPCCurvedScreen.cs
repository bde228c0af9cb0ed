/*
 * Shows a networked image, video or live stream on a screen object. Values for media type, name,
 * uri, start time and start position arrive through OnReceiveData, and any change to the type,
 * uri, start time or start position queues UpdateMediaPlayer on the main thread. UpdateMediaPlayer
 * always calls Clean first, which stops a pending image download, destroys the last downloaded
 * texture and stops and unloads the player, so one source is shown at a time. Images are fetched
 * by a coroutine and set as the main texture of the image object's renderer, while videos and live
 * streams go through the media player. Audio is muted because enableAudio is set false in Awake,
 * and the volume is applied again whenever a video's first frame is ready.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Baidu.VR;
using Baidu.VR.Zion;
using UnityEngine.Networking;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;

namespace Hotfix.Standard.NPC
{
    public class NPCCurvedScreen : XRBehaviour
    {
        public override void Awake()
        {
            // The extra data slots are read by fixed index: 0 is the network object, 1 the media
            // player, 2 the video surface and 3 the image surface, so the host must supply at
            // least four entries.
            _obj = BaseMono.ExtralDatas[0].parama.GetComponent<NetworkObject>();
            mpc = BaseMono.ExtralDatas[1].parama.GetComponent<MediaPlayerCtrl>();
            videoImage = BaseMono.ExtralDatas[2].parama.gameObject;
            imageImage = BaseMono.ExtralDatas[3].parama.gameObject;
            _obj.OnReceiveData += OnReceiveData;
            // Volume is applied again once the first frame is ready, so each newly loaded video
            // gets the current volume once it can play.
            mpc.OnVideoFirstFrameReady += OnVideoFirstFrameReady;
            enableAudio = false;
            ApplyAudioVolume();
        }

        public override void OnDestroy()
        {
            mpc.OnVideoFirstFrameReady -= OnVideoFirstFrameReady;
            
            // Stops any image download still running, so its coroutine does not set a texture
            // after this behaviour is destroyed.
            if (curLoadImageCoroutine != null)
            {
                CoroutineZion.Instance.StopCoroutine(curLoadImageCoroutine);
                curLoadImageCoroutine = null;
            }
        }
        private NetworkObject _obj;

        private MediaPlayerCtrl mpc;
        private GameObject videoImage;
        private GameObject imageImage;
        /// <summary>
        /// Stays empty until the first update; for any type other than image, video or live,
        /// UpdateMediaPlayer only runs Clean.
        /// </summary>
        private string curMediaType = "";
        private string curMediaName = "";
        private string curMediaUri = "";
        private long curMediaStartTimeStamp;
        private long curMediaStartPos;
        /// <summary>
        /// The texture belongs to this object: Clean destroys it before new media is shown, so each
        /// image download replaces the previous texture.
        /// </summary>
        private Texture2D curLoadedTexture = null;
        private Coroutine curLoadImageCoroutine = null;
        
        private bool enableAudio;

        public void OnReceiveData(MapObjectInfo data, ulong timeStamp)
        {

            var vars = data.Object.Pool;
            // A change to the name alone is stored but does not set this flag, so it does not
            // trigger a reload.
            bool hasChangeData = false;
            
            if (vars.AllVars.TryGetValue("usr.media.type", out VarObj var))
            {
                // Empty or non-string values are ignored, so a blank type keeps the previous one.
                if (!string.IsNullOrEmpty(var?.Var as string))
                {
                    hasChangeData = true;
                    curMediaType = var.Var as string;
                }
            }
            if (vars.AllVars.TryGetValue("usr.media.name", out var))
            {
                if (!string.IsNullOrEmpty(var?.Var as string))
                {
                    curMediaName = var.Var as string;
                }
            }
            if (vars.AllVars.TryGetValue("usr.media.uri", out var))
            {
                if (!string.IsNullOrEmpty(var?.Var as string))
                {
                    hasChangeData = true;
                    curMediaUri = var.Var as string;
                }
            }
            if (vars.AllVars.TryGetValue("usr.media.start_time", out var))
            {
                // Only a boxed long counts here; an int or double sent for this key is skipped.
                if (var?.Var is long)
                {
                    hasChangeData = true;
                    curMediaStartTimeStamp = (long)var.Var;
                }
            }
            if (vars.AllVars.TryGetValue("usr.media.start_pos", out var))
            {
                if (var?.Var is long)
                {
                    hasChangeData = true;
                    curMediaStartPos = (long)var.Var;
                }
            }

            if (hasChangeData)
            {
                // The player and coroutines are reached only from the main thread, so the reload
                // is queued there rather than run in this callback.
                Loom.QueueOnMainThread(() =>
                {
                    UpdateMediaPlayer();
                });
            }
        }

        private void UpdateMediaPlayer()
        {
            // Clean runs before the type checks, so even an unknown type stops the media shown
            // before.
            Clean();
            if (curMediaType == "image")
            {
                // The player component is disabled for images, so its Update does not run while
                // the image object shows the texture.
                mpc.enabled = false;
                curLoadImageCoroutine = CoroutineZion.Instance.StartCoroutine(LoadImage(curMediaUri));
            }
            else if (curMediaType == "video")
            {
                // Video and live take the same path, and the uri is passed to the player
                // unchanged.
                mpc.enabled = true;
                mpc.Load(curMediaUri);
                mpc.Play();
            }
            else if (curMediaType == "live")
            {
                mpc.enabled = true;
                mpc.Load(curMediaUri);
                mpc.Play();
            }
        }
        
        // 清空播放器信息
        private void Clean()
        {
            if (curLoadImageCoroutine != null)
            {
                CoroutineZion.Instance.StopCoroutine(curLoadImageCoroutine);
                curLoadImageCoroutine = null;
            }
            if (curLoadedTexture != null)
            {
                Object.Destroy(curLoadedTexture);
                curLoadedTexture = null;
            }
            // The file name is cleared before Stop and UnLoad, and an exception from those calls
            // is logged rather than thrown, so the switch to new media still goes on.
            mpc.m_strFileName = "";
            try
            {
                mpc.Stop();
                mpc.UnLoad();

            }
            catch (System.Exception)
            {
                Debug.LogError("Unload Error");
            }
        }

        IEnumerator LoadImage(string uri)
        {
            UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(uri);
            yield return uwr.SendWebRequest();

            // On an HTTP or network error only the error is logged and no texture is set.
            if (uwr.isHttpError || uwr.isNetworkError)
            {
                Debug.LogError(uwr.error);
            }
            else
            {
                // The texture is kept in curLoadedTexture so the next Clean can destroy it.
                curLoadedTexture = DownloadHandlerTexture.GetContent(uwr);
                imageImage.GetComponent<Renderer>().material.SetTexture("_MainTex", curLoadedTexture);
            }
        }

        public void OnVideoFirstFrameReady()
        {
            ApplyAudioVolume();
        }

        /// <summary>
        /// Volume is 0.2 when audio is enabled and 0 otherwise.
        /// </summary>
        public void ApplyAudioVolume()
        {
            if (enableAudio)
            {
                mpc.SetVolume(0.2f);
            }
            else
            {
                mpc.SetVolume(0);
            }
        }

    }
}
