/*
 * Builds the editor tables in parts from one JSON object keyed by avatar static id. For each id it
 * stores a skinColor list and face and acc page lists, each a ZData list. ParsePages turns every
 * page into a CharacterPartData holding its CharacterItems, and ParseBones gives each item its
 * bone offsets. Items copy their page's partType. Missing numbers and strings fall back to
 * GetValue defaults. Parsing the same id again replaces its tables.
 */
using System;
using System.Collections.Generic;
using ALLATRO.Nuwa;
using LitJson;
using Hotfix.Standard.Core;

namespace Hotfix.Standard
{
    /// <summary>
    /// The avatar editor's choices for each avatar static id (style * 2 + gender): "skinColor" lists
    /// SkinColor, "face" and "acc" list CharacterPartData pages, each listing its CharacterItem.
    /// </summary>
    public class CharacterEditorData : ZData
    {
        public Dictionary<int, Dictionary<string, ZData>> parts = new Dictionary<int, Dictionary<string, ZData>>();

        public override void ParseJson(string jsonData)
        {
            base.ParseJson(jsonData);
            JsonData json = JsonMapper.ToObject(jsonData);
            foreach (string staticId in json.Keys)
            {
                JsonData avatar = json[staticId];
                ZData skinColors = new ZData();
                JsonData colors = avatar.GetValue("skinColor");
                for (int i = 0; i < colors.Count; i++)
                {
                    SkinColor color = new SkinColor();
                    color.id = colors[i].GetValue("id", 0);
                    color.r = colors[i].GetValue("r", 0f);
                    color.g = colors[i].GetValue("g", 0f);
                    color.b = colors[i].GetValue("b", 0f);
                    // Alpha defaults to 1, so a colour given only r, g and b is opaque.
                    color.a = colors[i].GetValue("a", 1f);
                    skinColors.Add(color);
                }
                // The object key is parsed as the static id, so key "3" is style 1 with gender 1
                // (1 * 2 + 1); an existing entry for that id is overwritten.
                parts[int.Parse(staticId)] = new Dictionary<string, ZData>
                {
                    { "skinColor", skinColors },
                    { "face", ParsePages(avatar.GetValue("face")) },
                    { "acc", ParsePages(avatar.GetValue("acc")) },
                };
            }
        }

        static ZData ParsePages(JsonData pages)
        {
            ZData list = new ZData();
            for (int i = 0; i < pages.Count; i++)
            {
                CharacterPartData page = new CharacterPartData(pages[i].GetValue("partName", string.Empty));
                // Enum.Parse here is case-sensitive and takes an AvatarPartType name or number.
                // "HAIR" works, and "SkinColor" gives SKIN. An empty or unknown name throws.
                page.partType = (AvatarPartType)Enum.Parse(typeof(AvatarPartType), pages[i].GetValue("partType", string.Empty));
                JsonData items = pages[i].GetValue("items");
                for (int j = 0; j < items.Count; j++)
                {
                    CharacterItem item = new CharacterItem();
                    item.id = items[j].GetValue("id", 0);
                    // Each item carries its page's type, so an item is typed even apart from its
                    // page.
                    item.partType = page.partType;
                    item.imageName = items[j].GetValue("imageName", string.Empty);
                    item.modelPath = items[j].GetValue("modelPath", string.Empty);
                    item.faceNodeData = ParseBones(items[j].GetValue("bones"));
                    page.Add(item);
                }
                list.Add(page);
            }
            return list;
        }

        /// <summary>
        /// "bones" maps a bone name to its position, rotation and scale offsets: {"Nose": [[0,0.002,0],[0,0,0],[0,0,0]]}.
        /// </summary>
        static BonePointData ParseBones(JsonData bones)
        {
            BonePointData data = new BonePointData();
            data.m_name = new List<string>();
            List<AxisValueData[]> values = new List<AxisValueData[]>();
            // An item without "bones" gets an empty name list and an empty offset array, not null.
            if (bones != null)
            {
                foreach (string name in bones.Keys)
                {
                    data.m_name.Add(name);
                    // m_name and m_faceNodeDatas stay index-aligned: entry i of each belongs to
                    // the same bone. Each bone reads exactly three triples, so "Nose":
                    // [[0,0.002,0],…] adds Nose and first AxisValueData(0, 0.002, 0).
                    AxisValueData[] axes = new AxisValueData[3];
                    for (int k = 0; k < 3; k++)
                    {
                        JsonData v = bones[name][k];
                        axes[k] = new AxisValueData(ToDouble(v[0]), ToDouble(v[1]), ToDouble(v[2]));
                    }
                    values.Add(axes);
                }
            }
            data.m_faceNodeDatas = values.ToArray();
            return data;
        }

        static double ToDouble(JsonData v)
        {
            // A JSON number may be stored as int, long or double. 2 becomes 2.0, and 0.002 stays
            // as it is.
            return v.IsDouble ? (double)v : v.IsLong ? (long)v : (int)v;
        }
    }

    /// <summary>
    /// One page of the editor (a part type) and its items.
    /// </summary>
    public class CharacterPartData : ZData
    {
        public string partName;
        public AvatarPartType partType;

        public CharacterPartData(string partName)
        {
            this.partName = partName;
        }
    }

    /// <summary>
    /// One choosable part: its icon ("atlas/sprite.png"), the model child it shows, or for face parts
    /// the bone offsets it applies.
    /// </summary>
    public class CharacterItem : ZData
    {
        public int id;
        public AvatarPartType partType;
        public string imageName;
        public string modelPath;
        public BonePointData faceNodeData;
    }

    public class SkinColor : ZData
    {
        public int id;
        public float r;
        public float g;
        public float b;
        public float a;
    }
}
