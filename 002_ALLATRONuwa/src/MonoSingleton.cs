using System;
using UnityEngine;

//======================================================================
//Mono类单例，需要继承
//======================================================================
namespace ALLATRO.Nuwa
{
    /// <summary>
    /// MonoBehaviour单例的基类
    /// </summary>
    /// <typeparam name="T">Class Type MonoSingleton`1 requires a constraint T : MonoSingleton`1</typeparam>
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        /// <summary>
        /// T Instance
        /// </summary>
        public static T Instance = null;

        /// <summary> 
        /// 在Awake()中给Instance赋值，已存在实例时销毁本组件
        /// </summary>
        protected virtual void Awake()
        {
            // The first component to wake keeps Instance. A later one removes only its own
            // component, and its GameObject stays.
            if (null != Instance)
            { Destroy(this); return; }

            Instance = this as T;
        }
    }
}
