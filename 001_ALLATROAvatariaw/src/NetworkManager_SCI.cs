using System.Collections.Generic;
using LitJson;

namespace ALLATRO.Nuwa
{
    /// <summary>
    /// The one-sentence avatar client that the hot-fix uses. The service's "data" answer reads:
    /// <c>{"answer":"…","gender":"女","skeleton_point":{WebFaceData},"description":{"hair":{"asset_id":8},…}}</c>;
    /// a member the service leaves out stays empty.
    /// </summary>
    public class NetworkManager_SCI : ALLATRO.Avatariaw.XS.NetworkManager_SCI<NetworkManager_SCI>
    {
        /// <summary>
        /// The service address, read when the instance is first made; set it before that to point
        /// the client at another service.
        /// </summary>
        public static string Url = "http://127.0.0.1:8003/ar-api/avatar/iaw";

        public class PartDescription
        {
            public int asset_id;
        }

        private NetworkManager_SCI() : base(Url)
        {
        }

        /// <summary>
        /// 服务器的回答
        /// </summary>
        public string Answer { get; private set; }
        /// <summary>
        /// 性别标签，见 AboutGender.GenderTag
        /// </summary>
        public string Gender { get; private set; }
        /// <summary>
        /// 捏脸骨骼点数据
        /// </summary>
        public WebFaceData SkeletonPoint { get; private set; }
        /// <summary>
        /// 部件名到部件资源的映射
        /// </summary>
        public Dictionary<string, PartDescription> Description { get; private set; }

        protected override void Parse(JsonData data)
        {
            RealTimeData = data.ToJson();
            Answer = data.ContainsKey("answer") ? (string)data["answer"] : null;
            Gender = data.ContainsKey("gender") ? (string)data["gender"] : null;
            SkeletonPoint = data.ContainsKey("skeleton_point") ? JsonMapper.ToObject<WebFaceData>(data["skeleton_point"].ToJson()) : null;
            Description = data.ContainsKey("description")
                ? JsonMapper.ToObject<Dictionary<string, PartDescription>>(data["description"].ToJson())
                : new Dictionary<string, PartDescription>();
        }
    }
}
