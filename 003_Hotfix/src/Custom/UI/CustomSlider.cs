using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Hotfix.Custom.UI
{
    /// <summary>
    /// A slider that tells when the user starts and stops dragging it (the video time bar).
    /// </summary>
    public class CustomSlider : Slider, IBeginDragHandler, IEndDragHandler
    {
        public event Action beiginDrag;
        public event Action endDrag;

        public void OnBeginDrag(PointerEventData eventData)
        {
            beiginDrag?.Invoke();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            endDrag?.Invoke();
        }
    }
}
