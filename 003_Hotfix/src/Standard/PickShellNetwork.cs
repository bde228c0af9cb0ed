/*
 * Plays the shell pick-up effect for a networked avatar. Awake finds the NetworkAvatar and the
 * AvatarModel on the same object and subscribes to its interaction updates. When a "$pick_success"
 * message arrives, the shell is looked up by network id and the effect runs from the shell to the
 * avatar's chest.
 */
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Hotfix.Core;
using UnityEngine;

namespace Hotfix.Standard
{
    public class PickShellNetwork : XRBehaviour
    {
        public override void Awake()
        {
            m_NetworkAvatar = BaseMono.GetComponent<NetworkAvatar>();
            m_avatarModel = BaseMono.transform.GetXRComponent<AvatarModel>();
            if (m_NetworkAvatar != null)
            {
                m_NetworkAvatar.OnReceiveInteractionUpd += ShowPickUpShell;
            }
        }

        public void ShowPickUpShell(string data)
        {
            // The message holds space-separated tokens: the first is the event tag and the second
            // is the decimal network id of the picked shell.
            var info = data.Split(' ');
            if (info[0] == "$pick_success")
            {
                var id = ulong.Parse(info[1]);
                var shell = Singleton2<NetworkSetting>.Instance.GetObject(id);
                PickShellManager.Instance.Play(shell.transform, m_avatarModel.GetChestTransform());
            }
        }

        private NetworkAvatar m_NetworkAvatar;
        private AvatarModel m_avatarModel;
    }
}
