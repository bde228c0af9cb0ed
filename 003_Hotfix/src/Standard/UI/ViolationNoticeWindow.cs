/*
 * Shows one of three notice texts, chosen by a violation count, with a confirm button that calls
 * the closeNotice callback. SetUIContent re-runs Start so the references and the button listener
 * are bound before the texts are switched.
 */
using System;
using Baidu.VR;
using Baidu.VR.Internal.Core.Utils;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix.Standard.UI
{
    public class ViolationNoticeWindow : XRBehaviour
    {
        private Button _confirmBtn;
        private Text _content1, _content2, _content3;

        public System.Action closeNotice;

        public void SetUIContent(long ViolationNum)
        {
            Start();
            // A count of 0 leaves visibility unchanged; 1 and 2 pick the first and second text; 3
            // or more, and any negative count, fall to the third.
            switch (ViolationNum)
            {
                case 0:
                    break;
                case 1:
                    showContentExclusive(_content1.gameObject);
                    showButtonExclusive(_confirmBtn.gameObject);
                    break;
                case 2:
                    showContentExclusive(_content2.gameObject);
                    showButtonExclusive(_confirmBtn.gameObject);
                    break;
                default:
                    showContentExclusive(_content3.gameObject);
                    showButtonExclusive(_confirmBtn.gameObject);
                    break;
            }
            
        }

        public override void Start()
        {
            base.Start();

            // Extra data index 0 must hold the button and indexes 1 to 3 the three texts.
            _confirmBtn = BaseMono.ExtralDatas[0].parama.GetComponent<Button>();

            _content1 = BaseMono.ExtralDatas[1].parama.GetComponent<Text>();
            _content2 = BaseMono.ExtralDatas[2].parama.GetComponent<Text>();
            _content3 = BaseMono.ExtralDatas[3].parama.GetComponent<Text>();

            // 这里回调修改绑定，刷新UI时重新Start绑定一次原生数据
            _confirmBtn.GetComponentInChildren<Text>().text = Lang.Instance.FormatString("confirmBtn");
            // Clearing listeners first keeps repeated Start calls from adding the handler more
            // than once.
            _confirmBtn.onClick.RemoveAllListeners();
            _confirmBtn.onClick.AddListener(ConfirmButtonClick);
        }

        private void ConfirmButtonClick()
        {
            closeNotice();
        }

        private void ExitButtonClick()
        {
            closeNotice();
            Singleton2<ClientManager>.Instance.Shutdown();
        }

        public void showContentExclusive(GameObject toShow)
        {
            _content1.gameObject.SetActive(false);
            _content2.gameObject.SetActive(false);
            _content3.gameObject.SetActive(false);
            toShow.SetActive(true);
        }

        public void showButtonExclusive(GameObject toShow)
        {
            // With only one button here, this hides the confirm button and then shows the given
            // object, so passing the confirm button simply makes it visible.
            _confirmBtn.gameObject.SetActive(false);
            toShow.SetActive(true);
        }

    }
}
