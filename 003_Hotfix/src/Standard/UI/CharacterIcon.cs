/*
 * Icon cell for the part lists that loads its sprite from an addressable SpriteAtlas and shows
 * selected and optional hover overlays. SetData starts a coroutine that loads the atlas named by
 * the first segment of the image name. It then picks the sprite named by the second segment
 * without its extension. The atlas is cached on the cell and released on destroy. Hover events
 * show the hover overlay only while the cell is not selected.
 */
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using UnityEngine.U2D;
using System.Collections;
using System.IO;
using UnityEngine.AddressableAssets;
using Hotfix.Standard.Core;
using System;
using Hotfix.Core;
using UnityEngine.UI;

namespace Hotfix.Standard.UI
{
    public class CharacterIcon : ItemBase
    {
        private Image _selected;
        private Image _icon;
        private Image _hover;
        private SpriteAtlas atlas;

        public override bool OnUIEventListener(string EventType, GameObject go)
        {

            // Returns false for the two hover events and true for any other event.
            if (EventType == "HoverEnter")
            {
                if (!selected && _hover != null)
                {
                    _hover.gameObject.SetActive(true);
                }
                return false;
            }
            else if (EventType == "HoverExit")
            {
                if (_hover != null)
                {
                    _hover.gameObject.SetActive(false);
                }
                return false;
            }
            return true;
        }

        public override void Awake()
        {
            _selected = BaseMono.ExtralDatas[0].parama.GetComponent<Image>();
            _icon = BaseMono.ExtralDatas[1].parama.GetComponent<Image>();
            // The hover image is optional, so a cell with only two slots works without hover.
            if(BaseMono.ExtralDatas.Count >= 3)
            {
                _hover = BaseMono.ExtralDatas[2].parama.GetComponent<Image>();
            }
        }

        public override void SetData(ZData data)
        {
            base.SetData(data);
            var item = (data as CharacterItem);
            Baidu.VR.Singleton2<CoroutineZion>.Instance.StartCoroutine(_setIconImage(item.imageName));
        }

        IEnumerator _setIconImage(string spriteName)
        {
            // Example: "style_5/default_icon.png" loads atlas "style_5" and sprite "default_icon";
            // any segment after the second is ignored.
            var strs = spriteName.Split('/');
            // The atlas is loaded only once per cell, so later SetData calls reuse it whatever
            // their first segment.
            if (atlas == null)
            {
                var operation = InternalAddressable.LoadAssetAsync<SpriteAtlas>(strs[0]);
                yield return operation;
                atlas = operation.Result;
           }
            _icon.sprite = atlas.GetSprite(Path.GetFileNameWithoutExtension(strs[1]));
            yield return null;
        }

        public override void OnDestroy()
        {
            if (atlas != null)
            {
                // Releases the atlas that this cell loaded.
                InternalAddressable.Release(atlas);
            }
        }

        public override void SetSelected(bool selected)
        {
            base.SetSelected(selected);
            _selected.gameObject.SetActive(selected);
            // Selecting the cell hides the hover overlay; deselecting it does not show the overlay
            // again.
            if (_hover != null & selected)
            {
                _hover.gameObject.SetActive(!selected);
            }
        }
    }
}
