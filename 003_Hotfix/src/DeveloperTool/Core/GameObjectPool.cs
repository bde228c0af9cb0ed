/*
 * Keeps clones of one prototype GameObject for reuse. Get pops a released clone or, when the stack
 * is empty, instantiates a new one marked to survive scene loads and counts it; either way the get
 * callback runs before the clone is returned. Release runs the release callback and pushes the
 * clone back, and the pool itself never activates or deactivates clones. countInactive is the
 * stack size and countActive is countAll minus it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Hotfix.DeveloperTool.Core
{
    class GameObjectPool
    {
        private readonly UnityAction<GameObject> m_ActionOnGet;
        private readonly UnityAction<GameObject> m_ActionOnRelease;

        //写入一个原型实例
        private readonly GameObject m_Go;

        private readonly Stack<GameObject> m_Stack = new Stack<GameObject>();

        public GameObjectPool(GameObject go, UnityAction<GameObject> actionOnGet, UnityAction<GameObject> actionOnRelease)
        {
            m_Go = go;
            m_ActionOnGet = actionOnGet;
            m_ActionOnRelease = actionOnRelease;
        }

        public int countAll { get; private set; }

        public int countActive { get { return countAll - countInactive; } }

        public int countInactive { get { return m_Stack.Count; } }

        public GameObject Get()
        {
            GameObject element;
            if (m_Stack.Count == 0)
            {
                //新出
                element = UnityEngine.Object.Instantiate(m_Go);
                UnityEngine.Object.DontDestroyOnLoad(element); // 跨场景不消失
                countAll++;
            }
            else
            {
                //仓库里有
                element = m_Stack.Pop();
            }

            //出去干活，回调抽象方法
            if (m_ActionOnGet != null)
                m_ActionOnGet(element);
            return element;
        }

        public void Release(GameObject element)
        {
            // Only the most recently released clone is compared, and after the log the element is
            // still pushed.
            if (m_Stack.Count > 0 && m_Stack.Peek() == element)
                Debug.LogError("Internal error. Trying to destroy object that is already released to pool.");

            //下班回家，回调抽象方法
            if (m_ActionOnRelease != null)
                m_ActionOnRelease(element);
            m_Stack.Push(element);
        }
    }
}
