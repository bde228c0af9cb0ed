using System;
using UnityEngine;

namespace Baidu.VR
{
    /// <summary>
    /// The shared instance of T, made on first use: a plain class is constructed, a component is
    /// found in the scene or put on a new DontDestroyOnLoad object. Dropped when the engine loop
    /// resets.
    /// </summary>
    public class Singleton<T> where T : class
    {
        static T instance;

        static Singleton() { PlayerLoop.OnReset += () => instance = null; }

        public static T Instance
        {
            get
            {
                if (instance == null || (instance is UnityEngine.Object o && o == null)) instance = Create();
                return instance;
            }
        }

        static T Create()
        {
            if (typeof(Component).IsAssignableFrom(typeof(T)))
            {
                var found = UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
                if (found != null) return found;
                var go = new GameObject(typeof(T).Name);
                UnityEngine.Object.DontDestroyOnLoad(go);
                return go.AddComponent(typeof(T)) as T;
            }
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }
}
