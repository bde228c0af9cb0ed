/*
 * Shows an incoming friend request for a preset friend and loads the sender's avatar from its icon
 * URL. The panel destroys itself when the user agrees or refuses, which also sends the reply. It
 * also destroys itself once about ten seconds of frames have passed. friend must be assigned
 * before Start, which reads its name and icon.
 */
using Baidu.Zion.Internal.UI;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using static Hotfix.Standard.FriendDefine;

namespace Hotfix.Standard.UI.Bracelet
{
    /// <summary>
    /// 好友请求->添加好友界面按钮
    /// </summary>
    public class BraceletAgreePanel : XRBehaviour
    {
        private Text _friendRequest;
        private Image _head;
        public Friend friend;
        private float time;

        public override void Start()
        {
            _friendRequest = BaseMono.ExtralDatas[0].parama.GetComponent<Text>();
            _head = BaseMono.ExtralDatas[1].parama.GetComponent<Image>();
            // A null friend or a missing component throws inside this block. The exception is only
            // logged, so the text and avatar stay unset.
            try
            {
                _friendRequest.text = friend.name + "想要添加您为好友";
                CoroutineZion.Instance.StartCoroutine(DownLoadHeadPicture(friend.icon));
            }
            catch (Exception e)
            {
                Debug.Log("?>>>>>>" + e);
            }
        }

        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            if (EventType == "refuseFriend")
            {
                OnClickRefuseBtn();
                return false;
            }
            if (EventType == "agreeFriend")
            {
                OnClickAgreeBtn();
                return false;
            }
            return true;
        }

        /// <summary>
        /// 点击拒绝好友请求按钮
        /// </summary>
        private void OnClickRefuseBtn()
        {
            // Destroy takes effect at the end of the frame, so the reply below still runs and
            // friend is still readable.
            GameObject.Destroy(this.gameObject);
            SendFriendApplyReply(friend.id, false, friend.name);
        }

        /// <summary>
        /// 点击同意好友请求按钮
        /// </summary>
        private void OnClickAgreeBtn()
        {

            GameObject.Destroy(this.gameObject);
            SendFriendApplyReply(friend.id, true, friend.name);
        }

        private void DestroySelf()
        {
            Debug.Log(5);
            GameObject.Destroy(this.gameObject);
        }
        public override void Update()
        {
            // deltaTime accumulates across frames. Once the total passes 10 seconds (roughly 600
            // frames at 60 fps), the panel is destroyed whether or not the user answered.
            time += Time.deltaTime;
            if (time > 10)
            {
                GameObject.Destroy(this.gameObject);
                time = 0;
            }
        }
        private IEnumerator DownLoadHeadPicture(string icon)
        {
            // A null or empty icon skips the request, so the image keeps its prefab sprite.
            if (string.IsNullOrEmpty(icon))
            {
                yield break;
            }
            UnityWebRequest unityWebRequest = UnityWebRequestTexture.GetTexture(icon);
            yield return unityWebRequest.SendWebRequest();
            if (unityWebRequest.isHttpError || unityWebRequest.isNetworkError)
            {
                Debug.LogError("网络链接错误 头像加载失败");
                yield break;
            }
            else
            {
                Texture2D texture2d = DownloadHandlerTexture.GetContent(unityWebRequest);
                Sprite cell = null;
                if (texture2d != null)
                {
                    // The sprite covers the whole texture with its pivot at the centre. For
                    // example, a 128x128 texture gives Rect(0,0,128,128) and pivot (0.5,0.5).
                    cell = Sprite.Create(texture2d, new Rect(0.0f, 0.0f, texture2d.width, texture2d.height), new Vector2(0.5f, 0.5f));
                }
                // If no texture was decoded, cell is null and the image's sprite is cleared.
                _head.sprite = cell;
            }

        }
    }
}
