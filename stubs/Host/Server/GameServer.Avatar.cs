// Stand-in for the game server, avatar area: the role update that the avatar editor's store step
// sends (UpdateRole: name, static id, gender, faces and equipment). It creates the session's role
// when the account has none, else stores the new avatar on it, and answers UDPATE_ROLE_SUCCESS.
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Baidu.VR.Zion.Internal.Message;
using Type = Baidu.VR.Zion.Internal.Message.Type;

namespace Baidu.VR.Zion.Server
{
    public partial class GameServer
    {
        [Area]
        void StartAvatar()
        {
            Listen(Type.UpdateRole, m =>
            {
                var update = (Role)m.Data;
                if (Session == null)
                {
                    Debug.Log("[Server] UpdateRole refused: 未登录");
                    return;
                }
                var role = Me;
                if (role == null)
                {
                    role = new Role { id = Roles.Select(r => r.id).DefaultIfEmpty(1000UL).Max() + 1 };
                    Roles.Add(role);
                    Session.roles.Add(role.id);
                }
                if (!string.IsNullOrEmpty(update.name)) role.name = update.name;
                role.staticid = update.staticid;
                role.gender = update.gender;
                role.faceModeId = update.faceModeId;
                role.faces = update.faces;
                role.equipment = update.equipment;
                Send(CoreEventType.UDPATE_ROLE_SUCCESS, role,
                    $"role {role.id} {role.name} staticid {role.staticid} gender {role.gender} equipment {role.equipment} faces {FaceSummary(role.faces)}");
            });
        }

        /// <summary>The face points a faces text moves, with their offsets: "Eye_L 0,0,0|0,0,0|0.2,0.2,0.2".</summary>
        static string FaceSummary(string faces)
        {
            var face = string.IsNullOrEmpty(faces) ? null : JObject.Parse(faces)["pinchFaceData"] as JObject;
            if (face == null) return "none";
            var names = face["m_name"].Select(n => (string)n).ToList();
            var moved = names.Select((name, i) => (name, axes: face["m_faceNodeDatas"][i]))
                .Where(p => p.axes.Any(a => (double)a["x"] != 0 || (double)a["y"] != 0 || (double)a["z"] != 0))
                .Select(p => p.name + " " + string.Join("|", p.axes.Select(a => $"{(double)a["x"]},{(double)a["y"]},{(double)a["z"]}")));
            return string.Join("; ", moved.DefaultIfEmpty("none"));
        }
    }
}
