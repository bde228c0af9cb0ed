/*
 * Parses the tag table. Each JSON element with both a tag and a scene becomes a XiaoDuTagItem
 * carrying a shape, an optional center and size, and a priority. Items are appended to one static
 * list shared by every XiaoDuTags instance, so a second parse adds to the entries of the first.
 */
using Baidu.VR;
using LitJson;
using Hotfix.Standard.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Hotfix.Standard
{
    public class XiaoDuTags : ZData
    {
        public static readonly List<XiaoDuTagItem> items = new List<XiaoDuTagItem>();
        public override void ParseJson(string json)
        {
            base.ParseJson(json);
            JsonData jsonData = JsonMapper.ToObject(json);
            for (int i = 0; i < jsonData.Count; i++)
            {
                JsonData element = jsonData[i];
                string tag = element.GetValue("tag", string.Empty);
                string scene = element.GetValue("scene", string.Empty);
                // Elements missing either tag or scene are skipped without a log.
                if (!string.IsNullOrEmpty(tag) && !string.IsNullOrEmpty(scene))
                {
                    XiaoDuTagItem tagItem = new XiaoDuTagItem();
                    tagItem.tag = tag;
                    tagItem.scene = scene;
                    string shape = element.GetValue("shape", string.Empty);
                    // Only the exact strings circle and square select a bounded shape. Any other
                    // value, including the empty default, maps to ShapeAll.
                    if (shape == "circle")
                    {
                        tagItem.shape = XiaoDuTagShape.ShapeCircle;
                    }
                    else if (shape == "square")
                    {
                        tagItem.shape = XiaoDuTagShape.ShapeSquare;
                    }
                    else
                    {
                        tagItem.shape = XiaoDuTagShape.ShapeAll;
                    }

                    //如果有其它参数
                    if (shape == "circle" || shape == "square")
                    {
                        // size is read only together with center, so a circle or square without a
                        // center object keeps a zero center and size 0.
                        if (element.TryGetValue("center", out JsonData jsonCenter))
                        {
                            float x = jsonCenter.GetValue("x", 0f);
                            float y = jsonCenter.GetValue("y", 0f);
                            float z = jsonCenter.GetValue("z", 0f);
                            tagItem.center = new Vector3();
                            tagItem.center.x = x;
                            tagItem.center.y = y;
                            tagItem.center.z = z;
                            float size = element.GetValue("size", 0f);
                            tagItem.size = size;
                        }
                    }

                    //获取优先级
                    int optLv = element.GetValue("priority", 0);
                    // An element without priority gets the default 0.
                    tagItem.priority = optLv;
                    items.Add(tagItem);
                }
            }
            // The count is of the shared static list, so it includes items from earlier parses.
            Debug.Log($"XiaoDuTags items.Count={items.Count}");
        }
    }

    public class XiaoDuTagItem : ZData
    {
        public string tag;
        public string scene;
        public XiaoDuTagShape shape;
        public Vector3 center;
        public float size;
        public int priority;
    }
}
