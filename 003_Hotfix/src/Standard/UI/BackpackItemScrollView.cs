using System.Collections.Generic;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Hotfix.Core;
using Hotfix.Standard.Core;
using UnityEngine;

namespace Hotfix.Standard.UI
{
    /// <summary>
    /// The item list of one backpack tab, made by BackpackUI from the tab's BackpackTypeConfig.
    /// ExtralDatas: 0 the list content, which carries the ListDataRender of ItemGame cells.
    /// </summary>
    class BackpackItemScrollView : ItemBase
    {
        public Transform content;
        public ListDataRender backpackItems;
        private BackpackUI backpackUI;
        private string _name;

        public override void Awake()
        {
            content = BaseMono.ExtralDatas[0].parama;
            backpackItems = content.GetXRComponent<ListDataRender>();
        }

        public override void SetData(ZData data)
        {
            base.SetData(data);
            _name = ((BackpackTypeConfig)data).ItemName;
        }

        public void SetBackpackUI(BackpackUI backpackUI)
        {
            this.backpackUI = backpackUI;
        }

        /// <summary>
        /// Shows the items (PackItemZData); the list is shared, so using an item up removes it here too.
        /// </summary>
        public void CreateItem(List<ZData> items)
        {
            backpackItems.setData(new ZData(items));
            foreach (GameObject item in backpackItems.ItemList)
            {
                item.GetXRComponent<ItemGame>().SetBackpackUI(backpackUI, _name);
            }
        }

        /// <summary>
        /// Orders the shown items by static id, the order of the item config.
        /// </summary>
        public void Sort()
        {
            List<ItemGame> items = new List<ItemGame>();
            foreach (Transform child in content)
            {
                items.Add(child.GetXRComponent<ItemGame>());
            }
            items.Sort((a, b) => a.packItemZData.nStaticId.CompareTo(b.packItemZData.nStaticId));
            for (int i = 0; i < items.Count; i++)
            {
                items[i].BaseMono.transform.SetSiblingIndex(i);
            }
        }
    }
}
