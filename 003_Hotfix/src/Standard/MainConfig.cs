using LitJson;
using Hotfix.Standard.Core;

namespace Hotfix.Standard
{
    /// <summary>
    /// The client's own settings: the client type (endPoint) and the channel it reports to the server.
    /// </summary>
    public class MainConfig : ZData
    {
        public int endPoint;
        public int channelID;

        public override void ParseJson(string jsonData)
        {
            base.ParseJson(jsonData);
            JsonData json = JsonMapper.ToObject(jsonData);
            endPoint = json.GetValue("endPoint", 0);
            channelID = json.GetValue("channelID", 0);
        }
    }
}
