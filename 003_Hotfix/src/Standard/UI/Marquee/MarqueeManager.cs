/*
 * Static helpers for a message marquee. InputMessageInfo asynchronously instantiates a message
 * item under a root and fills in its icon, title and message. The two coroutines later clear or
 * reactivate a root after a delay. MarqueeItem holds whichever item finished instantiating last.
 */
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

namespace Hotfix.Standard.UI.Marquee
{
    public static class MarqueeManager
    {
        public static GameObject MarqueeRoot;
        public static GameObject MarqueeItem;

        public static void InputMessageInfo(GameObject root, string title, string message, Sprite icon = null)
        {
            // The item is parented and filled only in the completion callback, so code right after
            // this call cannot see it yet.
            Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/MessageItem.prefab")).Completed += (AsyncOperationHandle<GameObject> obj) =>
            {
                MarqueeItem = obj.Result;
                MarqueeItem.transform.SetParent(root.transform);
                MarqueeItem.transform.localScale = new Vector3(1, 1, 1);
                // The prefab's child order is fixed: 0 is the icon image, 1 the title text and 2
                // the message text.
                Image iconImage = MarqueeItem.transform.GetChild(0).GetComponent<Image>();
                Sprite activeIcon = icon;
                if (activeIcon != null)
                {
                    iconImage.sprite = activeIcon;
                }
                Text titleText = MarqueeItem.transform.GetChild(1).GetComponent<Text>();
                titleText.text = title;
                Text messageText = MarqueeItem.transform.GetChild(2).GetComponent<Text>();
                messageText.text = message;
            };
        }

        public static IEnumerator KeepTime(float lifeTime, GameObject targetDeleteObject, bool active)
        {

            yield return new WaitForSeconds(lifeTime);
            // The implicit bool check also treats an object destroyed during the wait as absent.
            if (targetDeleteObject)
            {
                if (active)
                {
                    targetDeleteObject.SetActive(active);
                }
                else
                {
                    // Destroy is deferred to the end of the frame, so childCount stays the same
                    // during the loop and every child gets removed.
                    for (int i = 0; i < targetDeleteObject.transform.childCount; i++)
                    {
                        GameObject.Destroy(targetDeleteObject.transform.GetChild(i).gameObject);
                    }
                    targetDeleteObject.SetActive(active);
                }
            }

        }

        public static IEnumerator WaitMessageItemInstance(float lifeTime, GameObject targetDeleteObject, int count)
        {
            // For example, with count 2, lifeTime 2 and 3 children at that moment, this waits 7.2
            // s and then KeepTime waits 6 s before clearing.
            yield return new WaitForSeconds(3.6f * count);

            CoroutineZion.Instance.StartCoroutine(KeepTime(lifeTime * targetDeleteObject.transform.childCount, targetDeleteObject, false));
        }
    }
}
