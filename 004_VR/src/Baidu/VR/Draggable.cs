/*
 * Accepts drag events through IDragHandler but does nothing with them.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Baidu.VR
{
    public class Draggable : MonoBehaviour, IDragHandler
    {
        public void OnDrag(PointerEventData eventData)
        {

        }
    }
}
