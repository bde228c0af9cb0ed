/*
 * Adds to ItemObjectManager a second array of ToggleItem wrappers, indexed like the GameObjects.
 * It joins each toggle to the parent's ToggleGroup and resizes the parent RectTransform to fit its
 * GridLayoutGroup. SetParent(RectTransform, action) and SetItemLenght must run before ShowItem.
 * ShowItem creates, shows or hides slots, then calls SetGrid.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
//according to Excel Modifer

//======================================================================
//Toggle的管理
//======================================================================
namespace ALLATRO.Nuwa
{
    /// <summary>
    /// Toggle管理基类,相当于ReusableItem
    /// </summary>
    public abstract class ToggleItemManager<T, R> : ItemObjectManager<T> where T : ToggleItemManager<T, R> where R : ToggleItem
    {

        /// <summary>
        /// 父节点
        /// </summary>
        protected RectTransform m_parent = null;
        /// <summary>
        /// 网格
        /// </summary>
        protected GridLayoutGroup m_grid = null;
        /// <summary>
        /// Toggle组
        /// </summary>
        protected ToggleGroup m_group = null;
        ///点击事件
        protected UnityAction<bool> m_itemAction = null;
        /// <summary>
        /// 当前所有的节点引用
        /// </summary>
        protected R[] m_allItemObj = null;

        protected ToggleItemManager(int count) : base(count)
        {

        }
        /// <summary>
        /// 设置父节点
        /// </summary>
        /// <param name="parent"></param>
        public override void SetParent(Transform parent)
        {
            base.SetParent(parent);
            // These may be null if the parent lacks the components; SetGrid uses m_grid without
            // checking.
            m_grid = parent.GetComponent<GridLayoutGroup>();
            m_group = parent.GetComponent<ToggleGroup>();
        }
        /// <summary>
        /// 设置父节点
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="action"></param>
        public virtual void SetParent(RectTransform parent, UnityAction<bool> action)
        {
            m_parent = parent;
            // The action is stored after parenting; CreateObject reads m_itemAction when an item
            // is built, so items built earlier keep the callback they got then.
            SetParent(parent);
            m_itemAction = action;
        }

        /// <summary>
        /// 设置Item数量
        /// </summary>
        public override void SetItemLenght(int lenght)
        {
            base.SetItemLenght(lenght);
            if (m_allItemObj == null)
            {
                m_allItemObj = new R[lenght];
            }
            else
            {
                if (m_allItemObj.Length < lenght)
                {
                    R[] allItemObj = new R[lenght];
                    Array.Copy(m_allItemObj, allItemObj, m_allItemObj.Length);
                    m_allItemObj = allItemObj;
                }
            }
        }

        protected virtual Toggle CreateItem(GameObject obj, int index)
        {
            Toggle toggle = obj.GetComponent<Toggle>();
            toggle.group = m_group;
            return toggle;
        }

        /// <summary>
        /// 生成Item对象
        /// </summary>
        /// <param name="index"></param>
        protected override GameObject CreateObject(int index)
        {
            var v = base.CreateObject(index);
            // R must have a public constructor taking (Toggle, int, UnityAction<bool>), or
            // Activator.CreateInstance throws MissingMethodException.
            m_allItemObj[index] = (R)Activator.CreateInstance(typeof(R), CreateItem(v, index), index, m_itemAction);
            return v;
        }

        /// <summary>
        /// 展示Item对象
        /// </summary>
        protected override void Item(int index)
        {
            base.Item(index);
        }

        protected virtual void SetGrid(int childCount)
        {
            //按照约束类型 确定列数或者行数
            int constraintCount = m_grid.constraintCount;
            //计算行数或者列数，+constraintCount - 1是为了如果Item有4个，Count为3，返回结果应该为2
            int lineOrCount = (childCount + constraintCount - 1) / constraintCount;
            float value;
            RectTransform.Axis axis;
            switch (m_grid.constraint)
            {
                // Flexible and any other constraint only log a warning and leave the parent's size
                // unchanged.
                case GridLayoutGroup.Constraint.Flexible:
                    Debug.LogWarning(m_grid.name + "的约束为：Flexibl！");
                    return;
                case GridLayoutGroup.Constraint.FixedColumnCount:
                    // With a fixed column count, the parent's height grows; e.g. 7 items, 3
                    // columns, cell height 100, spacing 10, padding 5+5 gives 3 rows and 300+20+10
                    // = 330.
                    value = lineOrCount * m_grid.cellSize.y;
                    value += (lineOrCount - 1) * m_grid.spacing.y;
                    value += m_grid.padding.top + m_grid.padding.bottom;
                    axis = RectTransform.Axis.Vertical;
                    break;
                case GridLayoutGroup.Constraint.FixedRowCount:
                    value = lineOrCount * m_grid.cellSize.x;
                    value += (lineOrCount - 1) * m_grid.spacing.x;
                    value += m_grid.padding.left + m_grid.padding.right;
                    axis = RectTransform.Axis.Horizontal;
                    break;
                default:
                    Debug.LogWarning(m_grid.name + "的约束为：Flexibl！");
                    return;
            }

            m_parent.SetSizeWithCurrentAnchors(axis, value);
        }
        /// <summary>
        /// 展示Item List集合
        /// </summary>
        public override void ShowItem(int length)
        {
            // The loop covers the larger of the previous and new counts; e.g. previous 5 and new 3
            // refreshes slots 0 to 2 and hides 3 and 4.
            int maxCount = m_count >= length ? m_count : length;
            for (int i = 0; i < maxCount; i++)
            {
                if (i < length)
                {
                    // Slots below the previous m_count count as already visible and are only
                    // refreshed through Item.
                    if (i >= m_count)
                    {
                        // A missing slot is created, and an existing one is reactivated; both
                        // arrays must already hold at least length slots.
                        if (m_allItemObj[i] == null) CreateObject(i);
                        else m_allItemObj[i].SetActive(true);
                    }
                    Item(i);
                }
                else
                {
                    m_allItemObj[i].SetActive(false);
                }
            }
            // The new count becomes the baseline for the next call and sets the grid size.
            m_count = length;
            SetGrid(m_count);
        }

    }
}
