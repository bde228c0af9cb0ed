/*
 * Event hub keyed by type, where each EventArgs subtype gets its own UnityEvent, created on the
 * first AddEvent for it. TriggerEvent invokes the listeners stored for the argument's type.
 * Listeners receive the argument as plain EventArgs and must cast it themselves.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System;

namespace ALLATRO.Nuwa
{
    /// <summary>
    /// 用Unity的带参数的Event实现的EventManager
    /// </summary>
    public class UnityEventManager
    {
        private class UnityEventArgs:UnityEvent<EventArgs> { }

        /// <summary>
        /// 获取单件实例，注意为了保单件唯一性，不要new UnityEventManager
        /// </summary>
        public static UnityEventManager GetInstance()
        {
            if (m_instance == null)
                m_instance = new UnityEventManager();
            return m_instance;
        }

        private static UnityEventManager m_instance = null;

        private Dictionary<Type, UnityEventArgs> m_UnityEventDic;

        private UnityEventManager()
        {
            m_UnityEventDic = new Dictionary<Type, UnityEventArgs>();
        }

        /// <summary>
        /// 事件监听添加
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="uEvent">事件</param>
        public void AddEvent<T>(UnityAction<EventArgs> uEvent) where T : EventArgs
        {
            Type type = typeof(T);
            if (m_UnityEventDic.ContainsKey(type))
            {
                m_UnityEventDic[type].AddListener(uEvent);
            }
            else
            {
                // The first listener for a type creates that type's UnityEvent here.
                m_UnityEventDic[type] = new UnityEventArgs();
                m_UnityEventDic[type].AddListener(uEvent);
            }
        }

        /// <summary>
        /// 触发绑定参数类型的事件
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="t">参数</param>
        public void TriggerEvent<T>(T t) where T : EventArgs
        {
            // The key is the compile-time T, not the runtime type of t, so a derived argument
            // passed through a base-typed variable reaches only the base type's listeners.
            Type type = typeof(T);
            // If no listener was ever added for T, the trigger is silently ignored.
            if (m_UnityEventDic.ContainsKey(type))
            {
                m_UnityEventDic[type].Invoke(t);
            }
        }

        /// <summary>
        /// 移除指定类型事件监听
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="uEvent">事件</param>
        public void RemoveEvent<T>(UnityAction<EventArgs> uEvent) where T : EventArgs
        {
            Type type = typeof(T);
            if (m_UnityEventDic.ContainsKey(type))
            {
                // The UnityEvent stays in the dictionary even after its last listener is removed,
                // so later adds reuse it.
                m_UnityEventDic[type].RemoveListener(uEvent);
            }
        }
    }
}
