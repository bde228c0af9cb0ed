/*
 * Drops an apple when it is clicked and sends the nearest deer to eat it. Awake wires the click
 * listener and caches three things: the tree object from the first extra entry, the apple's
 * Rigidbody from the second, and the DeerManage found by name. A click hands the apple to physics
 * and starts a three-second wait on the shared coroutine runner. DeerEatApple then picks the deer
 * closest to the apple's landing point and passes it the apple's world position.
 */
using Baidu.VR;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Zion.Global.Event;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Teleport;
using Hotfix.Core;
using Baidu.VR.Zion;

namespace Hotfix.Standard.BigWorld.DeerApple
{
    public class AppleFall : XRBehaviour
    {
        TeleportEventListener _eventListener;

        GameObject apple_fall;
        GameObject apple_obj;
        Rigidbody apple_rigidbody;
        DeerManage deer_manage;
        /// <summary>
        /// Holds the same List instance as DeerManage.deerList, not a copy.
        /// </summary>
        public List<GameObject> deer_list;
        GameObject temp_deer;
        /// <summary>
        /// Cached so every click reuses one three-second wait object.
        /// </summary>
        WaitForSeconds wfs;

        public override void Awake()
        {
            base.Awake();

            apple_fall = BaseMono.ExtralDatas[0].parama.gameObject;
            _eventListener = BaseMono.ExtralDatas[0].parama.GetComponent<TeleportEventListener>();
            _eventListener.onTriggerClick += OnClick;

            apple_obj = BaseMono.ExtralDatas[1].parama.gameObject;
            apple_rigidbody = apple_obj.GetComponent<Rigidbody>();
            wfs = new WaitForSeconds(3);

            GameObject deer_manage_go = GameObject.Find("DeerManage");
            deer_manage = deer_manage_go.GetXRComponent<DeerManage>();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            _eventListener.onTriggerClick -= OnClick;
        }

        void OnClick(GazeType gt)
        {
            // Turning off isKinematic lets gravity move the apple, which is what makes it fall.
            apple_rigidbody.isKinematic = false;
            Singleton2<CoroutineZion>.Instance.StartCoroutine(OnAppleFallDown());
        }

        IEnumerator OnAppleFallDown()
        {
            yield return wfs;
            
            DeerEatApple();
        }

        /// <summary>
        /// 小鹿从离苹果距离最近的小鹿开始吃苹果
        /// </summary>
        void DeerEatApple()
        {
            // Scales the local position component-wise, then rotates it and adds the tree object's
            // position, as TransformPoint does for a direct child. Example: local (0, 2, 0) under
            // scale (1.5, 1.5, 1.5) becomes (0, 3, 0) before rotation.
            Vector3 appleLocalPosition = new Vector3(apple_obj.transform.localPosition.x * apple_fall.transform.localScale.x, apple_obj.transform.localPosition.y * apple_fall.transform.localScale.y, apple_obj.transform.localPosition.z * apple_fall.transform.localScale.z);
            Vector3 endPoint = apple_fall.transform.position + apple_fall.transform.rotation * appleLocalPosition;
            // The deer list is filled on the first search; an empty list throws at index 0.
            if (deer_manage.deerList.Count == 0) deer_manage.DeerListAdd();
            deer_list = deer_manage.deerList;
            // The search starts from the first deer and switches only to a strictly closer one, so
            // on ties the earlier deer in the list wins.
            temp_deer = deer_list[0];
            for (int i = 0; i < deer_list.Count; i++)
            {
                Vector3.Distance(deer_list[i].transform.position, endPoint);
                if(Vector3.Distance(temp_deer.transform.position, endPoint) > Vector3.Distance(deer_list[i].transform.position, endPoint))
                {
                    temp_deer = deer_list[i];
                }
            }
            // endPoint only chooses the deer; the deer is sent to the apple's current world
            // position.
            temp_deer.GetXRComponent<Deer>().DeerMoveStart(apple_obj.transform.position, apple_obj, apple_fall);
        }
    }
}
