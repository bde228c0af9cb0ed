/*
 * Pages the VR beginner guide through three panels, left, right and menu, in the order of
 * VRGuideState. The next and back buttons move the state within its bounds, and skip ends the
 * guide at once. showContent is the single place that hides all panels, shows the current one,
 * toggles the back button and relabels the next button. On the menu page it sets isFinished, so
 * the next press invokes onComplete instead of advancing.
 */
using Baidu.VR;
using Baidu.VR.Internal.Core.Utils;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Zion.Global;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix.Custom.UI.BeginnerGuide
{
    /// <summary>
    /// 新手引导
    /// </summary>
    public class BeginnerGuideVR : XRBehaviour
    {
        private Button _nextBtn;
        private Button _skipBtn;
        private Button _backBtn;
        /// <summary>
        /// Taken from the skip button's child Text in Awake.
        /// </summary>
        public Text SkipButtonText;
        private GameObject _guideLeft;
        private GameObject _guideRight;
        private GameObject _guideMenu;
        /// <summary>
        /// Recomputed by every showContent call. It is true only while the menu page is shown.
        /// </summary>
        private bool isFinished;

        private VRGuideState vRGuideState;
        public Action onComplete;

        public override void Awake()
        {
            _nextBtn = BaseMono.ExtralDatas[0].parama.GetComponent<Button>();
            _nextBtn.onClick.AddListener(NextButtonClick);

            _skipBtn = BaseMono.ExtralDatas[1].parama.GetComponent<Button>();
            _skipBtn.onClick.AddListener(SkipButtonClick);

            _backBtn = BaseMono.ExtralDatas[2].parama.GetComponent<Button>();
            _backBtn.onClick.AddListener(BackButtonClick);

            _guideLeft = BaseMono.ExtralDatas[3].parama.gameObject;
            _guideRight = BaseMono.ExtralDatas[4].parama.gameObject;
            _guideMenu = BaseMono.ExtralDatas[5].parama.gameObject;
            SkipButtonText = _skipBtn.GetComponentInChildren<Text>();

            vRGuideState = VRGuideState.LEFT;

            showContent();
        }

        private void NextButtonClick()
        {
            if (isFinished)
            {
                onComplete?.Invoke();
                return;
            }

            // The increment stops at MENU. For example, a press on RIGHT moves to MENU, and on
            // MENU the isFinished branch has already returned.
            if(vRGuideState < VRGuideState.MENU)
            {
                vRGuideState += 1;
            }

            showContent();
        }

        private void SkipButtonClick()
        {
            onComplete?.Invoke();
        }

        private void BackButtonClick()
        {
            // The decrement stops at LEFT, where the back button is also hidden.
            if (vRGuideState > VRGuideState.LEFT)
            {
                vRGuideState -= 1;
            }

            showContent();
        }

        private void showContent()
        {
            _guideLeft.SetActive(false);
            _guideRight.SetActive(false);
            _guideMenu.SetActive(false);
            isFinished = false;

            if (vRGuideState == VRGuideState.LEFT)
            {
                _backBtn.gameObject.SetActive(false);
                _guideLeft.SetActive(true);
                // The label text comes from Lang under the key next_btn; the last page uses
                // close_btn.
                _nextBtn.GetComponentInChildren<Text>().text = Lang.Instance.FormatString("next_btn");
            }
            else if (vRGuideState == VRGuideState.RIGHT)
            {
                _backBtn.gameObject.SetActive(true);
                _guideRight.SetActive(true);
                _nextBtn.GetComponentInChildren<Text>().text = Lang.Instance.FormatString("next_btn");
            }
            else
            {
                _backBtn.gameObject.SetActive(true);
                _guideMenu.SetActive(true);
                _nextBtn.GetComponentInChildren<Text>().text = Lang.Instance.FormatString("close_btn");
                isFinished = true;
            }

        }
    }
}
