using LitJson;
using Hotfix.Standard.Core;

namespace Hotfix.Standard
{
    /// <summary>
    /// The backpack's item categories, in tab order: each key holds an ItemTypeDetail.
    /// </summary>
    public class ItemType : ZData
    {
        public override void ParseJson(string jsonData)
        {
            base.ParseJson(jsonData);
            JsonData json = JsonMapper.ToObject(jsonData);
            foreach (string key in json.Keys)
            {
                ItemTypeDetail detail = new ItemTypeDetail();
                detail.ItemTypeName = json[key].GetValue("ItemTypeName", string.Empty);
                SetValue(key, detail);
            }
        }
    }

    public class ItemTypeDetail : ZData
    {
        public string ItemTypeName;
    }
}
