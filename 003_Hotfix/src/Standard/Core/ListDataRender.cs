/*
 * Keeps a ZData list and a row of cloned item GameObjects under BaseMono.transform in step, and
 * tracks which rows are selected. setData rebuilds every child from itemClass, while AddItem,
 * DeleteItem and UpdateItem change a single row and its data entry. UI click events come in
 * through OnUIEventListener and go on to SetSelectedItem. ItemList and SelectedIndexs are lazy
 * caches, rebuilt from the ItemBase components when null, so RemoveAllChild and an inactive
 * AddItem reset them rather than patching them. The item prefab, selection mode and maximum are
 * copied in Awake from a ListDataRenderPersistence on the same object.
 */
using System.Collections.Generic;
using UnityEngine;
using Hotfix.Standard.UI;
using Hotfix.Core;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;

namespace Hotfix.Standard.Core
{

    public class ListDataRender : XRBehaviour
    {
        /// <summary>
        /// Limits selections in Multiple mode only; Awake overwrites this default from the
        /// persistence component.
        /// </summary>
        public int maxSelected = 99999;
        /// <summary>
        /// Event type string that OnUIEventListener treats as a click.
        /// </summary>
        private string UIClick = "Click";
        public GameObject itemClass;
        public SelectedType selectedType;
        private RectTransform ParentRect;
        /// <summary>
        /// Null means the list is rescanned on the next ItemList access; when built by ItemInit or
        /// AddItem, its positions match the m_data indexes.
        /// </summary>
        private List<GameObject> _itemList;
        /// <summary>
        /// Positions of the selected rows; DeleteItem shifts these positions so they stay aligned
        /// after a removal.
        /// </summary>
        private List<int> _selectedIndexList;
        private ZData m_data;
        // 监听事件
        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            // Returns false after handling a click and true for every other event type.
            if (EventType == UIClick)
            {
                SetSelectedItem(go);
                return false;
            }
            return true;
        }

        public List<GameObject> ItemList
        {
            get
            {
                // Built from direct children only, in sibling order, keeping just those that have
                // an ItemBase.
                if (_itemList == null)
                {
                    Transform baseTransform = BaseMono.transform;
                    _itemList = new List<GameObject>();
                    for (int i = 0, count = baseTransform.childCount; i < count; i++)
                    {
                        Transform item = baseTransform.GetChild(i);
                        if (item.GetXRComponent<ItemBase>() != null)
                        {
                            _itemList.Add(item.gameObject);
                        }
                    }
                }
                return _itemList;
            }
        }

        public List<int> SelectedIndexs
        {
            get
            {
                // Built once from the selected flags of the ItemBase components found under
                // BaseMono; after that, SetSelectedItem and DeleteItem update this list directly.
                if (_selectedIndexList == null)
                {
                    var items = BaseMono.transform.GetXRComponents<ItemBase>();
                    _selectedIndexList = new List<int>();
                    for (int i = 0; i < items.Length; i++)
                    {
                        if (items[i].selected)
                        {
                            _selectedIndexList.Add(i);
                        }
                    }
                }
                return _selectedIndexList;
            }
        }

        public override void Awake()
        {
            // The public fields are overwritten from the persistence component, so any values set
            // on this instance before Awake are lost.
            ParentRect = BaseMono.transform.GetComponent<RectTransform>();
            ListDataRenderPersistence persistence = BaseMono.transform.GetComponent<ListDataRenderPersistence>();
            itemClass = persistence.itemClass;
            selectedType = persistence.selectedType;
            maxSelected = persistence.maxSelected;

        }

        /**
         * List处理数据
         */
        public void setData(ZData data)
        {
            // Replaces the whole list: ItemInit destroys every existing child and clears the
            // selection before cloning new rows.
            m_data = data;
            ItemInit();
        }

        //获取List的数据
        public object getData()
        {
            return m_data;
        }


        /**
         *  获取指定位置的Item
         */
        public GameObject GetItem(int index)
        {
            // Out-of-range indexes, including -1, return null instead of throwing; GetItem's
            // callers use this as their bounds check.
            if (index >= 0 && index < ItemList.Count)
            {
                var item = ItemList[index];
                return item;
            }

            return null;
        }

        /**
         *  增加项
         *  index 增加项的位置
         */
        public void AddItem(ZData data, int index = -1)
        {
            // Creates the container on demand so AddItem works before any setData.
            if (m_data == null)
            {
                m_data = new ZData();
            }

            GameObject clone = GameObject.Instantiate(itemClass);
            clone.GetXRComponent<ItemBase>().data = data;
            // When active, the cached list is patched in place; otherwise the cache is dropped so
            // the next ItemList access rescans the children.
            if (BaseMono.isActiveAndEnabled)
            {
                if (index == -1)
                {
                    ItemList.Add(clone);
                }
                else
                {
                    ItemList.Insert(index, clone);
                }
            }
            else
            {
                _itemList = null;
            }
            // Passing false keeps the prefab's local layout instead of preserving its world
            // position.
            clone.transform.SetParent(BaseMono.transform, false);

            // -1 appends; any other index inserts at that position in the data, the cache and the
            // sibling order alike, e.g. 0 puts the new row first everywhere; an index above the
            // current count throws from List.Insert.
            if (index == -1)
            {
                m_data.Add(data);
            }
            else
            {
                m_data.AddToIndex(data, index);
                clone.transform.SetSiblingIndex(index);
            }
        }

        public void DeleteItem(ZData item)
        {
            // Matches by reference, because ZData does not override Equals; a data object that is
            // not in the list is ignored.
            int index = m_data.IndexOf(item);
            if (index != -1)
            {
                DeleteItem(index);
            }
        }

        /**
         *  删除项
         */
        public void DeleteItem(int Index)
        {
            var item = GetItem(Index);
            if (item == null)
            {
                return;
            }

            // The cache and m_data lose the same index so they stay aligned; SetParent(null) takes
            // the row out of the children at once, because Destroy only takes effect later in the
            // frame.
            ItemList.RemoveAt(Index);
            item.transform.SetParent(null);

            m_data.RemoveAtIndex(Index);
            // The value equal to Index is removed; indexes above it are shifted down by one.
            if (_selectedIndexList != null)
            {
                _selectedIndexList.Remove(Index);
                // E.g. selections [1, 4] become [1, 3] after deleting row 2, and [1, 4] becomes
                // [1] after deleting row 4.
                for (int i = 0; i < _selectedIndexList.Count; i++)
                {
                    if (_selectedIndexList[i] > Index)
                    {
                        _selectedIndexList[i]--;
                    }
                }
            }

            if (item != null)
            {
                GameObject.Destroy(item);
            }
        }

        /**
         *  更新项
         */
        public void UpdateItem(int Index, ZData data)
        {
            var item = GetItem(Index);
            if (item == null)
            {
                return;
            }

            // Only the item's data changes; m_data keeps its old entry at that index.
            item.GetXRComponent<ItemBase>().data = data;

        }

        /**
         *  设置选中项
         */
        public void SetSelectedItem(GameObject go)
        {
            var itemBase = go.GetXRComponent<ItemBase>();
            if (itemBase == null)
            {
                return;
            }
            // Single mode: clicking a row that is already selected does nothing, so a click cannot
            // clear the selection.
            if (selectedType == SelectedType.Single)//如果是单选
            {
                if (!itemBase.selected)
                {
                    if (SelectedIndexs.Count > 0)
                    {
                        // The previous row is unflagged and its slot is overwritten with the
                        // clicked row's position, so the list never holds more than one entry.
                        int indexed = SelectedIndexs[0];
                        ItemList[indexed].GetXRComponent<ItemBase>().selected = false;
                        SelectedIndexs[0] = ItemList.IndexOf(go);
                    }
                    else
                    {
                        int index = ItemList.IndexOf(go);
                        SelectedIndexs.Add(index);

                    }
                    itemBase.selected = true;

                }
            }
            else if (selectedType == SelectedType.Multiple)//如果是多选
            {
                // Multiple mode toggles the row: a selected row is removed, and an unselected row
                // is added only while fewer than maxSelected are selected, e.g. with maxSelected 2
                // a third click is ignored.
                if (itemBase.selected)
                {
                    itemBase.selected = false;
                    int index = ItemList.IndexOf(go);
                    SelectedIndexs.Remove(index);
                }
                else
                {
                    if (SelectedIndexs.Count < maxSelected)
                    {
                        itemBase.selected = true;
                        int index = ItemList.IndexOf(go);
                        SelectedIndexs.Add(index);
                    }
                }

            }
            else if (selectedType == SelectedType.None)//不需要选择
            {

            }
        }


        /**
         *  List 的列表初始化
         */
        private void ItemInit()
        {
            // RemoveAllChild also clears the selection cache, so no selection survives setData.
            RemoveAllChild();
            _itemList = null;
            // With no prefab or no data, the list stays empty and the cache stays null.
            if (itemClass == null || m_data == null)
            {
                return;
            }
            _itemList = new List<GameObject>();
            for (int i = 0; i < m_data.Count; i++)
            {
                GameObject clone = GameObject.Instantiate(itemClass);
                _itemList.Add(clone);
                var itemBase = clone.GetXRComponent<ItemBase>();
                var itemClone = clone.GetXRComponent<ItemBase>();
                if (itemClone != null)
                {
                    // The index is assigned only here, from the data position; AddItem and
                    // DeleteItem do not set or renumber it.
                    itemClone.index = i;
                }
                itemBase.data = m_data[i];
                clone.transform.SetParent(BaseMono.transform, false);
            }
        }

        /**
         * 释放所有的子对象
         */
        public void RemoveAllChild()
        {
            Transform parent = BaseMono.transform;
            // Always takes child 0, detaching it before destroying it, so childCount drops on each
            // pass and the loop ends; DestroyImmediate removes the children before ItemInit adds
            // new clones.
            while (parent.childCount > 0)
            {
                Transform transform = parent.GetChild(0);
                transform.SetParent(null);
                UnityEngine.Object.DestroyImmediate(transform.gameObject);
            }
            _itemList = null;
            _selectedIndexList = null;
        }

    }
}
