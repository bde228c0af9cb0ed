using System;
using System.Collections.Generic;
using LitJson;
using Hotfix.Standard.Core;
using UnityEngine;

namespace Hotfix.Standard.BigWorld.Apollo
{
    /// <summary>
    /// The Apollo park's car routes, keyed by the path id a car names in its OtherData. Loaded with the
    /// other config tables; GetPathData returns null for an unknown id.
    /// </summary>
    public class ApolloPathData : ZData
    {
        static readonly Dictionary<string, ApolloPathItemData> paths = new Dictionary<string, ApolloPathItemData>();

        public static ApolloPathItemData GetPathData(string id)
        {
            paths.TryGetValue(id, out ApolloPathItemData data);
            return data;
        }

        public override void ParseJson(string jsonData)
        {
            base.ParseJson(jsonData);
            JsonData json = JsonMapper.ToObject(jsonData);
            for (int i = 0; i < json.Count; i++)
            {
                ApolloPathItemData item = new ApolloPathItemData();
                item.id = json[i].GetValue("id", string.Empty);
                item.speed = json[i].GetValue("speed", 1f);
                item.loop = (iTween.LoopType)Enum.Parse(typeof(iTween.LoopType), json[i].GetValue("loop", "loop"), true);
                item.nodes = ParseNodes(json[i].GetValue("nodes"));
                paths[item.id] = item;
            }
        }

        /// <summary>
        /// Route points written as [x, y, z].
        /// </summary>
        public static Vector3[] ParseNodes(JsonData nodes)
        {
            Vector3[] points = new Vector3[nodes.Count];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = new Vector3(ToFloat(nodes[i][0]), ToFloat(nodes[i][1]), ToFloat(nodes[i][2]));
            }
            return points;
        }

        static float ToFloat(JsonData v)
        {
            return v.IsDouble ? (float)(double)v : v.IsLong ? (long)v : (int)v;
        }
    }

    public class ApolloPathItemData : ZData
    {
        public string id;
        public Vector3[] nodes;
        public float speed;
        public iTween.LoopType loop;
    }
}
