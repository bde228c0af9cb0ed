using UnityEngine;

namespace Hotfix.Standard.UI
{
    /// <summary>
    /// What a list object keeps in its prefab for ListDataRender: the item prefab to clone, how items
    /// are selected, and at most how many.
    /// </summary>
    public class ListDataRenderPersistence : MonoBehaviour
    {
        public GameObject itemClass;
        public SelectedType selectedType;
        public int maxSelected = 99999;
    }

    public enum SelectedType
    {
        None,
        Single,
        Multiple,
    }
}
