/*
 * Wraps the ListDataRender on the same object. SetData skips null input and the list already
 * shown, so the current selection is kept when a tab is picked again. Otherwise it renders the new
 * list and selects the first child.
 */
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Hotfix.Core;
using Hotfix.Standard.Core;

namespace Hotfix.Standard.UI
{
    /// <summary>
    /// 功能:部位选择控制类
    /// 时间:2020.1.23
    /// </summary>
    public class PartsList : XRBehaviour
    {
        private ListDataRender _listDataRender;
        private ZData _currentList;

        public override void Awake()
        {
            _listDataRender = BaseMono.transform.GetXRComponent<ListDataRender>();
        }

        public void SetData(ZData list)
        {
            if (list == null||_currentList == list)
            {
                return;
            }

            _currentList = list;

            _listDataRender.setData(list);

            // After rendering, the first child of this transform is marked as the selected item.
            _listDataRender.SetSelectedItem(BaseMono.transform.GetChild(0).gameObject);
        }
    }
}
