using LitJson;

namespace ALLATRO.Nuwa
{
    /// <summary>
    /// The face bone nodes (id and bone path) that FigureObject builds its points from, read from
    /// NodeInfoData.json: <c>[{"m_id":1,"m_path":"Root_0/Head/Nose"}, {"m_id":2,"m_path":"Eye_L;Eye_R"}]</c>.
    /// </summary>
    public class NodeInfoDataManager : DataManager<NodeInfoDataManager>
    {
        private NodeInfoData[] m_dataObj = null;

        private NodeInfoDataManager() : base("NodeInfoData.json")
        {
        }

        /// <summary>
        /// Parsed on first use after UnityWebRequestReadLitJsonData has read the file; null before.
        /// </summary>
        public NodeInfoData[] DataObj
        {
            get
            {
                if (m_dataObj == null && !string.IsNullOrEmpty(m_content))
                    m_dataObj = JsonMapper.ToObject<NodeInfoData[]>(m_content);
                return m_dataObj;
            }
        }
    }
}
