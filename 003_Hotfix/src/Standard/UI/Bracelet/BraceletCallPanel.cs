/*
 * Shows an incoming call on the bracelet. Start fills in the caller's name from
 * FriendStaticData.curPhone and starts a coroutine that downloads the caller's head icon into an
 * Image. Each of the two UI events answers the call through FriendDefine.SendPhoneAnswer and hides
 * the panel. Accepting also opens and starts the voice call through PhoneListenerManager. Both
 * answer paths set the dealed flag that OnDestroy checks, so a panel destroyed without an answer
 * sends one refusal.
 */
using System.Collections;
using Baidu.VR;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using com.ootii.Messages;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Hotfix.Standard.UI.Bracelet
{
    public class BraceletCallPanel : XRBehaviour
    {
        private Text _friendCallRequest;
        private Image _head;
        private string friendName;

        /// <summary>
        /// Set by both answer paths. OnDestroy checks it so that a call already answered is not
        /// answered a second time as refused.
        /// </summary>
        private bool dealed;

        public override void Start()
        {
            // Slot 0 holds the caller name Text and slot 1 the head Image. Both are filled from
            // the current call record, so curPhone must be set before this panel starts.
            _friendCallRequest = BaseMono.ExtralDatas[0].parama.GetComponent<Text>();
            _head = BaseMono.ExtralDatas[1].parama.GetComponent<Image>();
            friendName = FriendStaticData.curPhone.strSrcRoleName;
            _friendCallRequest.text = friendName;
            CoroutineZion.Instance.StartCoroutine(DownLoadHeadPicture(FriendStaticData.curPhone.strSrcHeadIcon));
        }

        public override void OnDestroy()
        {
            if (!dealed)
            {
                OnClickRefuseBtn();
            }
        }

        /// <summary>
        /// Returns false for the two call events handled here and true for any other event name.
        /// </summary>
        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            if (EventType == "refuseCall")
            {
                OnClickRefuseBtn();
                return false;
            }
            else if (EventType == "receiveCall")
            {
                OnClickReceiveBtn();
                return false;
            }
            return true;
        }

        private void OnClickRefuseBtn()
        {
            dealed = true;
            BaseMono.gameObject.SetActive(false);
            FriendDefine.SendPhoneAnswer(FriendStaticData.curPhone.id, false);
        }

        private void OnClickReceiveBtn()
        {
            dealed = true;
            BaseMono.gameObject.SetActive(false);
            FriendDefine.SendPhoneAnswer(FriendStaticData.curPhone.id, true);
            // The order is: answer the server, open the call panel, initialise its UI if it
            // exists, then start the call.
            PhoneListenerManager.Instance.OpenCallPanel();
            PhoneListenerManager.Instance._voiceCallPanel?.InitUI();
            PhoneListenerManager.Instance.StartCall();

        }

        private IEnumerator DownLoadHeadPicture(string icon)
        {
            // A null or empty icon URL ends the coroutine at once, and the Image keeps whatever
            // sprite it already had.
            if (string.IsNullOrEmpty(icon))
            {
                yield break;
            }
            UnityWebRequest request = UnityWebRequestTexture.GetTexture(icon);
            yield return request.SendWebRequest();
            if (request.isHttpError || request.isNetworkError)
            {
                Debug.LogError("网络链接错误 头像加载失败");
                yield break;
            }
            // If no texture comes back, the Image gets a null sprite. Otherwise the sprite covers
            // the whole texture with its pivot at the centre; a 128x128 image, for example, gives
            // Rect(0,0,128,128) with pivot (0.5,0.5).
            Texture2D texture2D = DownloadHandlerTexture.GetContent(request);
            Sprite sprite = null;
            if (texture2D != null)
            {
                sprite = Sprite.Create(texture2D, new Rect(0f, 0f, (float)texture2D.width, (float)texture2D.height), new Vector2(0.5f, 0.5f));
            }
            _head.sprite = sprite;
        }
    }
    
}
