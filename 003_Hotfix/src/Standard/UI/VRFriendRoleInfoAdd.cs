/*
 * Shows one search result row with a name, an avatar loaded from the user's icon URL and either an
 * add button or an "already sent" icon. The panel calls SetData once per row after creating it,
 * and a click on the add button sends the friend application through FriendDefine.
 */
using System.Collections;
using System.Collections.Generic;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Hotfix.Standard.UI
{
    public class VRFriendRoleInfoAdd : XRBehaviour
    {
        public GameObject infoObj;
        public RawImage HeadPortrait;
        public Text Name;
        Friend roleData;
        private GameObject btn_AddBtn;
        private GameObject icon_alreadySend;
        /// <summary>
        /// Event name the row's add button must raise for OnUIEventListener to send an application.
        /// </summary>
        public const string VRFRIENDADDVIEW_ADDFRIEND = "VRFRIENDADDVIEW_ADDFRIEND";
        /// <summary>
        /// Starts with the add button visible; SetData may switch to the sent icon right after.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            HeadPortrait = BaseMono.ExtralDatas[0].parama.GetComponent<RawImage>();
            Name = BaseMono.ExtralDatas[1].parama.GetComponent<Text>();
            btn_AddBtn = BaseMono.ExtralDatas[2].parama.gameObject;
            icon_alreadySend = BaseMono.ExtralDatas[3].parama.gameObject;
            btn_AddBtn.SetActive(true);
            icon_alreadySend.SetActive(false);
        }
       

        /// <summary>
        /// The button is swapped for the sent icon as soon as the request is sent, without waiting
        /// for any server reply.
        /// </summary>
        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            if (EventType == VRFRIENDADDVIEW_ADDFRIEND)
            {
                FriendDefine.SendFriendApply(roleData.id, roleData.name);
                btn_AddBtn.SetActive(false);
                icon_alreadySend.SetActive(true);
            }

            return base.OnUIEventListener(EventType, go);
        }

        /// <summary>
        /// The historyData list decides the initial state: ids with a pending application show the
        /// sent icon. The avatar download runs on the shared CoroutineZion instance.
        /// </summary>
        public void SetData(Friend data, List<ulong> historyData)
        {
            roleData = data;
            Name.text = data.name;
            if (!historyData.Contains(data.id))
            {
                btn_AddBtn.SetActive(true);
                icon_alreadySend.SetActive(false);
            }
            else
            {
                btn_AddBtn.SetActive(false);
                icon_alreadySend.SetActive(true);
            }
            CoroutineZion.Instance.StartCoroutine(DownLoadHeadPicture(data.icon));
        }

        /// <summary>
        /// An empty icon URL leaves the default texture. On an HTTP or network error only an error
        /// is logged, so the row keeps its previous image.
        /// </summary>
        IEnumerator DownLoadHeadPicture(string icon)
        {
            if (string.IsNullOrEmpty(icon))
            {
                yield break;
            }

            UnityWebRequest request = UnityWebRequestTexture.GetTexture(icon);
            yield return request.SendWebRequest();
            if (request.isHttpError || request.isNetworkError)
            {
                Debug.LogError("Download HeadPicture Error. ErrorMessage: " + request.error);
            }
            else
            {
                HeadPortrait.texture = DownloadHandlerTexture.GetContent(request);
            }
        }
    }
}
