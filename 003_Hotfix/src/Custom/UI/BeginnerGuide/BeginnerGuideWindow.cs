/*
 * Forwards the clicks of the guide's intro window to two callbacks set by the owner. The next
 * button calls onConfirmClick. On platforms 4 and 5 only, the skip and close buttons both call
 * onSkipGuideClick.
 */
using Baidu.VR;
using Baidu.VR.Internal.Core.Utils;
using System;
using UnityEngine.UI;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;

namespace Hotfix.Custom.UI.BeginnerGuide
{
    /// <summary>
    /// 新手引导
    /// </summary>
    public class BeginnerGuideWindow : XRBehaviour
    {
        private Button _nextBtn;

        public Action onConfirmClick;
        public Action onSkipGuideClick;
        
        private Button _skipBtn;
        private Button _closeBtn;

        public override void Awake()
        {
            _nextBtn = BaseMono.ExtralDatas[0].parama.GetComponent<Button>();
            _nextBtn.onClick.AddListener(NextButtonClick);
            // The label is localized once, in Awake, from the key next_btn.
            _nextBtn.GetComponentInChildren<Text>().text = Lang.Instance.FormatString("next_btn");

            // ExtralDatas entries 3 and 4 are read only here, so on other platforms _skipBtn and
            // _closeBtn stay null.
            if(DllMain.curPlatform == 4 || DllMain.curPlatform == 5)
            {
                _skipBtn = BaseMono.ExtralDatas[3].parama.GetComponent<Button>();
                _skipBtn.onClick.AddListener(SkipButtonClick);

                _closeBtn = BaseMono.ExtralDatas[4].parama.GetComponent<Button>();
                _closeBtn.onClick.AddListener(SkipButtonClick);
            }
        }

        private void NextButtonClick()
        {
            onConfirmClick?.Invoke();
        }

        private void SkipButtonClick()
        {
            onSkipGuideClick?.Invoke();
        }
    }
}
