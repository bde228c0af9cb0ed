/*
 * Confirmation popup. The cancel event destroys the popup's GameObject and the confirm event calls
 * DllMain.ResetScene. Every event, handled or not, is then passed to the base handler, whose
 * result is returned.
 */
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;

namespace Hotfix.Standard.UI.VoiceCall
{
    public class VR_BackBornPanel : XRBehaviour
    {
        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            switch (EventType)
            {
                case "BackBorn_Cancel":
                    OnClickCancel();
                    break;
                case "BackBorn_Confirm":
                    OnClickConfirm();
                    break;
                default:
                    break;
            }
            return base.OnUIEventListener(EventType, go);
        }

        void OnClickCancel()
        {
            UnityEngine.Object.Destroy(BaseMono.gameObject);
        }
        void OnClickConfirm()
        {
            DllMain.ResetScene();
        }
    }
}
