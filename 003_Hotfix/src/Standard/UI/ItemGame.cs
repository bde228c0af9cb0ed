/*
 * Represents one backpack item cell, showing the item's count, its new marker and its link marker,
 * and opens a matching details panel when selected. SetData takes a PackItemZData and decides from
 * strLink whether the item is a link or a countable item. SetBackpackUI then looks up the item's
 * config by nStaticId and records the owning type name used for later lookups. Selection opens
 * details through the BackpackUI's cached panels or, when none is cached, loads one through
 * Addressables and caches it on the BackpackUI. Use events decrement the count and delete the item
 * at zero.
 */
using Baidu.VR;
using Hotfix.Standard.Core;
using Hotfix.Standard.UI;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using Hotfix.Core;

namespace Hotfix.Standard.UI
{
    class ItemGame: ItemBase
    {
        public  BackpackUI                 backpackUI;
        /// <summary>
        /// This is the same instance, fetched through GetXRComponent. The plain details panel
        /// stores it to reach back into this cell.
        /// </summary>
        ItemGame                           _itemGame;
        public int                         type;
        public string                      _name;
        public bool                        isLink;
        public Toggle                      toggle;
        RawImage               head;
        GameObject             newGame;
        Text                   itemName;
        GameObject             linkGame;
        GameObject             notCochain;
        Text                   text_Num;
        GameObject             useBtns;
        
        public PackItemZData                    packItemZData;
        public BackpackItemsDetailsConfig       backpackItemsDetailsConfig;
        public override void Awake()
        {
            // Slots 0–3 and 5 are read on every platform. Slots 4 and 6 and the Toggle are read
            // only when curPlatform is not 1, so those fields stay null when it is 1, and each
            // later use sits behind the same check.
            head = BaseMono.ExtralDatas[0].parama.GetComponent<RawImage>();
            newGame = BaseMono.ExtralDatas[1].parama.gameObject;
            itemName = BaseMono.ExtralDatas[2].parama.GetComponent<Text>();
            linkGame = BaseMono.ExtralDatas[3].parama.gameObject;
            if (DllMain.curPlatform != 1)
            {
                toggle = BaseMono.gameObject.GetComponent<Toggle>();
                notCochain = BaseMono.ExtralDatas[4].parama.gameObject;
                useBtns = BaseMono.ExtralDatas[6].parama.gameObject;
                // The Toggle is made non-interactable, so its isOn changes only through
                // SetSelected.
                toggle.interactable = false;
            }
            text_Num = BaseMono.ExtralDatas[5].parama.GetComponent<Text>();
            _itemGame = BaseMono.gameObject.GetXRComponent<ItemGame>();
        }

        

        /// <summary>
        /// Must be called after SetData, because it reads packItemZData.nStaticId. The displayed
        /// item name comes from the type config, not from the data.
        /// </summary>
        public void SetBackpackUI(BackpackUI _backpackUI,string baseName)
        {
            backpackUI = _backpackUI;
            backpackItemsDetailsConfig = backpackUI.backpackTypeConfig.Items[packItemZData.nStaticId.ToString()];
            itemName.text = backpackItemsDetailsConfig.ItemName;
            // baseName is the key into BackpackUI's toggle data that the Use and CloseNew handlers
            // use.
            _name = baseName;
        }
        public override void SetData(ZData data)
        {
            PackItemZData packItemZData = (PackItemZData)data;
            this.packItemZData = packItemZData;
            // An empty strLink marks a countable item. Any other value, including null, marks a
            // link item.
            isLink = packItemZData.strLink!="";
            // nNew true means the item has already been seen, so the new marker is hidden.
            // CloseNew sets it to true.
            if (packItemZData.nNew)
            {
                newGame.gameObject.SetActive(false);
            }
            else
            {
                newGame.gameObject.SetActive(true);
            }

            // Link items hide the count. Countable items show notCochain when curPlatform is not 1
            // and refresh the count label.
            if (isLink)
            {
                text_Num.gameObject.SetActive(false);
                linkGame.SetActive(true);
            }
            else
            {
                linkGame.SetActive(false);
                if (DllMain.curPlatform != 1)
                {
                    notCochain.SetActive(true);
                }
                SetnNum();
            }
        }

        public void SetnNum()
        {
            // The count label is visible only above 1; for example, nNum 3 shows "x 3", while 1
            // hides it. The text is updated in both cases, so it is current if the label is shown
            // later.
            if (packItemZData.nNum> 1)
            {
                text_Num.gameObject.SetActive(true);
                text_Num.text= $"x {packItemZData.nNum}";
            }
            else
            {
                text_Num.gameObject.SetActive(false);
                text_Num.text = $"x {packItemZData.nNum}";
            }
        }
        public override void SetSelected(bool selected)
        {
            // Selecting opens the details. Deselecting hides only the panel of this item's kind
            // and, for countable items, the use buttons, before the base class records the state.
            if (selected)
            {
                if (DllMain.curPlatform != 1)
                {
                    toggle.isOn = true;
                }
                OpenItemDetails();
            }
            else
            {
                if (DllMain.curPlatform != 1)
                {
                    toggle.isOn = false;
                }
                if (isLink)
                {
                    if (backpackUI.itemLinkDetails!= null&& backpackUI.itemLinkDetails.BaseMono.gameObject.activeSelf)
                    {
                        backpackUI.itemLinkDetails.BaseMono.gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (backpackUI.itemDetails!= null && backpackUI.itemDetails .BaseMono.gameObject.activeSelf)
                    {
                        backpackUI.itemDetails.BaseMono.gameObject.SetActive(false);
                    }
                    if (DllMain.curPlatform != 1)
                    {
                        useBtns.gameObject.SetActive(false);
                    }
                }
            }
            base.SetSelected(selected);
        }
        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            if (EventType=="Cancel")
            {
                if (DllMain.curPlatform != 1)
                {
                    useBtns.gameObject.SetActive(false);
                }
                
                return false;
            }
            if (EventType=="Use")
            {
                if (DllMain.curPlatform != 1)
                {
                    useBtns.gameObject.SetActive(false);
                }
                // Use spends one unit. At zero the item is removed from its type's list and the
                // toggle label is refreshed; unlike the details panel's Use, no other item gets
                // selected.
                packItemZData.nNum--;
                if (packItemZData.nNum<=0)
                {
                    backpackUI.GetBackpackToggleData(_name).backpackItemScrollView.backpackItems.DeleteItem(packItemZData);
                    backpackUI.GetBackpackToggleData(_name).backpackToggle.SetTogLabel();
                    return false;
                }
                SetnNum();
                return false;
            }
            if (EventType == "OpenItemUseBtns")
            {
                // The use buttons open only for a countable item whose toggle is currently on, and
                // never when curPlatform is 1.
                if (isLink==false&&DllMain.curPlatform!=1&&toggle.isOn == true)
                {
                    useBtns.gameObject.SetActive(true);
                }
                return false;
            }
            if (EventType == "CloseNew")
            {
                // Only the first CloseNew on a new item has an effect: it marks the data as seen
                // and calls SetTogRead(-1) on the type's toggle. Later CloseNew events find the
                // marker hidden and only reach the base handler.
                if (newGame.gameObject.activeSelf == true)
                {
                    packItemZData.nNew = true;
                    newGame.gameObject.SetActive(false); 
                    backpackUI.GetBackpackToggleData(_name).backpackToggle.SetTogRead(-1);
                }
            }
            return base.OnUIEventListener(EventType, go);
        }
        /// <summary>
        /// Reuses an already cached panel of the right kind and hides the panel of the other kind.
        /// Only when no panel of that kind is cached does it instantiate one through Addressables.
        /// </summary>
        public void OpenItemDetails()
        {
            if (isLink)
            {
                if (backpackUI.itemLinkDetails!= null)
                {
                    backpackUI?.itemDetails?.BaseMono.gameObject.SetActive(false);
                    backpackUI.itemLinkDetails.SetData(head.texture, backpackItemsDetailsConfig.ItemName, backpackItemsDetailsConfig.Desc, packItemZData.strLink.ToString());
                    backpackUI.itemLinkDetails.BaseMono.gameObject.SetActive(true);
                    return;
                }
            }
            else
            {
                if (backpackUI.itemDetails!= null)
                {
                    backpackUI?.itemLinkDetails?.BaseMono.gameObject.SetActive(false);
                    backpackUI.itemDetails.SetData(head.texture, backpackItemsDetailsConfig.ItemName, backpackItemsDetailsConfig.Desc,_itemGame);
                    backpackUI.itemDetails.BaseMono.gameObject.SetActive(true);
                    return;
                }
            }
            string path= "";
            if (isLink)
            {
                path = "UI/ItemLinkDetails.prefab";
            }
            else
            {
                path = "UI/ItemDetails.prefab";
            }
            // While the cell is inactive in the hierarchy, no panel is instantiated, so nothing
            // opens.
            if (this.BaseMono.gameObject.activeInHierarchy)
            {
                Addressables.InstantiateAsync(Singleton2<AssetsCenter>.Instance.GetAssetsPath(path)).Completed += (AsyncOperationHandle<GameObject> obj) =>
                {
                    if (isLink)
                    {
                        // Caching the new panel on backpackUI makes later selections take the
                        // reuse path above.
                        backpackUI.itemLinkDetails = obj.Result.GetXRComponent<ItemLinkDetails>();
                        // Parented under the backpack panel with worldPositionStays false, so the
                        // panel keeps its prefab-local layout.
                        backpackUI.itemLinkDetails.BaseMono.transform.SetParent(backpackUI.BaseMono.transform, false);
                        backpackUI.itemLinkDetails.SetData(head.texture, backpackItemsDetailsConfig.ItemName, backpackItemsDetailsConfig.Desc, packItemZData.strLink.ToString());
                        backpackUI.itemDetails?.BaseMono.gameObject.SetActive(false);
                        backpackUI.itemLinkDetails.BaseMono.gameObject.SetActive(true);
                        return;
                    }
                    // Both prefabs carry ItemLinkDetails. The plain one is set up as non-link
                    // through the ItemGame overload of SetData.
                    backpackUI.itemDetails = obj.Result.GetXRComponent<ItemLinkDetails>();
                    backpackUI.itemDetails.BaseMono.transform.SetParent(backpackUI.BaseMono.transform, false);
                    backpackUI.itemDetails.SetData(head.texture, backpackItemsDetailsConfig.ItemName, backpackItemsDetailsConfig.Desc, _itemGame);
                    backpackUI.itemLinkDetails?.BaseMono.gameObject.SetActive(false);
                    backpackUI.itemDetails.BaseMono.gameObject.SetActive(true);
                };
            }
        }


    }
}
