/*
 * Keeps a list of UI windows under one root transform and shows only one of them at a time.
 * Opening a window hides the current one, activates the new one, records it once and reparents it
 * as the root's last child so it draws on top. Hiding a window removes it from the list and
 * reopens the last window still in the list. After each change, the root's Image is switched on or
 * off to follow the current window's hasModel flag.
 */
using System.Collections.Generic;
using Baidu.VR.Standard;
using UnityEngine;
using Baidu.VR.Zion.Global.Event.UI;
using Hotfix;
using Hotfix.Standard;

namespace Baidu.VR.Standard.UI
{
    public class WindowManager
    {
        private Transform _root;

        public WindowManager(Transform root)
        {
            _root = root;
        }

        /// <summary>
        /// Holds windows in the order they were first opened; reopening one does not move it, so
        /// HideWindow falls back to the last-added entry, e.g. open A, B, A, then hide A reopens B.
        /// </summary>
        private List<ZionBaseUI> m_Windows = new List<ZionBaseUI>();
        private ZionBaseUI m_currentWindow;
        public int WindowCount
        {
            get { return m_Windows.Count; }
        }

        public void CloseAll()
        {
            while (m_Windows.Count > 0)
            {
                m_Windows[0].gameObject.SetActive(false);
                m_Windows.RemoveAt(0);
            }
            m_currentWindow = null;
            OnWindowCountUpdate();
        }

        /// <summary>
        /// 展示一个窗体
        /// </summary>
        public void OpenWindow(ZionBaseUI window)
        {
            // Reopening the window that is already current returns at once, so it is not
            // reparented and the Image is not refreshed.
            if (window == null || m_currentWindow == window) return;

            if (m_currentWindow != null) m_currentWindow.gameObject.SetActive(false);
            if (m_Windows.Contains(window))
            {
                window.gameObject.SetActive(true);
            }
            else
            {
                window.gameObject.SetActive(true);
                m_Windows.Add(window);
            }
            m_currentWindow = window;
            OnWindowCountUpdate();
            //UI置顶
            window.transform.SetParent(_root, false);
            // Moving the window to the last sibling index makes it render above the root's other
            // children.
            window.transform.SetSiblingIndex(_root.childCount - 1);
        }

        /// <summary>
        /// 隐藏某个窗口
        /// </summary>
        public void HideWindow(ZionBaseUI window)
        {
            if (window == null) return;
            if(m_currentWindow == window)
            {
                m_currentWindow = null;
            }
            Debug.Log(DebugWrapper.identified + "hideWindow......." + window.name);
            window.gameObject.SetActive(false);
            if (m_Windows.Contains(window)) m_Windows.Remove(window);
            if (m_Windows.Count > 0)
            {
                // OpenWindow sets the fallback window as current before it refreshes the Image.
                OpenWindow(m_Windows[m_Windows.Count - 1]);
            }
            else
            {
                OnWindowCountUpdate();
            }
        }
        private void OnWindowCountUpdate()
        {
            // The root Image is only changed on these four platforms; on any other platform it is
            // left as it is.
            if ( DllMain.curPlatform == PlatformPath.ANDROID ||
                 DllMain.curPlatform == PlatformPath.IOS || 
                 DllMain.curPlatform == PlatformPath.WINDOWS || 
                 DllMain.curPlatform == PlatformPath.OSX)
            {
                if (_root.GetComponent<UnityEngine.UI.Image>() != null)
                {
                    if (m_Windows.Count > 0)
                    {
                        _root.GetComponent<UnityEngine.UI.Image>().enabled = m_currentWindow.hasModel;
                    }
                    else
                    {
                        _root.GetComponent<UnityEngine.UI.Image>().enabled = false;
                    }
                }
            }
        }
    }
}
