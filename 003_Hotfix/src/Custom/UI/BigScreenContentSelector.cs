/*
 * Lists big-screen contents as cloned buttons, filtered by type tabs and laid out in a grid; a
 * click tells the linked BigScreenPlayer to play that content index. InitBigScreenContentSelector
 * must run first to fetch the widgets and set inited. InitContents then rebuilds the buttons from
 * a content list, putting each into the all list and at most one type list, and shows the all tab.
 * OnDestroy removes listeners only once inited is set.
 */
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Hotfix.Core;
namespace Hotfix.Custom.UI
{
    /// <summary>
    /// 大屏内容选择器ui
    /// </summary>
    class BigScreenContentSelector : XRBehaviour
    {
        private Button allButton;
        private Button pptButton;
        private Button imageButton;
        private Button videoButton;
        private Button closeButton;
        private Button selectButton;
        /// <summary>
        /// Receives the clicked content's position in the list passed to InitContents.
        /// </summary>
        private BigScreenPlayer mainPlayer;

        /// <summary>
        /// 初始化大屏内容选择器ui
        /// </summary>
        public void InitBigScreenContentSelector( )
        {
            // Widgets come from BaseMono.ExtralDatas indexed by BSCSBUTTONTYPE, so that array must
            // follow the enum order.
            allButton = BaseMono.ExtralDatas[(int)BSCSBUTTONTYPE.ALL].parama.GetComponent<Button>();
            pptButton = BaseMono.ExtralDatas[(int)BSCSBUTTONTYPE.PPT].parama.GetComponent<Button>();
            imageButton = BaseMono.ExtralDatas[(int)BSCSBUTTONTYPE.IMG].parama.GetComponent<Button>();
            videoButton = BaseMono.ExtralDatas[(int)BSCSBUTTONTYPE.VIDEO].parama.GetComponent<Button>();
            closeButton = BaseMono.ExtralDatas[(int)BSCSBUTTONTYPE.CLOSE].parama.GetComponent<Button>();
            selectButton = BaseMono.ExtralDatas[(int)BSCSBUTTONTYPE.SELECT].parama.GetComponent<Button>();
            mainPlayer = BaseMono.ExtralDatas[(int)BSCSBUTTONTYPE.MAINPLAYER].parama.GetXRComponent<BigScreenPlayer>();
            allButton.onClick.AddListener(OnAllButtonClick);
            pptButton.onClick.AddListener(OnPptButtonClick);
            imageButton.onClick.AddListener(OnImageButtonClick);
            videoButton.onClick.AddListener(OnVideoButtonClick);
            closeButton.onClick.AddListener(OnCloseButtonClick);
            // selectButton only serves as the template for clones, and stays hidden except while
            // InitContents clones it.
            selectButton.gameObject.SetActive(false);
            inited = true;
        }

        public override void OnDestroy( )
        {
            // Without this guard, a destroy before init would touch button fields that are still
            // null.
            if (!inited) return;
            allButton.onClick.RemoveListener(OnAllButtonClick);
            pptButton.onClick.RemoveListener(OnPptButtonClick);
            imageButton.onClick.RemoveListener(OnImageButtonClick);
            videoButton.onClick.RemoveListener(OnVideoButtonClick);
            closeButton.onClick.RemoveListener(OnCloseButtonClick);
            foreach (var bt in allButtons)
            {
                bt.onClick.RemoveAllListeners();
            }
        }
        /// <summary>
        /// 初始化选择按钮
        /// </summary>
        /// <param name="contentList"> 展示内容列表</param>
        public void InitContents(List<NetworkBigScreen.ScreenContent> contentList)
        {
            // Clones copy the template's active state, so activating it first makes each clone
            // start active.
            selectButton.gameObject.SetActive(true);
            // Buttons from an earlier call are destroyed, so that only the new set is shown.
            foreach (var bt in allButtons)
            {
                UnityEngine.Object.Destroy(bt.gameObject);
            }
            allButtons.Clear();
            pptButtons.Clear();
            imageButtons.Clear();
            videoButtons.Clear();
            for (int i = 0; i < contentList.Count; i++)
            {
                // Clones share the template's parent, so their local positions are offsets from
                // the template's.
                var newItem = UnityEngine.Object.Instantiate(selectButton.gameObject, selectButton.transform.parent);
                newItem.GetComponentInChildren<Text>(true).text = contentList[i].name;
                var newButton = newItem.GetComponent<Button>();
                // A lambda capturing the for-loop variable i would see its final value, so each
                // button gets its own copy.
                int tempIndex = i;
                newButton.onClick.AddListener(()=> { OnSelectButtonClick(tempIndex); });
                // Content types not listed here appear only under the all tab.
                switch (contentList[i].type)
                {
                    case NetworkBigScreen.ScreenContentType.STATIC_PPT:
                    case NetworkBigScreen.ScreenContentType.DYNAMIC_PPT:
                        pptButtons.Add(newButton);
                        break;
                    case NetworkBigScreen.ScreenContentType.IMAGE:
                        imageButtons.Add(newButton);
                        break;
                    case NetworkBigScreen.ScreenContentType.VIDEO:
                        videoButtons.Add(newButton);
                        break;
                }
                allButtons.Add(newButton);
            }
            selectButton.gameObject.SetActive(false);
            // Opens on the all tab, which also lays out the new buttons.
            OnAllButtonClick();
        }

        /// <summary>
        /// 按row7的形式给按钮排序
        /// </summary>
        /// <param name="buttons">需要排列的按钮</param>
        private void OrderSelectButtons(List<Button> buttons)
        {
            // Hides every button so those outside the chosen list disappear. Then it places the
            // chosen ones row by row from the template position; for example, index 4 gives column
            // 4 % 3 = 1 and row 4 / 3 = 1, an offset of (600, -400).
            foreach (var bt in allButtons)
            {
                bt.gameObject.SetActive(false);
            }
            for (int i = 0; i < buttons.Count; i++)
            {
                var xRow = i % SELECT_BTN_Y_ROW_COUNT;
                var yRow = i / SELECT_BTN_Y_ROW_COUNT;
                buttons[i].transform.localPosition = selectButton.transform.localPosition + new Vector3(SELECT_BTN_X_OFFSET *xRow, SELECT_BTN_Y_OFFSET * yRow, 0);
                buttons[i].gameObject.SetActive(true);
            }
        }
        private void OnAllButtonClick()
        {
            OrderSelectButtons(allButtons);
        }
        private void OnPptButtonClick()
        {
            OrderSelectButtons(pptButtons);
        }
        private void OnImageButtonClick()
        {
            OrderSelectButtons(imageButtons);
        }
        private void OnVideoButtonClick()
        {
            OrderSelectButtons(videoButtons);
        }
        /// <summary>
        /// 关闭界面
        /// </summary>
        private void OnCloseButtonClick()
        {
            // Only hides the panel; the buttons and listeners stay for when it is shown again.
            BaseMono.gameObject.SetActive(false);
        }
        /// <summary>
        /// 点击选择按钮
        /// </summary>
        /// <param name="index">第几个选择按钮</param>
        private void OnSelectButtonClick(int index)
        {
            mainPlayer.PlayContent(index);
        }

        private List<Button> pptButtons = new List<UnityEngine.UI.Button>();
        private List<Button> imageButtons = new List<UnityEngine.UI.Button>();
        private List<Button> videoButtons = new List<UnityEngine.UI.Button>();
        private List<Button> allButtons = new List<UnityEngine.UI.Button>();
        private const float SELECT_BTN_X_OFFSET = 600;
        private const float SELECT_BTN_Y_OFFSET = -400;
        /// <summary>
        /// Number of buttons per row: a row fills rightward by the X offset, then wraps downward by
        /// the Y offset.
        /// </summary>
        private const int SELECT_BTN_Y_ROW_COUNT = 3;//每排几个

        bool inited;

        /// <summary>
        /// Values index ExtralDatas slots, from ALL at 0 to MAINPLAYER at 6, so the order must not
        /// change.
        /// </summary>
        enum BSCSBUTTONTYPE
        {
            ALL,
            PPT,
            IMG,
            VIDEO,
            CLOSE,
            SELECT,
            MAINPLAYER,
        }
        
    }
}
