/*
 * Loads assets of one type from Resources and caches them by name, loading each one on its first
 * Get.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ALLATRO.Nuwa
{
    /// <summary>
    /// 用于管理Resouces这个文件夹下的物体
    /// </summary>
    public abstract class ResourcesManager<T> : IPathLoad, IGetObject<T> where T : UnityEngine.Object
    {
        protected string m_path;
        protected Dictionary<string, T> m_dic = null;
        protected ResourcesManager()
        {
            m_dic = new Dictionary<string, T>();
        }

        public virtual bool LoadAndAdd(string name)
        {
            if (null == name)
            {
                return false;
            }
            else
            {
                // Plain concatenation, so m_path needs its trailing slash: "Prefab/" plus "Cube"
                // gives "Prefab/Cube".
                string path = m_path + name;

                T obj = Resources.Load<T>(path);
                if (null == obj)
                {
                    Debug.LogWarning("未找到“" + name + "”对应的物体。");
                    return false;
                }

                // Failed loads are not cached, so each later Get for that name tries Resources
                // again.
                m_dic[name] = obj;
                return true;
            }
        }

        public virtual T Get(string name)
        {
            // A null name fails in LoadAndAdd, so Get returns null.
            if (null == name || !m_dic.ContainsKey(name))
            {
                if (!LoadAndAdd(name))
                {
                    return null;
                }
            }

            return m_dic[name];
        }
    }
}
