/*
 * Turns an NPC toward the player's head while the player is inside this trigger. Start takes the
 * NPC transform and its Animator from the first extra-data entry. Entering plays the animation
 * state named by OtherData and stores the headset transform, which Update follows until leaving
 * the trigger clears it.
 */
using Baidu.VR;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using com.ootii.Messages;
using UnityEngine;

namespace Hotfix.Custom
{
    class NpcHi : XRBehaviour
    {
        private Transform npcTrans;
        private Animator npcAnimator;
        private Transform playerHeadTrans;

        public override void Start()
        {
            npcTrans = BaseMono.ExtralDatas[0].parama;
            npcAnimator = BaseMono.ExtralDatas[0].parama.GetComponent<Animator>();

        }

        public override void Update()
        {
            if(playerHeadTrans != null && npcTrans != null)
            {
                var forward = playerHeadTrans.position - npcTrans.position;
                // Zeroing y keeps the NPC upright. For example, a head at (2,1.7,0) and an NPC at
                // (0,0,0) give the forward (2,0,0).
                var targetForward = new Vector3(forward.x, 0, forward.z);
                npcTrans.forward = targetForward;
            }
        }

        public override void OnTriggerEnter(Collider other)
        {
            if (other.GetComponentInParent<Player>() != null)
            {
                if (npcAnimator != null)
                {
                    npcAnimator.Play(BaseMono.OtherData);
                }
                playerHeadTrans = Player.Instance.hmdTransform;
            }
        }

        public override void OnTriggerExit(Collider other)
        {
            if(other.GetComponentInParent<Player>() != null)
            {
                playerHeadTrans = null;
            }
        }

    }
}
