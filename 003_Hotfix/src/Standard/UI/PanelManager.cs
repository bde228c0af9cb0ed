/*
 * Keeps ZionBaseUI panels in open order under one root transform. OpenPanel moves a panel to the
 * end of the list, activates it and draws it last under the root. BackPanel closes only the
 * current panel and reopens the one before it. CloseAll hides every tracked panel and empties the
 * list. Each panel appears in the list at most once.
 */
using Baidu.VR.Zion.Global.Event.UI;
using System.Collections.Generic;
using UnityEngine;

namespace Hotfix.Standard.UI
{
    public class PanelManager
    {
        /// <summary>
        /// The last entry is the most recently opened panel; BackPanel relies on this to find the
        /// one to reopen.
        /// </summary>
        private List<ZionBaseUI> m_Panels = new List<ZionBaseUI>();
        private Transform _root;
        private ZionBaseUI m_currentPanel;

        public PanelManager(Transform root)
        {
            _root = root;
        }

        /// <summary>
        /// UI显示的数量
        /// </summary>
        public int PanelCount
        {
            get { return m_Panels.Count; }
        }

        /// <summary>
        /// 关闭所有UI显示
        /// </summary>
        public void CloseAll()
        {
            while (m_Panels.Count > 0)
            {
                m_Panels[0].gameObject.SetActive(false);
                m_Panels.RemoveAt(0);
            }
            // Panels are deactivated, not destroyed, and stay parented under the root.
            m_currentPanel = null;
        }

        /// <summary>
        /// 放到现实界面的前面
        /// </summary>
        /// <param name="panel"></param>
        public void OpenPanel(ZionBaseUI panel)
        {
            // Reopening the current panel is a no-op, so its list position and sibling order stay
            // as they are.
            if (panel == null || m_currentPanel == panel)
            {
                return;
            }

            // Removing before adding keeps each panel unique and moves it to the top; for example,
            // [A,B,C] after OpenPanel(A) becomes [B,C,A].
            if (m_Panels.Contains(panel))
            {
                m_Panels.Remove(panel);
            }

            m_currentPanel = panel;
            m_Panels.Add(panel);

            panel.gameObject.SetActive(true);
            panel.transform.SetParent(_root, false);
            // The last sibling is drawn over its siblings in the UI, so the opened panel appears
            // in front.
            panel.transform.SetSiblingIndex(_root.childCount - 1);
        }

        /// <summary>
        /// 返回到下一个界面
        /// </summary>
        /// <param name="panel"></param>
        public void BackPanel(ZionBaseUI panel)
        {
            if (panel == null)
            {
                return;
            }
            if (m_currentPanel != panel)
            {
                return;
            }
            // The current panel is cleared before OpenPanel runs, so the equality check there does
            // not skip the reopen; for example, [A,B,C] with BackPanel(C) gives [A,B], and then B
            // is opened again.
            m_currentPanel = null;
            panel.gameObject.SetActive(false);
            if (m_Panels.Contains(panel))
            {
                m_Panels.Remove(panel);
            }
            if (m_Panels.Count > 0)
            {
                OpenPanel(m_Panels[m_Panels.Count - 1]);
            }
        }
    }
}
