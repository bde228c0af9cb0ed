/*
 * List row for a part category that shows partName in two Text labels: slot 0 for the selected
 * look and slot 1 for the normal look. SetSelected shows exactly one of the two labels.
 */
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Hotfix;
using Hotfix.Core;
using Hotfix.Standard.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix.Standard.UI
{
    public class PartsItem : ItemBase
    {
        private Text _selectedText;
        private Text _normalText;

        public override void Awake()
        {
            _selectedText = BaseMono.ExtralDatas[0].parama.GetComponent<Text>();
            _normalText = BaseMono.ExtralDatas[1].parama.GetComponent<Text>();
        }

        public override void SetData(ZData data)
        {
            base.SetData(data);
            var partData = data as CharacterPartData;
    
                // Both labels get the same name and differ only in visibility.
                _selectedText.text = partData.partName;
                _normalText.text = partData.partName;
        }

        public override void SetSelected(bool selected)
        {
            base.SetSelected(selected);

            _selectedText.gameObject.SetActive(selected);
            _normalText.gameObject.SetActive(!selected);
        }
    }
}
