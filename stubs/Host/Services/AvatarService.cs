// Stand-in for the one-sentence avatar service that 001's NetworkManager_SCI posts to: HTTP on
// 127.0.0.1 at a free port. It reads the sentence ("query" of the Base64 "data" of the request)
// and answers the avatar it describes: a word naming a gender gives that gender ("男"/"女"),
// words naming parts give those parts (asset ids of this service's catalogue), and words such as
// big/small eyes give skeleton point offsets. An edit carries the last answer ("json") and starts
// from it. A sentence naming none of these gets the did-not-understand answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using LitJson;
using Newtonsoft.Json;

namespace Baidu.VR.Zion.Server
{
    public sealed class AvatarService : LocalService
    {
        public const string NotUnderstood = "我好像不明白你说什么";
        static readonly string[] Points = { "Jaw", "Cheek_L", "Brow_L", "Eye_L", "Nose", "Mouth", "Ear_L" };
        // word → skeleton point, axis set (0 position, 1 rotation, 2 scale), offset on x, y and z
        static readonly (string word, string point, int axis, double value)[] Faces =
        {
            ("大眼", "Eye_L", 2, 0.2), ("小眼", "Eye_L", 2, -0.2), ("大耳", "Ear_L", 2, 0.2), ("小耳", "Ear_L", 2, -0.2),
            ("高鼻", "Nose", 0, 0.002), ("翘鼻", "Nose", 0, 0.002), ("塌鼻", "Nose", 0, -0.002), ("大嘴", "Mouth", 2, 0.2),
            ("小嘴", "Mouth", 2, -0.2), ("浓眉", "Brow_L", 2, 0.2), ("细眉", "Brow_L", 2, -0.2), ("瘦脸", "Cheek_L", 2, -0.1),
            ("圆脸", "Cheek_L", 2, 0.15), ("尖下巴", "Jaw", 2, -0.1),
        };
        // word → part and asset id, for "男" and "女"
        static readonly (string word, string part, int male, int female)[] Parts =
        {
            ("短发", "hair", 21, 1), ("寸头", "hair", 11, 1), ("卷发", "hair", 13, 11), ("长发", "hair", 8, 15), ("马尾", "hair", 8, 17),
            ("西装", "clothes", 13, 19), ("卫衣", "clothes", 37, 35), ("T恤", "clothes", 29, 33), ("衬衫", "clothes", 6, 31),
            ("夹克", "clothes", 7, 18),
            ("白皙", "skin", 1, 1), ("小麦", "skin", 2, 2), ("黝黑", "skin", 3, 3),
        };

        /// <summary>The address to give ALLATRO.Nuwa.NetworkManager_SCI.Url.</summary>
        public string Url { get; }
        /// <summary>The sentences received, in order.</summary>
        public List<string> Queries { get; } = new List<string>();

        AvatarService() { Url = $"http://{Host}/ar-api/avatar/iaw"; }

        public static AvatarService Start() => new AvatarService();

        protected override void Serve(HttpListenerContext context)
        {
            string reply;
            try { reply = Answer(new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd()); }
            catch (Exception e) { reply = JsonConvert.SerializeObject(new Dictionary<string, object> { ["err_msg"] = "bad request: " + e.Message, ["result"] = "" }); }
            var bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>The reply to one request: {"err_msg":"success","result":"{\"data\":{…}}"}.</summary>
        string Answer(string body)
        {
            var form = JsonMapper.ToObject(Encoding.UTF8.GetString(Convert.FromBase64String((string)JsonMapper.ToObject(body)["data"])));
            string query = form.ContainsKey("query") && form["query"] != null ? ((string)form["query"]).Trim() : "";
            lock (Queries) Queries.Add(query);
            query = query.Replace("头发", "发");
            var last = form.ContainsKey("json") && form["json"] != null ? JsonMapper.ToObject((string)form["json"]) : null;

            string gender = last != null && last.ContainsKey("gender") ? (string)last["gender"] : null;
            int male = query.IndexOf('男'), female = query.IndexOf('女');
            if (male >= 0 || female >= 0) gender = female < 0 || (male >= 0 && male < female) ? "男" : "女";
            var points = Points.ToDictionary(p => p, p => new double[3, 3]);
            if (last != null && last.ContainsKey("skeleton_point"))
            {
                var sp = last["skeleton_point"];
                for (int i = 0; i < sp["m_name"].Count; i++)
                    if (points.TryGetValue((string)sp["m_name"][i], out var axes))
                        for (int a = 0; a < 3; a++)
                            for (int k = 0; k < 3; k++) axes[a, k] = Number(sp["m_faceNodeDatas"][i][a]["xyz"[k].ToString()]);
            }
            var description = new Dictionary<string, object>();
            if (last != null && last.ContainsKey("description"))
                foreach (string part in last["description"].Keys) description[part] = new Dictionary<string, object> { ["asset_id"] = (int)last["description"][part]["asset_id"] };

            bool understood = male >= 0 || female >= 0;
            foreach (var f in Faces.Where(f => query.Contains(f.word)))
            {
                for (int k = 0; k < 3; k++) points[f.point][f.axis, k] = f.value;
                understood = true;
            }
            foreach (var p in Parts.Where(p => query.Contains(p.word)))
            {
                description[p.part] = new Dictionary<string, object> { ["asset_id"] = gender == "女" ? p.female : p.male };
                understood = true;
            }

            var data = new Dictionary<string, object> { ["answer"] = understood ? "好的，这是你说的样子" : NotUnderstood };
            if (understood)
            {
                if (gender != null) data["gender"] = gender;
                data["skeleton_point"] = new Dictionary<string, object>
                {
                    ["m_id"] = 0, ["m_type"] = "sci", ["m_name"] = Points,
                    ["m_faceNodeDatas"] = Points.Select(p => Enumerable.Range(0, 3).Select(a => new Dictionary<string, double>
                        { ["x"] = points[p][a, 0], ["y"] = points[p][a, 1], ["z"] = points[p][a, 2] }).ToArray()).ToArray(),
                };
                data["description"] = description;
            }
            var result = JsonConvert.SerializeObject(new Dictionary<string, object> { ["data"] = data });
            return JsonConvert.SerializeObject(new Dictionary<string, object> { ["err_msg"] = "success", ["result"] = result });
        }

        static double Number(JsonData v) => v.IsDouble ? (double)v : v.IsLong ? (long)v : (int)v;
    }
}
