using System;
using System.Collections;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Hotfix.Core;
using Hotfix.Standard.UI.VoiceCall;
using UnityEngine;

namespace Hotfix.Standard.UI.Bracelet
{
    /// <summary>
    /// Pops the VR notices up on the bracelet's window node (or on the UI canvas while there is no
    /// bracelet): announcements, friend requests and their answers, and any other notice prefab.
    /// </summary>
    public class TipsManager
    {
        // How long an answer to one's friend request stays up.
        const float FRIEND_APPLY_RESPONSE_SECONDS = 10f;

        static TipsManager _instance;

        public static TipsManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TipsManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// An announcement popup for duration seconds; onClose runs once it is gone.
        /// </summary>
        public void ShowMarqueeTips(string title, string content, int duration, Action onClose = null)
        {
            Show("UI/VR_MarqueePupWindow.prefab", true, go =>
            {
                VR_MarqueePupWindow window = go.GetXRComponent<VR_MarqueePupWindow>();
                window.duration = duration;
                window.message = string.IsNullOrEmpty(title) ? content : title + "：" + content;
                if (onClose != null)
                {
                    CoroutineZion.Instance.StartCoroutine(After(duration, onClose));
                }
            });
        }

        /// <summary>
        /// The request of a friend to add the player, with agree and refuse.
        /// </summary>
        public void ShowFriendApplyTips(Friend friend)
        {
            Show("UI/BraceletAgreePanel.prefab", true, go => go.GetXRComponent<BraceletAgreePanel>().friend = friend);
        }

        /// <summary>
        /// Whether a friend accepted or refused the player's request.
        /// </summary>
        public void ShowFriendApplyResponseTips(FriendApply apply)
        {
            Show("UI/FriendVerifyResultPanel.prefab", true, go =>
            {
                go.GetXRComponent<FriendVerifyResultPanel>().apply = apply;
                CoroutineZion.Instance.StartCoroutine(After(FRIEND_APPLY_RESPONSE_SECONDS, () => UnityEngine.Object.Destroy(go)));
            });
        }

        /// <summary>
        /// Any notice prefab; onBracelet puts it on the bracelet's window node, else it opens on the UI canvas.
        /// </summary>
        public void ShowCustomTips(string path, bool onBracelet)
        {
            Show(path, onBracelet, null);
        }

        // The notice is set up in the load callback, before its own Start runs.
        void Show(string path, bool onBracelet, Action<GameObject> setUp)
        {
            InternalAddressable.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath(path)).Completed += obj =>
            {
                GameObject go = obj.Result;
                setUp?.Invoke(go);
                if (onBracelet && BraceletModel.Instance != null)
                {
                    go.transform.SetParent(BraceletModel.Instance.pupWindowParentNode, false);
                }
                else
                {
                    Zion.Instance.uiCanvas.Open(go);
                }
            };
        }

        static IEnumerator After(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);
            action();
        }
    }
}
