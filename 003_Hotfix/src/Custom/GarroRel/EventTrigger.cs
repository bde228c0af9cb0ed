using Baidu.VR;
using Baidu.VR.Zion.DeveloperTool.ILRuntimeAddition;
using com.ootii.Messages;

namespace Hotfix.Custom.GarroRel
{
    /// <summary>
    /// Sends OtherData as a GarroRelLogic message each time a player enters.
    /// </summary>
    class EventTrigger : XRBehaviour
    {
        public override void OnTriggerEnter(UnityEngine.Collider other)
        {
            if (other.GetComponentInParent<Player>() != null)
            {
                MessageDispatcher.SendMessageData("GarroRelLogic", BaseMono.OtherData, 0);
            }
        }
    }
}
