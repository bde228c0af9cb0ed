/*
 * Holds backpack item configuration parsed from JSON into nested dictionaries: categories keyed by
 * string, each holding items keyed by string. BackpackTypeConfig.ParseJson walks every top-level
 * key of the JSON object it receives. For each key it builds one BackpackItemsDetailsConfig,
 * reading each field by name with a fallback passed alongside (0, "default" or false), and adds
 * the item under that key.
 */
using LitJson;
using Hotfix.Standard;
using Hotfix.Standard.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Hotfix.Standard
{
    internal class BackpackConfig : ZData
    {
        public Dictionary<string, BackpackTypeConfig> itemDic = new Dictionary<string , BackpackTypeConfig>();

        public override void ParseJson(string json)
        {
        }
    }

    // 种类
    internal class BackpackTypeConfig : ZData
    {
        public int ItemType;
        public string ItemName;

        // 道具
        public Dictionary<string, BackpackItemsDetailsConfig> Items = new Dictionary<string, BackpackItemsDetailsConfig> ();

        /// <summary>
        /// Adds to Items rather than replacing it, so a second call that repeats a key already
        /// present makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public override void ParseJson(string json)
        {
            JsonData fulljson = JsonMapper.ToObject(json);
            foreach(string key in fulljson.Keys)
            {
                JsonData data = fulljson.GetValue(key);
                BackpackItemsDetailsConfig temp = new BackpackItemsDetailsConfig();
                temp.ItemType = data.GetValue<int>("ItemType", 0);
                temp.StackNum = data.GetValue<int>("StackNum", 0);
                temp.CanUse = data.GetValue<int>("CanUse", 0);           
                temp.ItemName = data.GetValue<string>("ItemName", "default");          
                temp.MaxNum = data.GetValue<int>("MaxNum", 0);          
                temp.ItemIconBig = data.GetValue<string>("ItemIconBig", "default");           
                temp.ItemIconSmall = data.GetValue<string>("ItemIconSmall", "default");          
                temp.UseScript = data.GetValue<string>("UseScript", "default");           
                temp.Desc = data.GetValue<string>("Desc", "default");            
                temp.isLink = data.GetValue<bool>("isLink", false);
                // The JSON key becomes the dictionary key as it stands, so item lookups must use
                // exactly the same strings as the source file.
                Items.Add(key,temp);
            }
        }
    }

    /// <summary>
    /// Flat per-item record with no parsing of its own; its fields are filled one by one by
    /// BackpackTypeConfig.ParseJson.
    /// </summary>
    internal class BackpackItemsDetailsConfig : ZData
    {
        public int ItemType;
        public int StackNum;
        public int CanUse;
        public string ItemName;
        public int MaxNum;
        public string ItemIconBig;
        public string ItemIconSmall;
        public string UseScript;
        public string Desc;
        public bool isLink;
    }
}
