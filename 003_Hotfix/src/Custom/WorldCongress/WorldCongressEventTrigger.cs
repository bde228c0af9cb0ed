/*
 * Broadcasts WorldCongressTriggerEnter or WorldCongressTriggerExit, carrying this object's
 * OtherData, when a collider with a Player on itself or a parent enters or leaves the trigger.
 * XinPian compares the enter data with StartXinPianAnimTrigger.
 */
using Baidu.VR;
using Baidu.VR.Zion.DeveloperTool.ILRuntimeAddition;
using com.ootii.Messages;
using UnityEngine;

namespace Hotfix.Custom.WorldCongress
{
    internal class WorldCongressEventTrigger : XRBehaviour
    {
        public override void OnTriggerEnter(Collider other)
        {
            if (other.GetComponentInParent<Player>() != null)
            {
                MessageDispatcher.SendMessageData("WorldCongressTriggerEnter", BaseMono.OtherData);
            }
        }

        public override void OnTriggerExit(Collider other)
        {
            if (other.GetComponentInParent<Player>() != null)
            {
                MessageDispatcher.SendMessageData("WorldCongressTriggerExit", BaseMono.OtherData);
            }
        }
    }
}
