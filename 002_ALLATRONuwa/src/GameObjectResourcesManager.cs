/*
 * Lazily created singleton that loads a prefab through the base manager, then replaces the stored
 * prefab with an instantiated copy of it.
 */
using UnityEngine;

namespace ALLATRO.Nuwa
{
    public class GameObjectResourcesManager : PrefabResourcesManager
    {
        /// <summary>
        /// 获取单件实例，注意为了保单件唯一性，不要new GameObjectResourcesManager
        /// </summary>
        public static GameObjectResourcesManager GetInstance()
        {
            if (m_instance == null)
                m_instance = new GameObjectResourcesManager();
            return m_instance;
        }

        private static GameObjectResourcesManager m_instance = null;

        private GameObjectResourcesManager() { }

        public override bool LoadAndAdd(string name)
        {
            bool reslut = base.LoadAndAdd(name);
            // Only a successful load is replaced, and later lookups by this name get the clone
            // rather than the prefab.
            if (reslut) m_dic[name] = GameObject.Instantiate<GameObject>(m_dic[name]);
            return reslut;
        }
    }
}
