using System.Collections.Generic;
using LitJson;
using Hotfix.Standard.Core;

namespace Hotfix.Standard
{
    /// <summary>
    /// The map of each space, keyed by space id; the file is an array of SpaceData objects.
    /// </summary>
    public class MapData : ZData
    {
        public Dictionary<ulong, SpaceData> spaceDatas = new Dictionary<ulong, SpaceData>();

        public override void ParseJson(string jsonData)
        {
            base.ParseJson(jsonData);
            JsonData json = JsonMapper.ToObject(jsonData);
            for (int i = 0; i < json.Count; i++)
            {
                SpaceData space = new SpaceData();
                space.ParseJson(json[i].ToJson());
                spaceDatas[space.spaceId] = space;
            }
        }
    }
}
