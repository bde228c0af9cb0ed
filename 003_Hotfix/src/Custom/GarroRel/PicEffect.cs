/*
 * Fades a picture in while the player is inside its trigger and out when they leave. It dims the
 * scene and lights it again through the GarroRel controller at the same time. The picture material
 * starts fully transparent.
 */
using Baidu.VR;
using Baidu.VR.Zion.DeveloperTool.ILRuntimeAddition;
using DG.Tweening;
using UnityEngine;

namespace Hotfix.Custom.GarroRel
{
    internal class PicEffect : XRBehaviour
    {
        private static readonly Color SHOW_COLOR = new Color(255 / 255.0F, 255 / 255.0F, 255 / 255.0F, 255 / 255.0F);
        private static readonly Color HIDE_COLOR = new Color(255 / 255.0F, 255 / 255.0F, 255 / 255.0F, 0 / 255.0F);

        private Material _showPicMat;
        private Material showPicMat
        {
            get
            {
                if (_showPicMat == null)
                {
                    // Taken from the first Renderer under the child named Trigger, inactive ones
                    // included, and cached after the first access.
                    _showPicMat = BaseMono.transform.Find("Trigger").GetComponentsInChildren<Renderer>(true)[0].material;
                }
                return _showPicMat;
            }
        }
        
        private GarroRel garroRelCtrl;

        public override void Awake()
        {
            base.Awake();
            // Activates the Trigger child, then sets its material transparent, so the picture
            // waits at zero alpha for the player.
            BaseMono.transform.Find("Trigger").gameObject.SetActive(true);
            showPicMat.color = HIDE_COLOR;
        }
        public void SetGarroRelCtrl(GarroRel ft)
        {
            garroRelCtrl = ft;
        }
        /// <summary>
        /// Only colliders with a Player in their parents count; each entry fades alpha to 1 over
        /// one second.
        /// </summary>
        public override void OnTriggerEnter(Collider other)
        {
            Player player = other.GetComponentInParent<Player>();
            if (player != null)
            {
                showPicMat.DOColor(SHOW_COLOR, 1F);
                // The controller is set only by GarroRel.Start. Until then, the picture fades
                // without affecting the scene lighting.
                if(garroRelCtrl != null)
                {
                    garroRelCtrl.DarkScene(0.5F);
                }
            }
        }
        /// <summary>
        /// Reverses the entry: alpha fades to 0, and LightScene restores the starting sky and sand
        /// colors.
        /// </summary>
        public override void OnTriggerExit(Collider other)
        {
            Player player = other.GetComponentInParent<Player>();
            if (player != null)
            {
                showPicMat.DOColor(HIDE_COLOR, 1F);
                if (garroRelCtrl != null)
                {
                    garroRelCtrl.LightScene(0.5F);
                }
            }
        }
    }
}
