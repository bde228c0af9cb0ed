/*
 * Plays a camera cut-scene for moving into or out of a meeting room, using a copy of the player
 * model and a PlayableDirector. Awake keeps the object across scene loads and caches the camera
 * brain, two camera anchors, a clone anchor and the director. It also moves the object far from
 * the origin. Entering plays from 0 s, uses the first camera until 1 s and the second until 3.9 s,
 * then loops from 1 s until CompleteEnter destroys the object. Exiting starts in that loop, and
 * CompleteExit plays from 4.5 s and destroys the object once the director stops.
 */
using UnityEngine;
using DG.Tweening;
using Hotfix.Core;
using UnityEngine.Playables;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR;

namespace Hotfix.Standard.BigWorld.Scene
{
    // 会议室传送相关逻辑
    public class SceneMeetingTimeline : XRBehaviour
    {
        bool isTransferring;
        Transform brain;
        Transform cmvcam1;
        Transform cmvcam2;
        Transform anchor;
        PlayableDirector director;

        public override void Awake()
        {
            base.Awake();
            isTransferring = false;
            GameObject.DontDestroyOnLoad(BaseMono.gameObject);
            brain = BaseMono.ExtralDatas[0].parama;
            cmvcam1 = BaseMono.ExtralDatas[1].parama;
            cmvcam2 = BaseMono.ExtralDatas[2].parama;
            anchor = BaseMono.ExtralDatas[3].parama;
            director = BaseMono.ExtralDatas[4].parama.GetComponent<PlayableDirector>();

            // Example: OtherData "250" places the object at local (250, 250, 250); an empty value
            // gives 1000 on each axis.
            BaseMono.transform.localPosition = Vector3.one * GetDistance();
            BaseMono.transform.localEulerAngles = Vector3.zero;
        }

        float GetDistance()
        {
            float distance = 1000.0f;
            string otherData = BaseMono.OtherData;
            if (string.IsNullOrEmpty(otherData))
            {
                return distance;
            }
            // If parsing fails, TryParse sets distance to 0, so the object sits at the local
            // origin rather than at the default 1000.
            float.TryParse(otherData, out distance);
            return distance;
        }

        public override void Update()
        {
            base.Update();

            if (isTransferring == false)
            {
                return;
            }

            // A time of exactly 1.0 matches no branch, so the camera stays unchanged for that
            // frame.
            if (director.time < 1.0f)
            {
                UseCamera(cmvcam1);
            }
            else if (director.time > 1.0f && director.time <= 3.9f)
            {
                UseCamera(cmvcam2);
            }
            else if (director.time >= 3.9f)
            {
                // Stopping, switching to Loop and replaying from 1.0 keeps the 1 to 3.9 second
                // span repeating while isTransferring is true.
                director.Stop();
                director.extrapolationMode = DirectorWrapMode.Loop;
                
                director.initialTime = 1.0f;
                director.Play();
            }
        }

        #region 进入
        public void PrepareEnter()
        {
            PlayerEnterMeeting();
        }

        public void CompleteEnter()
        {
            isTransferring = false;
            DestoryTransfer();
        }
        #endregion 

        #region 离开
        public void PrepareExit()
        {
            PlayerExitMeeting();
        }
        public void CompleteExit()
        {
            isTransferring = false;
            director.Stop();
            director.extrapolationMode = DirectorWrapMode.None;

            // isTransferring is already false, so Update no longer loops it; with wrap mode None
            // the director plays from 4.5 s to its end, stops, and raises stopped.
            director.initialTime = 4.5f;
            UseCamera(cmvcam1);
            director.Play();

            director.stopped += p => { DestoryTransfer();};
        }
        #endregion
        void PlayerEnterMeeting()
        {
            // Every call makes a fresh copy of the player's animated model and places it on the
            // anchor with zero offset.
            Transform clone = GetPlayerClone();
            clone.SetParent(anchor);
            clone.localPosition = Vector3.zero;
            clone.localEulerAngles = Vector3.zero;
            UseCamera(cmvcam1);

            director.initialTime = 0.0f;
            director.Play();
            isTransferring = true;
        }

        void PlayerExitMeeting()
        {
            Transform clone = GetPlayerClone();
            clone.SetParent(anchor);
            clone.localPosition = Vector3.zero;
            clone.localEulerAngles = Vector3.zero;
            UseCamera(cmvcam2);

            director.initialTime = 1.0f;
            director.Play();
            isTransferring = true;
        }

        void DestoryTransfer()
        {
            GameObject.Destroy(BaseMono.gameObject);
        }

        Transform GetPlayerClone()
        {
            // Only the first Animator found under the player is copied, together with its
            // children.
            Animator animator = Singleton2<Player>.Instance.GetComponentInChildren<Animator>();
            return GameObject.Instantiate(animator.gameObject).transform;
        }

        /// <summary>
        /// The parameter shadows the anchor field; the brain is parented to the given camera anchor
        /// at zero offset, so it follows that camera.
        /// </summary>
        void UseCamera(Transform anchor)
        {
            brain.SetParent(anchor);
            brain.localPosition = Vector3.zero;
            brain.localEulerAngles = Vector3.zero;
        }

        void Log(object o)
        {
            Debug.Log($"<color=blue>[Transfer] {o}</color>");
        }
    }
}
