/*
 * Builds and drives the backpack panel, with one toggle and one item scroll view per item type
 * from the config. Awake caches the toggle list, the scroll-view list and the empty-state object
 * from the ExtralDatas slots, plus two detail panels when curPlatform is 1, and subscribes Close
 * to the canvas window-click event. Start waits one second in a coroutine; then CreateBackpack
 * fills both lists with the same per-type data and pairs toggle i with scroll view i in
 * BackpackToggleData, keyed by the toggle's name. Items come from BackpackDataManager per type
 * index. Closing either closes the window at once or slides it off to the right first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Baidu.VR;
using Baidu.VR.Zion;
using DG.Tweening;
using Hotfix.Standard.Core;
using Hotfix.Standard.UI;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Hotfix.Core;
namespace Hotfix.Standard.UI
{
    class BackpackUI : XRBehaviour
    {
        /// <summary>
        /// Set in Awake from the component on this object. Toggles and scroll views receive it
        /// through SetBackpackUI.
        /// </summary>
        public static BackpackUI Inst;
        public GameObject None;
        /// <summary>
        /// Maps each toggle's _name to its paired toggle, label, read marker and scroll view. It is
        /// filled once, in CreateBackpack.
        /// </summary>
        Dictionary<string, BackpackToggleData> backpackToggleData = new Dictionary<string, BackpackToggleData>();
        ListDataRender backpackToggle;
        ListDataRender backpackItems;
        ListDataRender backpackScrollView;
        public List<string> ItemToggles = new List<string>();
        /// <summary>
        /// Keys are type positions as strings ("0", "1", ...). CreateItem looks up
        /// BackpackToggleData by the value here, so a toggle's _name must equal its ItemTypeName
        /// for its items to be created.
        /// </summary>
        public Dictionary<string, string> toggleDic = new Dictionary<string, string>();//序号 和 标签 对应
        public ItemLinkDetails       itemLinkDetails;
        public ItemLinkDetails       itemDetails;
        public BackpackTypeConfig    backpackTypeConfig;
        public Dictionary<string, BackpackToggleData> BackpackToggleData { get => backpackToggleData; set => backpackToggleData = value; }
        private Camera               camera;
        public override void Awake()
        {
            BackpackUI.Inst     = BaseMono.gameObject.GetXRComponent<BackpackUI>();
            // The slot order is fixed: 0 is the toggle list, 1 the scroll-view list, 2 the
            // empty-state object, and 3 and 4 the link and plain detail panels, read only when
            // curPlatform is 1.
            backpackToggle      = BaseMono.ExtralDatas[0].parama.GetXRComponent<ListDataRender>();
            this.backpackScrollView = BaseMono.ExtralDatas[1].parama.GetXRComponent<ListDataRender>();
            None        = BaseMono.ExtralDatas[2].parama.gameObject;
            if (DllMain.curPlatform == 1)
            {
                itemLinkDetails = BaseMono.ExtralDatas[3].parama.GetXRComponent<ItemLinkDetails>();
                itemDetails = BaseMono.ExtralDatas[4].parama.GetXRComponent<ItemLinkDetails>();
            }
            // Unsubscribed in OnDestroy, so a destroyed panel is no longer called back on window
            // clicks.
            UICanvas.OnWiondowClick += Close;
            
        }

        public override void OnDestroy()
        {
            UICanvas.OnWiondowClick -= Close;
        }
        //打开详情
        public void OpenDetails()
        {
            // Finds the first active scroll view that still has items, sorts it, selects its first
            // child and opens that item's details. If every visible list is empty, nothing
            // happens. ItemLinkDetails calls this after an item is used up, so the panel moves on
            // to the next item.
            foreach (var backpack in BackpackToggleData.Values)
            {
                if (backpack.backpackItemScrollView.BaseMono.gameObject.activeSelf==true)
                {
                    if (backpack.backpackItemScrollView.content.childCount > 0)
                    {
                        backpack.backpackItemScrollView.Sort();
                        backpack.backpackItemScrollView.backpackItems.SetSelectedItem(backpack.backpackItemScrollView.content.GetChild(0).gameObject);
                        backpack.backpackItemScrollView.content.GetChild(0).GetXRComponent<ItemGame>().OpenItemDetails();
                        return;
                    }
                }
            }
        }
        public override void Start()
        {
            // Until WaitCreateBackpack's one-second delay ends, BackpackToggleData is empty and
            // GetBackpackToggleData returns null for every name.
            CoroutineZion.Instance.StartCoroutine(WaitCreateBackpack());
        }
        public override void OnEnable()
        {
            // Refreshes backpack data each time the panel is enabled. The lists themselves are
            // built only once, in CreateBackpack.
            BackpackDataManager.Instance.Refresh();
        }

        IEnumerator WaitCreateBackpack()
        {
            yield return new WaitForSeconds(1);
            CreateBackpack();
        }

        /// <summary>
        /// 创建背包
        /// </summary>
        private void CreateBackpack()
        {
            backpackTypeConfig = Zion.Instance.configs.GetConfig<BackpackTypeConfig>();
            // Type keys are appended in the config's key order, and each key's position i becomes
            // its index everywhere below.
            foreach (var ItemType in Zion.Instance.configs.GetConfig<ItemType>().Keys)
            {
                ItemToggles.Add(ItemType);
            }
        
            List<BackpackTypeConfig> itemDatas = new List<BackpackTypeConfig>();
            for(int i = 0; i < ItemToggles.Count;i++)
            {
                ItemTypeDetail itemTypeDetail= (ItemTypeDetail)Zion.Instance.configs.GetConfig<ItemType>().GetValue(ItemToggles[i]);
                Debug.Log("获得的数据 : "+ itemTypeDetail.ItemTypeName);
                BackpackTypeConfig config = new BackpackTypeConfig();
                // ItemType stores the list position, not the config key. For example, with keys A
                // and B, B gets ItemType 1, and toggleDic["1"] holds B's ItemTypeName.
                config.ItemType = i;
                config.ItemName = itemTypeDetail.ItemTypeName;
                itemDatas.Add(config);
                // CreateBackpack must run only once: a second run repeats the same index keys, and
                // Dictionary.Add throws.
                toggleDic.Add(i.ToString(),itemTypeDetail.ItemTypeName);
            }
            ZData zData = new ZData();
            zData.AddRange(itemDatas);
            // Both lists receive the same ZData, so toggle item i and scroll-view item i describe
            // the same type. The loop below depends on this pairing by index.
            backpackToggle.setData(zData);
            backpackScrollView.setData(zData);
            for (int i = 0; i < backpackToggle.ItemList.Count; i++)
            {
                BackpackToggle backpackToggle = this.backpackToggle.ItemList[i].GetXRComponent<BackpackToggle>();
                backpackToggle.SetBackpackUI(BackpackUI.Inst);
                BackpackToggleData BData = new BackpackToggleData();
                BData.backpackToggle = backpackToggle.BaseMono.gameObject.GetXRComponent<BackpackToggle>();
                BData.label = backpackToggle.lable;
                BData.read = backpackToggle.read;
                BData.backpackItemScrollView = backpackScrollView.ItemList[i].GetXRComponent<BackpackItemScrollView>();
                // Only the first type's scroll view starts visible, matching the toggle that is
                // selected just below.
                BData.backpackItemScrollView.BaseMono.gameObject.SetActive(i == 0);
                BData.backpackItemScrollView.SetBackpackUI(BackpackUI.Inst);
                AddBackpackToggleData(backpackToggle._name, BData);
                if (i == 0)
                {
                    // Index 0 is recorded as selected on the list and its toggle is set selected,
                    // so the panel opens with the first type chosen without a click.
                    this.backpackToggle.SelectedIndexs.Add(0);
                    backpackToggle.SetSelected(true);
                }
            }
            for (int i = 0;i < toggleDic.Count; i++)
            {
                // Fills each type's scroll view from BackpackDataManager, using the same string
                // indices as toggleDic.
                CreateItem(i.ToString());
            }

        }
        /// <summary>
        /// Shows the empty-state object when the named type's scroll view has no children, and
        /// hides it otherwise.
        /// </summary>
        private void CreateItem(string _name,List<BackpackItemsDetailsConfig>items)
        {
            if (GetBackpackToggleData(_name).backpackItemScrollView.content.childCount==0)
            {
                None.SetActive(true);
                return;
            }
            None.SetActive(false);
        }
        /// <summary>
        /// _index is a type position string. int.Parse turns it back into the number used to ask
        /// BackpackDataManager for that type's list. CreateBackpack calls this for every type in
        /// turn, so None's final state is set by the last type that has a package list.
        /// </summary>
        private void CreateItem(string _index)
        {
            if (toggleDic.ContainsKey(_index))
            {
                BackpackItemScrollView itemSV = GetBackpackToggleData(toggleDic[_index]).backpackItemScrollView;
                if (BackpackDataManager.Instance.GetPackageList(int.Parse(_index))!=null)
                {
                    itemSV.CreateItem(BackpackDataManager.Instance.GetPackageList(int.Parse(_index)).GetList());
                    if (itemSV.content.childCount == 0)
                    {
                        None.SetActive(true);
                        return;
                    }
                    None.SetActive(false);
                }

            }
        }

        /// <summary>
        /// Keeps the first entry for a name. A later entry with the same name is logged and
        /// dropped.
        /// </summary>
        public void AddBackpackToggleData(string toggleName,BackpackToggleData data)
        {
            if (!BackpackToggleData.ContainsKey(toggleName))
            {
                BackpackToggleData.Add(toggleName, data);
                return;
            }
            Debug.LogError("切换按键已存在该字符串 : " + toggleName);
        }
         /// <summary>
         /// Returns null for an unknown name, so callers that go on to read .backpackItemScrollView
         /// throw a NullReferenceException in that case.
         /// </summary>
         public BackpackToggleData GetBackpackToggleData(string toggleName)
        {
            BackpackToggleData.TryGetValue(toggleName,out BackpackToggleData data);
            return data;
        }
        /// <summary>
        /// 按钮事件
        /// </summary>
        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            // Matches lowercase close only, unlike the QR window's Close.
            if (EventType == "close")
            {
                // When curPlatform is 1, the window closes at once with no animation. Otherwise
                // the detail panels are hidden and the panel slides to canvasW plus half its width
                // over 0.5 s before closing; for example, canvasW 1920 and width 600 give x 2220.
                if (DllMain.curPlatform == 1)
                {
                    
                    Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
                    return false;
                }
                itemLinkDetails?.BaseMono.gameObject.SetActive(false);
                itemDetails?.BaseMono.gameObject.SetActive(false);
                this.BaseMono.transform.DOLocalMoveX(UICanvas.canvasW+this.BaseMono.GetComponent<RectTransform>().sizeDelta.x/2, 0.5f).OnComplete(()=> {
                    Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
                } );

            }
            // Close events still reach the base handler after the animation has started.
            return base.OnUIEventListener(EventType, go);
        }
        /// <summary>
        /// Called by the canvas window-click event. It returns early when the panel is already
        /// inactive, so clicks on a closed panel do nothing.
        /// </summary>
        private void Close()
        {
            if (!BaseMono.gameObject.activeSelf)
            {
                return;
            }
            if (DllMain.curPlatform == 1)
            {
                Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
                return;
            }
            itemLinkDetails?.BaseMono.gameObject.SetActive(false);
            itemDetails?.BaseMono.gameObject.SetActive(false);
            this.BaseMono.transform.DOLocalMoveX(UICanvas.canvasW + this.BaseMono.GetComponent<RectTransform>().sizeDelta.x / 2, 0.5f).OnComplete(()=> {
                Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
            } );
        }
        /// <summary>
        /// Activates the panel and slides it to canvasW minus half its width, the counterpart of
        /// the close slide. With canvasW 1920 and width 600, the panel rests at 1620 when open and
        /// at 2220 when closed.
        /// </summary>
        private void OpenPanel()
        {
            this.BaseMono.gameObject.SetActive(true);
            this.BaseMono.transform.DOLocalMoveX(UICanvas.canvasW - this.BaseMono.GetComponent<RectTransform>().sizeDelta.x / 2, 0.5f);
        }
    }
}
