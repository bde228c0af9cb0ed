/*
 * Shows a skin colour swatch in a list. SetData paints the colour on the normal, selected and
 * optional hover images. SetSelected shows the selected image, and hover events show the hover
 * image only while the item is unselected.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix.Standard.UI
{
    public class SkinItem : ItemBase
    {
        private Image _normalImage;
        private Image _selectedImage;
        private Image _hoverImage;

        /// <summary>
        /// Hover events return false after handling; every other event returns true without calling
        /// the base handler.
        /// </summary>
        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            if (EventType == "HoverEnter")
            {
                if (_hoverImage != null && !this.selected)
                {
                    _hoverImage.gameObject.SetActive(true);
                }
                return false;
            }
            else if (EventType == "HoverExit")
            {
                if (_hoverImage != null)
                {
                    _hoverImage.gameObject.SetActive(false);
                }
                return false;
            }
            return true;
        }

        public override void Awake()
        {
            this._normalImage = this.BaseMono.ExtralDatas[0].parama.GetComponent<Image>();
            this._selectedImage = this.BaseMono.ExtralDatas[1].parama.GetComponent<Image>();
            // The hover image is optional: it is read only when a third slot exists, and each
            // later use checks it for null.
            if (this.BaseMono.ExtralDatas.Count >= 3)
            {
                this._hoverImage = this.BaseMono.ExtralDatas[2].parama.GetComponent<Image>();
            }
        }

        public override void SetData(Core.ZData data)
        {
            base.SetData(data);
            SkinColor skinColor = data as SkinColor;
            // The r, g and b components form an opaque colour shared by every image of the item.
            var go = new Color(skinColor.r, skinColor.g, skinColor.b);
            this._normalImage.color = go;
            this._selectedImage.color = go;
            if (_hoverImage != null)
            {
                _hoverImage.color = go;
            }
        }

        public override void SetSelected(bool selected)
        {
            base.SetSelected(selected);
            this._selectedImage.gameObject.SetActive(selected);
            // Selecting hides any hover highlight; deselecting leaves the hover image as it is
            // until HoverExit.
            if (_hoverImage != null && selected == true)
            {
                _hoverImage.gameObject.SetActive(!selected);
            }
       
        }
    }
}
