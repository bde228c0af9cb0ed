/*
 * Groups the player's package items by item type for the backpack UI. A lazily created singleton
 * holds the grouping. Refresh rebuilds it from the ClientManager package: each PackItem is wrapped
 * in a PackItemZData, its type is looked up in BackpackTypeConfig by static id, and it is appended
 * to that type's ZData before an optional callback runs. GetPackageList reads one group, so
 * Refresh must run first for it to return anything.
 */
using System;
using System.Collections.Generic;
using Baidu.VR.Zion;
using Hotfix.Standard.Core;
using UnityEngine;

namespace Hotfix.Standard.UI
{
    public class BackpackDataManager
    {
        /// <summary>
        /// Set on the first read of Instance; after that, the same object is returned for the life
        /// of the process.
        /// </summary>
        private static BackpackDataManager _instance;

        public static BackpackDataManager Instance 
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BackpackDataManager();
                }
                return _instance;
            }
        }
        /// <summary>
        /// Holds the dictionary taken from ClientManager in Refresh, keyed by the item's nId; it
        /// stays null until Refresh has run.
        /// </summary>
        private Dictionary<ulong, PackItem> m_totalItems = null;
        /// <summary>
        /// Maps an item type from BackpackTypeConfig to the ZData collecting that type's items;
        /// Refresh empties and refills it.
        /// </summary>
        private Dictionary<int, ZData> m_totalPackageItems = new Dictionary<int, ZData>();
        /// <summary>
        /// Adds ten sample items (development data: m_totalItems is the host's package, so
        /// Refresh does not call it).
        /// </summary>
        private void CreateFalseData()
        {
            PackItem tmpItem = new PackItem();
            tmpItem.nStaticId = 10001;             
            tmpItem.nId = 1;                       
            tmpItem.nNum = 10;                     
            tmpItem.nPos = 0;                      
            tmpItem.nNew = true;                   
            tmpItem.strLink = "213432423423";      
            // Dictionary.Add throws on a duplicate key, so each sample item needs its own nId, and
            // the method can add to an empty dictionary only once.
            m_totalItems.Add(tmpItem.nId, tmpItem);

            tmpItem = new PackItem();
            tmpItem.nStaticId = 10002;
            tmpItem.nId = 2; 
            tmpItem.nNum = 10;
            tmpItem.nPos = 0;
            tmpItem.nNew = false;
            tmpItem.strLink = "2322342313213";
            m_totalItems.Add(tmpItem.nId, tmpItem);

            tmpItem = new PackItem();
            tmpItem.nStaticId = 10003;
            tmpItem.nId = 3; 
            tmpItem.nNum = 10;
            tmpItem.nPos = 0;
            tmpItem.nNew = false;
            tmpItem.strLink = "";
            m_totalItems.Add(tmpItem.nId, tmpItem);
            
            tmpItem = new PackItem();
            tmpItem.nStaticId = 10004;
            tmpItem.nId = 4; 
            tmpItem.nNum = 101;
            tmpItem.nPos = 0;
            tmpItem.nNew = false;
            tmpItem.strLink = "213432423423";
            m_totalItems.Add(tmpItem.nId, tmpItem);
            
            tmpItem = new PackItem();
            tmpItem.nStaticId = 10005;
            tmpItem.nId = 5; 
            tmpItem.nNum = 120;
            tmpItem.nPos = 0;
            tmpItem.nNew = false;
            tmpItem.strLink = "213432423423";
            m_totalItems.Add(tmpItem.nId, tmpItem);
            
            tmpItem = new PackItem();
            tmpItem.nStaticId = 10008;
            tmpItem.nId = 6; 
            tmpItem.nNum = 102;
            tmpItem.nPos = 0;
            tmpItem.nNew = false;
            tmpItem.strLink = "213432423423";
            m_totalItems.Add(tmpItem.nId, tmpItem);
            
            tmpItem = new PackItem();
            tmpItem.nStaticId = 20001;
            tmpItem.nId = 7; 
            tmpItem.nNum = 999;
            tmpItem.nPos = 0;
            tmpItem.nNew = false;
            tmpItem.strLink = "213432423423";
            m_totalItems.Add(tmpItem.nId, tmpItem);
            
            tmpItem = new PackItem();
            tmpItem.nStaticId = 20002;
            tmpItem.nId = 8; 
            tmpItem.nNum = 130;
            tmpItem.nPos = 0;
            tmpItem.nNew = false;
            tmpItem.strLink = "213432423423";
            m_totalItems.Add(tmpItem.nId, tmpItem);

            tmpItem = new PackItem();
            tmpItem.nStaticId = 10022;
            tmpItem.nId = 9; 
            tmpItem.nNum = 10;
            tmpItem.nPos = 0;
            tmpItem.nNew = false;
            tmpItem.strLink = "213432423423";
            m_totalItems.Add(tmpItem.nId, tmpItem);

            tmpItem = new PackItem();
            tmpItem.nStaticId = 10021;
            tmpItem.nId = 10; 
            tmpItem.nNum = 10;
            tmpItem.nPos = 0;
            tmpItem.nNew = false;
            tmpItem.strLink = "213432423423";
            m_totalItems.Add(tmpItem.nId, tmpItem);
        }
        /// <summary>
        /// Rebuilds the type groups from the current package and then, if it was given, invokes the
        /// action synchronously once the grouping is complete.
        /// </summary>
        public void Refresh(Action action = null)
        {
            // Clearing first means items no longer in the package drop out, and repeated calls do
            // not add the same item twice.
            m_totalPackageItems.Clear();
            m_totalItems = Baidu.VR.Singleton2<ClientManager>.Instance.Package;
            foreach (var key in m_totalItems.Keys)
            {
                PackItem item = m_totalItems[key];
                PackItemZData tmpZData = new PackItemZData();
                tmpZData.Init(item);
                BackpackTypeConfig config = Zion.Instance.configs.GetConfig<BackpackTypeConfig>();
                // Config entries are keyed by the static id as a decimal string; for example,
                // nStaticId 10001 looks up "10001".
                string staticIdStr = item.nStaticId.ToString();
                var packItemTypeCfg = config.Items[staticIdStr];
                int type = packItemTypeCfg.ItemType;
                // The first item of a type creates that type's ZData; later items of the same type
                // are appended in the package's enumeration order.
                if (!m_totalPackageItems.ContainsKey(type))
                {
                    m_totalPackageItems.Add(type, new ZData());
                }
                m_totalPackageItems[type].Add(tmpZData);
            }
            if (action != null)
            {
                action();
            }
        }

        /// <summary>
        /// Returns null when no item has that type or when Refresh has not yet run, so callers must
        /// check the result before using it.
        /// </summary>
        public ZData GetPackageList(int type)
        {
            if (m_totalPackageItems.ContainsKey(type))
            {
                return m_totalPackageItems[type];
            }
            return null;
        }
    }
}
