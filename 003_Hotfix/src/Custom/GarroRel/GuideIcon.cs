/*
 * Fades a guide icon in or out as part of a numbered path, with each icon listening for an index
 * broadcast on GarroRelGuideIconTriggered. An icon starts hidden with its collider off. It fades
 * in and enables its collider when the broadcast index falls within the SAME_TIME_SHOW_ICON window
 * that ends at its own index, and fades out otherwise. When the player enters a shown icon, it
 * broadcasts its own index, which moves the visible window forward along the path.
 */
using Baidu.VR;
using Baidu.VR.Zion.DeveloperTool.ILRuntimeAddition;
using com.ootii.Messages;
using DG.Tweening;
using UnityEngine;

namespace Hotfix.Custom.GarroRel
{
    internal class GuideIcon : XRBehaviour
    {
        private static readonly Color SHOW_COLOR = new Color(255 / 255.0F, 255 / 255.0F, 255 / 255.0F, 255 / 255.0F);
        private static readonly Color HIDE_COLOR = new Color(255 / 255.0F, 255 / 255.0F, 255 / 255.0F, 0 / 255.0F);

        private Material _iconMat;
        private Material iconMat
        {
            get
            {
                if (_iconMat == null)
                {
                    // Cached on first access from the first Renderer under this object, inactive
                    // ones included.
                    _iconMat = BaseMono.transform.GetComponentsInChildren<Renderer>(true)[0].material;
                }
                return _iconMat;
            }
        }

        public int index;
        public const int SAME_TIME_SHOW_ICON = 3;

        private bool triggered = false;
        private bool showing = false;

        public override void Awake()
        {
            base.Awake();
            iconMat.color = HIDE_COLOR;
            // The collider stays off while the icon is hidden, so only visible icons can be
            // entered.
            BaseMono.GetComponent<Collider>().enabled = false;
            //Check show icon message.
            MessageDispatcher.AddListener("GarroRelGuideIconTriggered", this.OnGarroRelGuideIconTriggered, true);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            //Remove show icon message.
            MessageDispatcher.RemoveListener("GarroRelGuideIconTriggered", this.OnGarroRelGuideIconTriggered, true);
        }
        public override void OnTriggerEnter(Collider other)
        {
            Player player = other.GetComponentInParent<Player>();
            if (player != null && !triggered)
            {
                showing = true;
                ShowIcon();
                MessageDispatcher.SendMessageData("GarroRelGuideIconTriggered", index);
            }
        }
        private void ShowIcon()
        {
            showing = true;
            iconMat.DOColor(SHOW_COLOR, 1F);
            BaseMono.GetComponent<Collider>().enabled = true;
        }
        private void HideIcon()
        {
            // Skipped when not showing, so an already hidden icon does not restart the fade-out.
            if (showing)
            {
                showing = false;
                iconMat.DOColor(HIDE_COLOR, 1F);
                BaseMono.GetComponent<Collider>().enabled = false;
            }
        }
        public void OnGarroRelGuideIconTriggered(IMessage rMessage)
        {
            int triggeredIndex = (int)rMessage.Data;
            // Shown when triggeredIndex is in (index - 3, index]; with index 5, broadcasts of 3, 4
            // or 5 show it, and 2 or 6 hide it.
            if (index - SAME_TIME_SHOW_ICON < triggeredIndex && triggeredIndex <= index)
            {
                ShowIcon();
            }
            else
            {
                HideIcon();
            }
        }
    }
}
