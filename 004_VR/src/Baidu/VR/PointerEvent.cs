/*
 * Base component whose virtual pointer callbacks for enter, stay, exit, press, click and drag all
 * do nothing, so subclasses override only what they need. LaserPointer finds it on its pointer
 * object.
 */
using UnityEngine;


namespace Baidu.VR
{
    /**
	 * pointer on-off event
	 */
    public class PointerEvent : MonoBehaviour
    {

        /// <summary>
        /// The enter and stay callbacks also receive the hit point and whether the hit counts as
        /// interactive.
        /// </summary>
        public virtual void OnPointerEnter(GameObject curHit, Vector3 intersectionPosition, bool isInteractive)
        {
        }

        public virtual void OnPointerStay(GameObject curHit, Vector3 intersectionPosition, bool isInteractive)
        {
        }

        public virtual void OnPointerExit(GameObject curHit)
        {
        }

        public virtual void OnPointerPressDown(GameObject curHit)
        {
        }

        public virtual void OnPointerPressUp(GameObject curHit)
        {
        }

        public virtual void OnPointerClick(GameObject curHit)
        {
        }

        public virtual void OnPointerDragStart(GameObject curHit)
        {
        }

        public virtual void OnPointerDragging(GameObject curHit)
        {
        }

        public virtual void OnPointerDragEnd(GameObject curHit)
        {
        }
    }
}
