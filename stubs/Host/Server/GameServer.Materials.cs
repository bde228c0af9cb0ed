// Stand-in for the game server, materials area (section "materials" of ServerData.json): the photos and
// videos each role uploaded (its album) and the ones friends shared with it (its share list). The files
// are kept in the server's own folder and handed out as file:// addresses; a seeded material gets a small
// picture of its own. Answers MATERIAL_UPLOAD (progress, then the stored material), GET_MATERIAL_LIST and
// GET_MATERIAL_SHARE_LIST (paged, newest first), GET_MATERIAL_DETAIL (where it was taken),
// MATERIAL_DELETE, MATERIAL_SHARE (into each friend's share list), SHARE_MATERIAL_DELETE and UploadPhoto
// (the headset camera's JPEG, into the album). `server as ROLE album|shares` lists what that role's
// client would get.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Baidu.VR.Zion.Internal.Message;
using Type = Baidu.VR.Zion.Internal.Message.Type;

namespace Baidu.VR.Zion.Server
{
    public partial class GameServer
    {
        public class MaterialsState
        {
            /// <summary>Each role's uploads, in upload order.</summary>
            public Dictionary<ulong, List<MaterialData>> albums = new Dictionary<ulong, List<MaterialData>>();
            /// <summary>What friends shared with each role, in share order.</summary>
            public Dictionary<ulong, List<SharedMaterial>> shares = new Dictionary<ulong, List<SharedMaterial>>();
        }

        public class MaterialData
        {
            public string id;
            public MaterialType type = MaterialType.PHOTO;
            /// <summary>Seconds (videos).</summary>
            public long duration;
            /// <summary>Milliseconds since 1970.</summary>
            public long time;
            /// <summary>The space it was taken in.</summary>
            public string location;
            /// <summary>The stored file (a video's thumbnail is the .png beside it).</summary>
            public string file;
        }

        public class SharedMaterial { public string id; public ulong from; }

        public MaterialsState Materials;
        string materialFolder;

        [Area]
        void StartMaterials()
        {
            Materials = Section<MaterialsState>("materials");
            materialFolder = Path.Combine(Path.GetTempPath(), "game-server-" + Environment.ProcessId);
            Directory.CreateDirectory(materialFolder);
            foreach (var m in Materials.albums.Values.SelectMany(a => a).Where(m => m.file == null))
                m.file = Store(m.id + ".png", Picture(m.id));

            Listen(Type.GET_MATERIAL_LIST, m => Page("GET_MATERIAL_LIST", (GetMaterialList)m.Data, Me == null ? null : AlbumOf(Me.id)));
            Listen(Type.GET_MATERIAL_SHARE_LIST, m => Page("GET_MATERIAL_SHARE_LIST", (GetMaterialList)m.Data,
                Me == null ? null : SharesOf(Me.id).Select(s => FindMaterial(s.id)).Where(x => x != null).ToList()));
            Listen(Type.GET_MATERIAL_DETAIL, m =>
            {
                var q = (GetMaterialDetail)m.Data;
                var found = Me == null ? null : Visible(Me.id).FirstOrDefault(x => x.id == q.materialId);
                Answer($"GET_MATERIAL_DETAIL {q.materialId} {found?.location ?? "none"}", () => q.response?.Invoke(found == null ? 1 : 0,
                    found == null ? null : new UserMaterialDetail { material_id = found.id, location = found.location }));
            });
            Listen(Type.MATERIAL_UPLOAD, m => Run(Upload((MaterialUpload)m.Data)));
            Listen(Type.UploadPhoto, m =>
            {
                var photo = (UploadPhoto)m.Data;
                if (Me == null || string.IsNullOrEmpty(photo.photo)) return;
                var stored = Add(Me.id, MaterialType.PHOTO, Convert.FromBase64String(photo.photo), ".jpg", 0);
                Later(() => Debug.Log($"[Server] UploadPhoto {stored.id} {new FileInfo(stored.file).Length} bytes"));
            });
            Listen(Type.MATERIAL_DELETE, m =>
            {
                var q = (MaterialDelete)m.Data;
                var found = Me == null ? null : AlbumOf(Me.id).FirstOrDefault(x => x.id == q.materialId);
                if (found != null)
                {
                    AlbumOf(Me.id).Remove(found);
                    foreach (var list in Materials.shares.Values) list.RemoveAll(s => s.id == found.id);
                    File.Delete(found.file);
                }
                Answer($"MATERIAL_DELETE {q.materialId} {(found == null ? "none" : "deleted")}", () => q.response?.Invoke(found == null ? 1 : 0, found == null ? "素材不存在" : ""));
            });
            Listen(Type.SHARE_MATERIAL_DELETE, m =>
            {
                var q = (MaterialDelete)m.Data;
                int n = Me == null ? 0 : SharesOf(Me.id).RemoveAll(s => s.id == q.materialId);
                Answer($"SHARE_MATERIAL_DELETE {q.materialId} {(n == 0 ? "none" : "deleted")}", () => q.response?.Invoke(n == 0 ? 1 : 0, n == 0 ? "素材不存在" : ""));
            });
            Listen(Type.MATERIAL_SHARE, m =>
            {
                var q = (MaterialShare)m.Data;
                var users = q.userIds ?? new List<ulong>();
                var ids = q.materialIds ?? new List<string>();
                string error = Me == null ? "未登录" : users.Count == 0 || ids.Count == 0 ? "没有分享对象"
                    : users.Any(u => !IsFriend(Me.id, u)) ? "不是好友" : ids.Any(id => Visible(Me.id).All(x => x.id != id)) ? "素材不存在" : null;
                if (error == null)
                    foreach (var u in users)
                        foreach (var id in ids.Where(id => SharesOf(u).All(s => s.id != id)))
                            SharesOf(u).Add(new SharedMaterial { id = id, from = Me.id });
                Answer($"MATERIAL_SHARE {string.Join(",", ids)} to {string.Join(",", users)} {error ?? "shared"}", () => q.response?.Invoke(error == null ? 0 : 1, error ?? ""));
            });

            RoleCommand("album", (role, a) => $"{role} album: {string.Join(", ", AlbumOf(role).Select(x => x.id + " " + x.type))}");
            RoleCommand("shares", (role, a) => $"{role} shares: {string.Join(", ", SharesOf(role).Select(s => s.id + " from " + s.from))}");
        }

        List<MaterialData> AlbumOf(ulong role) => Materials.albums.TryGetValue(role, out var list) ? list : Materials.albums[role] = new List<MaterialData>();

        List<SharedMaterial> SharesOf(ulong role) => Materials.shares.TryGetValue(role, out var list) ? list : Materials.shares[role] = new List<SharedMaterial>();

        MaterialData FindMaterial(string id) => Materials.albums.Values.SelectMany(a => a).FirstOrDefault(x => x.id == id);

        // The materials a role may look at: its own and those shared with it.
        IEnumerable<MaterialData> Visible(ulong role) => AlbumOf(role).Concat(SharesOf(role).Select(s => FindMaterial(s.id)).Where(x => x != null));

        bool IsFriend(ulong a, ulong b) => Friends.friends.Any(f => f.Other(a) == b);

        // One page of a list, newest first: per_page items from offset; the next page starts where this one ends.
        void Page(string what, GetMaterialList q, List<MaterialData> items)
        {
            if (items == null) { Answer(what + " 未登录", () => q.response?.Invoke(1, null)); return; }
            var all = items.Where(x => q.type == MaterialType.ALL || x.type == q.type).OrderByDescending(x => x.time).ToList();
            int from = (int)Math.Min(Math.Max(q.offset, 0), all.Count);
            var page = all.Skip(from).Take(q.per_page).ToList();
            var data = new UserMaterialList { list = page.Select(Info).ToArray(), has_next = from + page.Count < all.Count, offset = from + page.Count };
            Answer($"{what} {page.Count} of {all.Count} from {from}", () => q.response?.Invoke(0, new UserMaterialListResponse { code = 0, data = data }));
        }

        void Answer(string what, Action action) => Later(() => { Debug.Log("[Server] " + what); action(); });

        // The bytes arrive in two halves, one a frame, each reported; then the stored material is the answer.
        IEnumerator Upload(MaterialUpload u)
        {
            yield return null;
            u.progress?.Invoke(0.5f);
            yield return null;
            u.progress?.Invoke(1f);
            yield return null;
            if (Me == null || u.bytes == null || u.bytes.Length == 0)
            {
                Debug.Log("[Server] MATERIAL_UPLOAD refused");
                u.response?.Invoke(1, null);
                yield break;
            }
            var stored = Add(Me.id, u.type, u.bytes, Path.GetExtension(u.path ?? ""), u.duration);
            Debug.Log($"[Server] MATERIAL_UPLOAD {stored.id} {u.type} {u.bytes.Length} bytes");
            u.response?.Invoke(0, Info(stored));
        }

        MaterialData Add(ulong role, MaterialType type, byte[] bytes, string extension, long duration)
        {
            int n = Materials.albums.Values.Sum(a => a.Count) + 1;
            while (FindMaterial("m" + n) != null) n++;
            var m = new MaterialData { id = "m" + n, type = type, duration = duration, time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), location = CurrentSpace?.name };
            m.file = Store(m.id + (string.IsNullOrEmpty(extension) ? type == MaterialType.VIDEO ? ".mp4" : ".png" : extension), bytes);
            // A video's thumbnail: a frame the server draws (no decoder here).
            if (type == MaterialType.VIDEO) Store(m.id + ".png", Picture(m.id));
            AlbumOf(role).Add(m);
            return m;
        }

        string Store(string name, byte[] bytes)
        {
            string path = Path.Combine(materialFolder, name);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        // A small picture in a colour of its own.
        static byte[] Picture(string id)
        {
            var tex = new Texture2D(64, 36);
            int h = id.Aggregate(17, (a, c) => a * 31 + c) & 0xffffff;
            var c32 = new Color32((byte)(h >> 16), (byte)(h >> 8), (byte)h, 255);
            tex.SetPixels32(Enumerable.Repeat(c32, 64 * 36).ToArray());
            return tex.EncodeToPNG();
        }

        UserMaterial Info(MaterialData m)
        {
            string file = new Uri(m.file).AbsoluteUri;
            string picture = m.type == MaterialType.VIDEO ? new Uri(Path.ChangeExtension(m.file, ".png")).AbsoluteUri : file;
            return new UserMaterial
            {
                material_id = m.id, material_type = (int)m.type, list_img_url = picture, thumb_img_url = picture, shared_img_url = picture,
                play_url = file, duration = m.duration, created_time = m.time,
            };
        }
    }
}
