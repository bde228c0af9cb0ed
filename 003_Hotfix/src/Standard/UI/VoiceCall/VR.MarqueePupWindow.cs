/*
 * Shows a moving message under the bracelet. Start attaches the window to BraceletModel.Instance's
 * popup node, sets the text from message, and tweens the text object along local X. The window is
 * destroyed after duration seconds, so message and duration must be set before Start runs.
 */
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using DG.Tweening;
using Hotfix.Standard.UI.Bracelet;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix.Standard.UI.VoiceCall
{
    public class VR_MarqueePupWindow : XRBehaviour
    {
        GameObject _messageObj;
        Text _messageContent;
        public float duration = 0;
        public string message;

        public override void Start()
        {
            _messageObj = BaseMono.ExtralDatas[0].parama.gameObject;
            _messageContent = BaseMono.ExtralDatas[0].parama.GetComponent<Text>();
            // 将消息框设置为手环的子节点
            BaseMono.transform.SetParent(BraceletModel.Instance.pupWindowParentNode);
            BaseMono.transform.localEulerAngles = new Vector3(0, 0, 180);
            BaseMono.transform.localScale = Vector3.one;
            _messageContent.text = message;
            // Moves the text to local x 1 over 2 seconds and plays this three times, restarting
            // from the beginning each time.
            _messageObj.transform.DOLocalMoveX(1, 2f).SetLoops(3);
            Singleton2<CoroutineZion>.Instance.StartCoroutine(DestroySelf());
        }

        IEnumerator DestroySelf()
        {
            yield return new WaitForSeconds(duration);
            UnityEngine.Object.Destroy(BaseMono.gameObject);
        }
    }
}
