/*
 * Loads the robotaxi routes from a JSON array into one static table keyed by route id, which
 * GetPathData then reads. ParseJson has to run before any lookup, or every lookup finds nothing;
 * ApolloPathData.ParseNodes turns each element's nodes into Vector3 points.
 */
using System.Collections.Generic;
using LitJson;
using Hotfix.Standard.BigWorld.Apollo;
using Hotfix.Standard.Core;
using UnityEngine;

namespace Hotfix.Standard.Taxi
{
    /// <summary>
    /// The robotaxi routes from each stop ("DRAVOFENPath01"…), loaded with the other config tables;
    /// GetPathData returns null for an unknown id.
    /// </summary>
    public class LuoBoPathData : ZData
    {
        /// <summary>
        /// Static, so all instances share it; a later ParseJson adds or overwrites entries but
        /// never clears old ones.
        /// </summary>
        static readonly Dictionary<string, LuoBoPathItemData> paths = new Dictionary<string, LuoBoPathItemData>();

        public static LuoBoPathItemData GetPathData(string id)
        {
            paths.TryGetValue(id, out LuoBoPathItemData data);
            return data;
        }

        public override void ParseJson(string jsonData)
        {
            base.ParseJson(jsonData);
            JsonData json = JsonMapper.ToObject(jsonData);
            for (int i = 0; i < json.Count; i++)
            {
                LuoBoPathItemData item = new LuoBoPathItemData();
                item.id = json[i].GetValue("id", string.Empty);
                item.nodes = ApolloPathData.ParseNodes(json[i].GetValue("nodes"));
                // Last wins: a repeated id replaces the earlier route, and elements without an id
                // all land on one key.
                paths[item.id] = item;
            }
        }
    }

    public class LuoBoPathItemData : ZData
    {
        public string id;
        public Vector3[] nodes;
    }
}
