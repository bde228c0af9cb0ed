/*
 * Lazily creates one shared instance that loads the map config once and answers space and area
 * lookups from it. The current space and selected area are kept in static fields, so every caller
 * sees the same values.
 */
using Hotfix.Standard;

namespace Hotfix.Custom.UI
{
    public class SpaceMap
    {
        private static SpaceMap instance;
        public static ulong currentSpaceId;
        public static ulong selectedAreaId;

        public static SpaceMap Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SpaceMap();
                }

                return instance;
            }
        }

        public MapData mapData { get; private set; }

        private SpaceMap()
        {
            // The config is fetched only here, on the first access to Instance.
            mapData = Zion.Instance.configs.GetConfig<MapData>();
        }

        public void SetCurrentSpace(ulong spaceId)
        {
            currentSpaceId = spaceId;
        }

        public SpaceData GetSpaceData(ulong spaceId)
        {
            // An unknown id gives null here, while GetAreaDatas and GetAreaData index spaceDatas
            // directly with no check.
            if (mapData.spaceDatas.ContainsKey(spaceId))
            {
                return mapData.spaceDatas[spaceId];
            }

            return null;
        }

        public AreaData[] GetAreaDatas(ulong spaceId)
        {
            return mapData.spaceDatas[spaceId].areaDatas;
        }
        
        public AreaData GetAreaData(ulong spaceId, ulong areaId)
        {
            var areaDatas = mapData.spaceDatas[spaceId].areaDatas;
            // Linear scan that returns the first area with a matching id, or null when none match.
            foreach (var area in areaDatas)
            {
                if (area.areaId == areaId)
                {
                    return area;
                }
            }

            return null;
        }
    }
}
