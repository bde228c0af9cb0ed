/*
 * Keeps a stack of inactive copies of one template GameObject, so callers reuse instances instead
 * of instantiating a new one each time. Get pops a stored copy, or instantiates a new one that
 * persists across scene loads, and then runs the get callback. Release runs the release callback
 * and pushes the instance back onto the stack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Hotfix.Core
{
    //对象池
    class GameObjectPool
    {
        readonly Stack<GameObject> m_Stack = new Stack<GameObject>();
        readonly UnityAction<GameObject> m_ActionOnGet;
        readonly UnityAction<GameObject> m_ActionOnRelease;
        readonly GameObject m_Go;

        /// <summary>
        /// Counts only the instances this pool has instantiated; it is never decremented.
        /// </summary>
        public int countAll { get; private set; }

        /// <summary>
        /// Derived value: for example, with 5 instances created and 2 on the stack, 5 - 2 gives 3
        /// active.
        /// </summary>
        public int countActive { get { return countAll - countInactive; } }

        public int countInactive { get { return m_Stack.Count; } }

        public GameObjectPool(GameObject go, UnityAction<GameObject> actionOnGet, UnityAction<GameObject> actionOnRelease)
        {
            m_Go = go;
            m_ActionOnGet = actionOnGet;
            m_ActionOnRelease = actionOnRelease;
        }

        public GameObject Get()
        {
            GameObject element;
            if (m_Stack.Count == 0)
            {
                element = UnityEngine.Object.Instantiate(m_Go) as GameObject;
                UnityEngine.Object.DontDestroyOnLoad(element);
                countAll++;
            }
            else
            {
                element = m_Stack.Pop();
            }
            if (m_ActionOnGet != null)
            {
                m_ActionOnGet(element);
            }

            return element;
        }

        public void Release(GameObject element)
        {
            // The check compares only against the top of the stack. After the log, the release
            // callback and the push still run.
            if (m_Stack.Count > 0 && m_Stack.Peek() == element)
            {
                Debug.LogError("Internal error. Trying to destroy object that is already released to pool.");
            }
            if (m_ActionOnRelease != null)
            {
                m_ActionOnRelease(element);
            }

            m_Stack.Push(element);
        }
    }
}
