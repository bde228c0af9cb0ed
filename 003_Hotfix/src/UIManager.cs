using System.Collections.Generic;
using Hotfix.Standard;
using UnityEngine;

namespace Hotfix
{
    /// <summary>
    /// Panels that register themselves by name (MainUIPanel, InviteCodePanel) so other code can find,
    /// show and hide them in place (the canvas's panel stack keeps its order: the camera panel shows the
    /// HUD again and then closes itself). A destroyed panel reads as null.
    /// </summary>
    public class UIManager
    {
        static UIManager _instance;

        readonly Dictionary<string, GameObject> panels = new Dictionary<string, GameObject>();

        public static UIManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new UIManager();
                }
                return _instance;
            }
        }

        public void AddPanel(string name, GameObject panel)
        {
            panels[name] = panel;
        }

        public GameObject GetPanel(string name)
        {
            panels.TryGetValue(name, out GameObject panel);
            return panel != null ? panel : null;
        }

        public void OpenPanel(string name)
        {
            GameObject panel = GetPanel(name);
            if (panel != null)
            {
                panel.SetActive(true);
            }
        }

        public void ClosePanel(string name)
        {
            GameObject panel = GetPanel(name);
            if (panel != null)
            {
                panel.SetActive(false);
            }
        }
    }
}
