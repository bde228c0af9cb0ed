/*
 * Fills and drives a details panel for a backpack item, in either a link form (name, description,
 * ID text) or a countable form that can spend units. Each SetData overload first calls InitGame,
 * which fetches its Text fields from ExtralDatas slots chosen by form, so slot 3 is the ID for
 * links and the count otherwise. The countable form keeps the ItemGame, so Use can update the
 * item, its cell and its list.
 */
using Baidu.VR;
using Baidu.VR.Zion;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;

namespace Hotfix.Standard.UI
{
    class ItemLinkDetails : XRBehaviour
    {
        public ItemGame itemGame;
        RawImage rawimg_head;
        Text text_ItemName;
        Text text_Details;
        Text text_Num;
        Text text_ID;
        Text text_Copywriting;
        public bool isLink;

        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            if (EventType == "Use")
            {
                // Works only after the ItemGame overload of SetData. At zero the item is deleted,
                // and OpenDetails moves the panel to the first item of a visible non-empty list
                // before the toggle label is refreshed.
                itemGame.packItemZData.nNum--;
                if (itemGame.packItemZData.nNum <= 0)
                {
                    itemGame.backpackUI.GetBackpackToggleData(itemGame._name).backpackItemScrollView.backpackItems.DeleteItem(itemGame.packItemZData);
                    itemGame.backpackUI.OpenDetails();
                    itemGame.backpackUI.GetBackpackToggleData(itemGame._name).backpackToggle.SetTogLabel();
                    return false;
                }
                itemGame.SetnNum();
                // text_Num is refreshed here on every platform, although SetData fills it only
                // when curPlatform is 1.
                text_Num.text = itemGame.packItemZData.nNum.ToString();
                return false;
            }

            return base.OnUIEventListener(EventType, go);
        }
        /// <summary>
        /// Called from each SetData, so the components are looked up again every time the panel is
        /// filled.
        /// </summary>
        public void InitGame(bool _isLink)
        {
            isLink = _isLink;
            rawimg_head = BaseMono.ExtralDatas[0].parama.GetComponent<RawImage>();
            text_ItemName = BaseMono.ExtralDatas[1].parama.GetComponent<Text>();
            text_Details = BaseMono.ExtralDatas[2].parama.GetComponent<Text>();
            if (_isLink)
            {
                text_ID = BaseMono.ExtralDatas[3].parama.GetComponent<Text>();
                text_Copywriting = BaseMono.ExtralDatas[4].parama.GetComponent<Text>();
                
            }
            else
            {
                text_Num = BaseMono.ExtralDatas[3].parama.GetComponent<Text>();

            }
            // The head image is made visible in both forms, before either SetData assigns its
            // texture.
            rawimg_head.gameObject.SetActive(true);
        }

        public void SetData(Texture texture, string itemName, string details,ItemGame _itemGame)
        {
            InitGame(false);
            itemGame = _itemGame;     
            rawimg_head.texture = texture;
            text_ItemName.text = itemName;
            text_Details.text = details;
            if (DllMain.curPlatform==1)
            {
                text_Num.text = itemGame.packItemZData.nNum.ToString();
            }
        }
        /// <summary>
        /// Leaves itemGame unchanged, so the link form keeps whatever item was set before, if any.
        /// </summary>
        public void SetData(Texture texture, string itemName, string details,string id)
        {
            InitGame(true);
            rawimg_head.texture = texture;
            text_ItemName.text = itemName;
            text_Details.text = details;
            text_ID.text = id;
        }
    }
}
