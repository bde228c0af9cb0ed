/*
 * Base for singletons that instantiate prefab copies under one parent and keep them in an array by
 * index. SetParent stores the parent, and SetItemLenght sizes the array. CreateObject copies
 * m_prefab into a given slot, so the parent, the array size and m_prefab must all be set before it
 * runs. Subclasses decide which slots to show in ShowItem.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

//======================================================================
//指定对象的管理
//======================================================================
namespace ALLATRO.Nuwa
{
    /// <summary>
    /// 指定对象的管理基类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class ItemObjectManager<T> : InnerClassSingleton<T> where T : ItemObjectManager<T>
    {
        /// <summary>
        /// 指定对象数量
        /// </summary>
        protected int m_count;
        /// <summary>
        /// 当前对象
        /// </summary>
        protected GameObject m_prefab = null;
        /// <summary>
        /// Parent of the created copies; if it is null, SetParent puts them at the scene root.
        /// </summary>
        protected Transform au = null;
        protected GameObject[] m_allItem = null;
        protected ItemObjectManager(int count)
        {
            m_count = count;
        }
        /// <summary>
        /// 设置父节点
        /// </summary>
        /// <param name="parent"></param>
        public virtual void SetParent(Transform parent)
        {
            au = parent;
        }
        /// <summary>
        /// 设置Item数量
        /// </summary>
        public virtual void SetItemLenght(int lenght)
        {
            // The array only grows, keeping existing entries; e.g. length 5 and then 3 keeps 5
            // slots.
            if (m_allItem == null)
            {
                m_allItem = new GameObject[lenght];
            }
            else
            {
                if (m_allItem.Length < lenght)
                {
                    GameObject[] allItem = new GameObject[lenght];
                    Array.Copy(m_allItem, allItem, m_allItem.Length);
                    m_allItem = allItem;
                }
            }
        }

        /// <summary>
        /// 生成Item对象
        /// </summary>
        /// <param name="index"></param>
        protected virtual GameObject CreateObject(int index)
        {
            // Instantiate throws ArgumentException when m_prefab is null.
            GameObject obj = GameObject.Instantiate(m_prefab);
            // After parenting, local position and scale are reset, so the copy sits at the
            // parent's origin with unit scale.
            obj.transform.SetParent(au);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            obj.SetActive(true);
            // index must be below the length given to SetItemLenght, or the array store throws
            // IndexOutOfRangeException.
            m_allItem[index] = obj;
            return obj;
        }
        /// <summary>
        /// 展示
        /// </summary>
        /// <param name="index"></param>
        protected virtual void Item(int index)
        {
        }
        /// <summary>
        /// 展示
        /// </summary>
        /// <param name="length"></param>
        public abstract void ShowItem(int length);
    }
}
