/*
 * A dynamic record that is also a list. String keys write to a public property of the runtime
 * type, found by reflection, and fall back to an internal dictionary when no such property exists.
 * Int indexes address a list of child ZData. Subclasses can add properties so the same keys reach
 * typed members, or override the reflection hooks and ParseJson.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Hotfix.Standard.Core
{
    public class ZData
    {

        Dictionary<string, object> dataDic = new Dictionary<string, object>();
        List<ZData> ZDataList = new List<ZData>();

        public ZData()
        {
        }

        /// <summary>
        /// Keeps the given list itself rather than a copy, so changes made through either reference
        /// show in both.
        /// </summary>
        public ZData(List<ZData> list)
        {
            ZDataList = list;
        }

        /// <summary>
        /// Lists only the keys stored in the dictionary; values held in properties do not appear
        /// here.
        /// </summary>
        public Dictionary<string, object>.KeyCollection Keys
        {
            get
            {
                return dataDic.Keys;
            }
        }

        /// <summary>
        /// Counts child entries, not keyed values.
        /// </summary>
        public int Count
        {
            get
            {
                return ZDataList.Count;
            }
        }

        public void Add(ZData ZData)
        {
            ZDataList.Add(ZData);
        }

        public void AddRange(IEnumerable<ZData> ZDatas)
        {
            ZDataList.AddRange(ZDatas);
        }
        public void AddToIndex(ZData ZData, int index)
        {
            ZDataList.Insert(index, ZData);
        }

        public void RemoveAtIndex(int index)
        {
            ZDataList.RemoveAt(index);
        }

        public void Insert(int index, ZData zData)
        {
            ZDataList.Insert(index, zData);
        }

        public int IndexOf(ZData zData)
        {
            return ZDataList.IndexOf(zData);
        }

        public List<ZData> GetList()
        {
            return ZDataList;
        }

        protected virtual bool RefSetValue(string key, object val)
        {
            // Looks up a public property by exact name; a value of the wrong type throws from
            // PropertyInfo.SetValue instead of falling back to the dictionary.
            PropertyInfo PropertyInfo = GetType().GetProperty(key);
            if (PropertyInfo != null)
            {
                PropertyInfo.SetValue(this, val, null);
                return true;
            }
            return false;
        }

        protected virtual object RefGetValue(string key)
        {
            PropertyInfo PropertyInfo = GetType().GetProperty(key);
            if (PropertyInfo != null)
                return PropertyInfo.GetValue(this, null);
            return null;
        }

        public virtual void ParseJson(string jsonData)
        {

        }

        /**
         * 设置类的属性值
         */
        public void SetValue(string key, object val)
        {
            //反射操作对象的属性值
            if (!RefSetValue(key, val))
                dataDic[key] = val;
        }

        /**
         * 获取类的属性值
         */
        public object GetValue(string key)
        {
            // The dictionary takes priority over a property with the same name; a key found in
            // neither place returns null, the same as a stored null.
            if (dataDic.ContainsKey(key))
                return dataDic[key];
            return RefGetValue(key);
        }

        /// <summary>
        /// E.g. z["x"] = 1 on a plain ZData lands in the dictionary, because the base type has no
        /// property named x.
        /// </summary>
        public object this[string index]
        {
            get { return GetValue(index); }
            set { SetValue(index, value); }
        }

        public ZData this[int index]
        {
            get { return ZDataList[index]; }
            set { ZDataList[index] = value; }
        }



    }
}
