/*
 * Base list cell that stores its data, selection and index for ListDataRender. Each property
 * setter goes through a virtual Set method, so subclasses can update visuals. Overrides must call
 * base to keep the getters in sync.
 */
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Hotfix;
using Hotfix.Core;
using Hotfix.Standard.Core;
using UnityEngine;

/// <summary>
/// 功能:用户头像通用Item类
/// 时间:2020.1.10
/// 备注:继承ISeletc,IData,IIndex三个接口供ListDataRender使用
/// </summary>
namespace Hotfix.Standard.UI
{
    public class ItemBase : XRBehaviour, ISelect, IData, IIndex
    {
        protected ZData _data;
        public ZData data { get => _data; set => SetData(value); }
        /// <summary>
        /// Backing field for selected.
        /// </summary>
        protected bool nh;
        public bool selected { get => nh; set => SetSelected(value); }

        protected int _index;
        public int index { get => _index; set => SetIndex(value); }

        public virtual void SetData(ZData data)
        {
            _data = data;
        }

        public virtual void SetSelected(bool selected)
        {
            nh = selected;
        }

        public virtual void SetIndex(int index)
        {
            _index = index;
        }
    }
}
