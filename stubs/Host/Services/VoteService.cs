// Stand-in for the poster vote service that the poster NPC reaches through the main app's HTTP relay
// (HttpProtocol.VoteUrl): an HTTP server on 127.0.0.1 at a free port, holding the vote counts by vote id
// and this client's votes. GET /vote/num?auto_id=N answers {"code":0,"data":{"vote_num":n,"voted":b}};
// POST /vote/vote and /vote/cancel with {"auto_id":N} add or take back this client's vote ({"code":0}),
// or answer code 1 when it has voted already / has no vote to take back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using LitJson;

namespace Baidu.VR.Zion.Server
{
    public sealed class VoteService : LocalService
    {
        readonly HashSet<long> voted = new HashSet<long>();

        /// <summary>The address to give HttpProtocol.VoteUrl.</summary>
        public string Url { get; }
        /// <summary>The votes by vote id.</summary>
        public Dictionary<long, int> Votes { get; } = new Dictionary<long, int>();

        VoteService() { Url = $"http://{Host}"; }

        public static VoteService Start() => new VoteService();

        protected override void Serve(HttpListenerContext context)
        {
            var request = context.Request;
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            var reply = new Dictionary<string, object> { ["code"] = 0, ["msg"] = "success" };
            int status = 200;
            lock (Votes)
            {
                long id;
                switch (request.Url.AbsolutePath)
                {
                    case "/vote/num" when long.TryParse(request.QueryString["auto_id"], out id):
                        Votes.TryGetValue(id, out int count);
                        reply["data"] = new Dictionary<string, object> { ["vote_num"] = count, ["voted"] = voted.Contains(id) };
                        break;
                    case "/vote/vote" when request.HttpMethod == "POST" && TryId(body, out id):
                        if (!voted.Add(id)) { reply["code"] = 1; reply["msg"] = "already voted"; break; }
                        Votes[id] = (Votes.TryGetValue(id, out int before) ? before : 0) + 1;
                        break;
                    case "/vote/cancel" when request.HttpMethod == "POST" && TryId(body, out id):
                        if (!voted.Remove(id)) { reply["code"] = 1; reply["msg"] = "not voted"; break; }
                        Votes[id]--;
                        break;
                    default:
                        status = 404;
                        reply["code"] = 404;
                        reply["msg"] = "not found";
                        break;
                }
            }
            var bytes = Encoding.UTF8.GetBytes(JsonMapper.ToJson(reply));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        static bool TryId(string body, out long id)
        {
            id = 0;
            try
            {
                var json = JsonMapper.ToObject(body);
                if (!json.IsObject || !json.ContainsKey("auto_id")) return false;
                id = long.Parse(json["auto_id"].ToString());
                return true;
            }
            catch (Exception) { return false; }
        }
    }
}
