/*
 * Loads prefabs from Resources, using "Prefab/" as the folder when no path has been set before the
 * first load.
 */
namespace ALLATRO.Nuwa
{
    public class PrefabResourcesManager : ResourcesManager<UnityEngine.GameObject>
    {
        protected PrefabResourcesManager()
        {

        }

        public override bool LoadAndAdd(string name)
        {
            if (string.IsNullOrEmpty(m_path)) m_path = "Prefab/";

            return base.LoadAndAdd(name);
        }
    }
}
