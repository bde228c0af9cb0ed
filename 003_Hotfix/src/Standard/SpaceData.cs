/*
 * Parses one space record from JSON: its id, scene, map and size, plus a center built from an
 * x/y/z object. It also turns the areas array into AreaData records, each with its own x/y/z
 * position.
 */
using Baidu.VR;
using LitJson;
using Hotfix.Standard.Core;
using UnityEngine;

namespace Hotfix.Standard
{
    public class SpaceData : ZData
    {
        public ulong spaceId;
        public string scene;
        public Vector3 spaceCenetr;
        public float spaceWidth;
        public float spaceHeight;
        public string map;

        public AreaData[] areaDatas;
        public override void ParseJson(string jsonData)
        {
            base.ParseJson(jsonData);

            JsonData json = JsonMapper.ToObject(jsonData);

            // The id is read as a long with default 0L and then cast to ulong, so the default
            // gives spaceId 0.
            spaceId = (ulong)json.GetValue("space_id", 0L);
            scene = json.GetValue("scene", string.Empty);
            spaceWidth = json.GetValue("space_width", 0f);
            spaceHeight = json.GetValue("space_height", 0f);
            map = json.GetValue("map", string.Empty);

            // space_center is an object with x, y and z, each falling back to 0f.
            JsonData jsonCenter = json.GetValue("space_center");
            float x = jsonCenter.GetValue("x", 0f);
            float y = jsonCenter.GetValue("y", 0f);
            float z = jsonCenter.GetValue("z", 0f);
            spaceCenetr = new Vector3(x, y, z);

            JsonData areas = json.GetValue("areas");
            // One AreaData is made per element of areas, in order; the JSON key img fills
            // imageUrl.
            areaDatas = new AreaData[areas.Count];
            for (int i = 0; i < areaDatas.Length; i++)
            {
                JsonData ele = areas[i];
                areaDatas[i] = new AreaData();

                areaDatas[i].areaId = (ulong)ele.GetValue("area_id", 0L);
                areaDatas[i].name = ele.GetValue("name", string.Empty);
                areaDatas[i].desc = ele.GetValue("desc", string.Empty);
                areaDatas[i].imageUrl = ele.GetValue("img", string.Empty);

                JsonData pos = ele.GetValue("position");
                float px = pos.GetValue("x", 0f);
                float py = pos.GetValue("y", 0f);
                float pz = pos.GetValue("z", 0f);
                areaDatas[i].position = new Vector3(px, py, pz);
            }
        }
    }

    /// <summary>
    /// Plain holder. SpaceData.ParseJson fills its fields directly, as it overrides no ParseJson of
    /// its own.
    /// </summary>
    public class AreaData : ZData
    {
        public ulong areaId;
        public string name;
        public string desc;
        public string imageUrl;
        public Vector3 position;
    }
}
