using System;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix.Standard.UI
{
    /// <summary>
    /// The space list of develop and audit builds: one button per space, made from the item template;
    /// a click hands the button's id and name to onClick. ExtralDatas: 0 list content, 1 item
    /// template (a Button with a Text below it), 2 logout button.
    /// </summary>
    public class ChooseScene : XRBehaviour
    {
        public static ChooseScene Instance;

        public Action<int, string> onClick;
        public Button btnLogout;

        private Transform content;
        private GameObject itemTemplate;

        public override void Awake()
        {
            Instance = this;
            content = BaseMono.ExtralDatas[0].parama;
            itemTemplate = BaseMono.ExtralDatas[1].parama.gameObject;
            itemTemplate.SetActive(false);
            btnLogout = BaseMono.ExtralDatas[2].parama.GetComponent<Button>();
        }

        public void Clear()
        {
            foreach (Transform item in content)
            {
                if (item.gameObject != itemTemplate)
                {
                    UnityEngine.Object.Destroy(item.gameObject);
                }
            }
        }

        public void Add(int id, string name)
        {
            GameObject item = UnityEngine.Object.Instantiate(itemTemplate, content);
            item.name = name;
            item.SetActive(true);
            item.GetComponentInChildren<Text>().text = name;
            item.GetComponent<Button>().onClick.AddListener(() => onClick?.Invoke(id, name));
        }
    }
}
