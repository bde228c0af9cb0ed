/*
 * Groups a backpack toggle with its Text label, read GameObject and scroll view, and declares a
 * five-value internal LoadState enum.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix.Standard.UI
{
    internal struct BackpackToggleData
    {
        public BackpackToggle backpackToggle;
        public Text label;
        public GameObject read;
        public BackpackItemScrollView backpackItemScrollView;

    }
    // 加载状态
    internal enum LoadState
    {
        None, _null, Loding, Lodfaild, LodSucc
    }
}
