using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Hotfix.Standard.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix.Standard.UI
{
    /// <summary>
    /// One backpack tab, made by BackpackUI from a BackpackTypeConfig (ItemType is the tab index):
    /// selecting it shows its item list, and the read marker is up while the tab holds unseen items.
    /// ExtralDatas: 0 label Text, 1 read marker.
    /// </summary>
    class BackpackToggle : ItemBase
    {
        public Text lable;
        public GameObject read;
        public string _name;
        private BackpackUI backpackUI;
        private BackpackTypeConfig config;
        private int unread;

        public override void Awake()
        {
            lable = BaseMono.ExtralDatas[0].parama.GetComponent<Text>();
            read = BaseMono.ExtralDatas[1].parama.gameObject;
        }

        public override void SetData(ZData data)
        {
            base.SetData(data);
            config = (BackpackTypeConfig)data;
            _name = config.ItemName;
            lable.text = _name;
        }

        public void SetBackpackUI(BackpackUI backpackUI)
        {
            this.backpackUI = backpackUI;
            SetTogLabel();
        }

        public override void SetSelected(bool selected)
        {
            base.SetSelected(selected);
            if (selected && backpackUI != null)
            {
                foreach (var tab in backpackUI.BackpackToggleData.Values)
                {
                    tab.backpackItemScrollView.BaseMono.gameObject.SetActive(tab.backpackToggle == this);
                    if (tab.backpackToggle == this)
                    {
                        backpackUI.None.SetActive(tab.backpackItemScrollView.content.childCount == 0);
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the tab from its items, after an item was used up.
        /// </summary>
        public void SetTogLabel()
        {
            lable.text = _name;
            unread = 0;
            ZData items = BackpackDataManager.Instance.GetPackageList(config.ItemType);
            for (int i = 0; items != null && i < items.Count; i++)
            {
                if (!((PackItemZData)items[i]).nNew)
                {
                    unread++;
                }
            }
            SetTogRead(0);
        }

        /// <summary>
        /// Changes the count of unseen items by change (-1 when one is seen).
        /// </summary>
        public void SetTogRead(int change)
        {
            unread = Mathf.Max(0, unread + change);
            read.SetActive(unread > 0);
        }
    }
}
