/*
 * Each frame turns this object about the vertical axis so its forward runs from the player's
 * position through this object, pointing away from the player.
 */
using Baidu.VR;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;

namespace Hotfix.Custom
{
    class UpScreenPlayer : XRBehaviour
    {
        public override void Update()
        {
            if(Baidu.VR.Player.Instance != null)
            {
                var playerTrans = Baidu.VR.Player.Instance.transform;
                var forward = BaseMono.transform.position - playerTrans.position;
                BaseMono.transform.forward = new Vector3(forward.x, 0, forward.z);
            }
        }
    }
}
