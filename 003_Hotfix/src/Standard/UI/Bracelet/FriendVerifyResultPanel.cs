/*
 * Shows whether someone accepted or rejected the player's friend request. apply must be set before
 * Start runs. Start takes the Text from the first ExtralDatas entry and looks up the responder in
 * PhoneListenerManager's cached friends, using the numeric id as the name when they are not
 * cached.
 */
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix.Standard.UI.Bracelet
{
    public class FriendVerifyResultPanel : XRBehaviour
    {
        Text _verifyResult;
        public FriendApply apply;


        public override void Start()
        {
            _verifyResult = BaseMono.ExtralDatas[0].parama.GetComponent<Text>();
            var name = "";
            if (PhoneListenerManager.Instance.cachedFriends.TryGetValue(apply.id, out Friend friend))
            {
                name = friend.name;
            }
            else
            {
                name = apply.id.ToString();
            }
            _verifyResult.text = name + (apply.accept ? "已通过您的好友申请" : "拒绝了您的好友申请");
        }
        void DestroySelf()
        {
            UnityEngine.Object.Destroy(BaseMono.gameObject);
        }
    }
}
