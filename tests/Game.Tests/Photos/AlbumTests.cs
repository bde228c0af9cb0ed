using System.IO;
using System.Linq;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Zion.Internal.Message;
using Baidu.VR.Zion.Server;
using Hotfix;
using Hotfix.Standard;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Photos
{
    // The album on a phone lists the own photos and pages on scroll, deletes and saves a multi-selection (also
    // when the friends' first page arrives after a switch back to the own tab), previews with next/prev and
    // deletes there; the friends' shares page on scroll too and are deleted from their own list; an empty album
    // says so.
    public class AlbumTests
    {
        const string Album = "Canvas/Panel/panel_PhotoAlbum/";
        const string Mine = Album + "MyAlbumView/";
        const string Friends = Album + "FriendShareView/";

        // The seed with 25 own photos (p1 oldest) and 22 shared by a friend (s1 oldest).
        static string Data()
        {
            var data = JObject.Parse(File.ReadAllText(GameServer.DefaultDataFile));
            data["materials"] = JObject.FromObject(new
            {
                albums = new JObject
                {
                    ["1001"] = new JArray(Enumerable.Range(1, 25).Select(i => JObject.FromObject(new { id = "p" + i, time = 1700000000000L + i * 60000, location = "芯片" }))),
                    ["1005"] = new JArray(Enumerable.Range(1, 22).Select(i => JObject.FromObject(new { id = "s" + i, time = 1700000000000L + i * 60000 }))),
                },
                shares = new JObject { ["1001"] = new JArray(Enumerable.Range(1, 22).Select(i => JObject.FromObject(new { id = "s" + i, from = 1005 }))) },
            });
            var file = Path.Combine(Path.GetTempPath(), $"photos-album{System.Environment.ProcessId}.json");
            File.WriteAllText(file, data.ToString());
            return file;
        }

        [Fact]
        public void AlbumPagesDeletesSavesAndPreviews()
        {
            var output = HostAppRun.Run($"--platform 2 --data \"{Data()}\"",
                "click Canvas/Panel/MainUIPanel/StatusAllatro/Menu/Album", "frames 10", $"scroll {Mine} 0", "frames 10", $"look {Mine}Viewport/Content/p1",
                $"click {Album}Tabs/Friend", $"click {Album}Tabs/Mine", "frames 5",
                $"click {Mine}MultiSelect", "frames 1", $"click {Mine}Viewport/Content/p25", $"click {Mine}Viewport/Content/p3", $"look {Album}SelectCount",
                $"click {Mine}MultipleChoice/Save", "frames 5", $"click {Mine}MultipleChoice/Delete", "frames 1", $"click {Album}DeleteConfirm/Confirm", "frames 5",
                $"click {Mine}Viewport/Content/p20", "frames 3", $"look {Album}Preview/MyTop/Name",
                $"click {Album}Preview/Last", $"click {Album}Preview/Save", "frames 3", $"click {Album}Preview/Next", $"click {Album}Preview/Next", $"click {Album}Preview/Save", "frames 3",
                $"click {Album}Preview/Return", $"click {Mine}Viewport/Content/p24", "frames 3", $"click {Album}Preview/Delete", "frames 1", $"click {Album}Preview/DeleteConfirm/Confirm", "frames 3", $"look {Album}Preview/MyTop/Date",
                $"click {Album}Preview/Return", $"look {Mine}Viewport/Content/p24", $"click {Album}Tabs/Friend", "frames 5", $"scroll {Friends} 0", "frames 5", $"click {Friends}MultiSelect", "frames 1", $"click {Friends}Viewport/Content/s2",
                $"click {Friends}MultipleChoice/Delete", "frames 1", $"click {Album}DeleteConfirm/Confirm", "frames 3",
                $"click {Friends}Viewport/Content/s1", "frames 3", $"click {Album}Preview/Delete", "frames 1", $"click {Album}Preview/DeleteConfirm/Confirm", "frames 3",
                "server as 1001 album", "server as 1001 shares");

            Assert.Equal(new[] { "[Server] GET_MATERIAL_LIST 20 of 25 from 0", "[Server] GET_MATERIAL_LIST 5 of 25 from 20" }, HostAppRun.Lines(output, "GET_MATERIAL_LIST"));
            Assert.StartsWith($"[Look] {Mine}Viewport/Content/p1: shown", HostAppRun.Lines(output, "Content/p1:").Single());
            Assert.Contains($"[Look] {Album}SelectCount: shown \"已选择 2 项\"", output);
            // Saved to the gallery by their ids, then deleted: the saved files and the cloud copies.
            var saved = HostAppRun.Lines(output, "Savepng>>").Select(l => l.Substring("Savepng>>".Length)).ToArray();
            Assert.Equal(new[] { "p3.png", "p25.png", "p19.png", "p21.png" }, saved.Select(Path.GetFileName));
            Assert.Equal(4, HostAppRun.Count(output, "Permission result: Granted"));
            Assert.False(File.Exists(saved[0]) || File.Exists(saved[1]));
            Assert.True(File.Exists(saved[2]) && File.Exists(saved[3]));
            Assert.Equal(new[] { "[Server] MATERIAL_DELETE p3 deleted", "[Server] MATERIAL_DELETE p25 deleted", "[Server] MATERIAL_DELETE p24 deleted" }, HostAppRun.Lines(output, "MATERIAL_DELETE p"));
            Assert.Contains($"[Look] {Album}Preview/MyTop/Name: shown \"芯片\"", output);
            // The preview's first photo deleted, the preview moves on to the next one and dates it.
            var p23 = System.DateTimeOffset.FromUnixTimeMilliseconds(1700000000000L + 23 * 60000).LocalDateTime.ToString("yyyy-MM-dd HH:mm");
            Assert.Equal($"[Look] {Album}Preview/MyTop/Date: shown \"{p23}\"", HostAppRun.Lines(output, "Preview/MyTop/Date:").Single());
            Assert.Equal(new[] { "none" }, HostAppRun.Looks(output, Mine + "Viewport/Content/p24"));
            // A friend's share leaves only the own share list, from the grid and from the preview alike.
            Assert.Equal(new[] { "[Server] SHARE_MATERIAL_DELETE s2 deleted", "[Server] SHARE_MATERIAL_DELETE s1 deleted" }, HostAppRun.Lines(output, "MATERIAL_DELETE s"));
            Assert.Equal(new[] { "[Server] GET_MATERIAL_SHARE_LIST 20 of 22 from 0", "[Server] GET_MATERIAL_SHARE_LIST 2 of 22 from 20" }, HostAppRun.Lines(output, "GET_MATERIAL_SHARE_LIST"));
            Assert.Equal(20, HostAppRun.Lines(output, "[Server] 1001 shares:").Single().Split(',').Length);
            Assert.Equal(22, HostAppRun.Lines(output, "[Server] 1001 album:").Single().Split(',').Length);
            Assert.DoesNotContain("[Exception]", output.Substring(output.IndexOf("> click")));
        }

        [Fact]
        public void EmptyAlbumShowsTheEmptyPanel()
        {
            var output = HostAppRun.Run("--platform 4 --account xiaodu",
                "click Canvas/Panel/MainUIPanel/StatusAllatro/Menu/Album", "frames 10", $"look {Album}Null", $"look {Album}Loading");

            Assert.Contains($"[Look] {Album}Null: shown \"暂无照片\"", output);
            Assert.Contains($"[Look] {Album}Loading: hidden", output);
        }

        // A tile asks for the thumbnail of a local video that was never uploaded: it is uploaded once, then counts as
        // uploaded, and the tile gets its thumbnail.
        [Fact]
        public void LocalVideoTileUploadsItOnce_AnEmptyOneFailsItsUpload()
        {
            PlayerLoop.Reset();
            GameServer.Start();
            DllMain.DllLoaded();
            DllMain.Main(DllMain.PLATFORM_PCWIN);
            Assert.True(PlayerLoop.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "BigWorld", 30));
            var file = Path.Combine(PathUtils.VideosFolderPath, "local.mp4");
            File.WriteAllBytes(file, new byte[] { 0, 0, 0, 8, (byte)'f', (byte)'r', (byte)'e', (byte)'e' });

            var cache = new PhotoFileCache(new FileInfo(file));
            Texture2D thumb = null;
            cache.SetThumbImg(t => thumb = t);
            PlayerLoop.Step(10);
            Assert.NotNull(thumb);

            Assert.Single(GameServer.Instance.Materials.albums[1001], m => m.type == MaterialType.VIDEO);
            Assert.Equal(PhotoItemStatus.UploadOver, cache.Status);

            // An empty file is refused: its tile offers the retry (PhotoInfo shows UploadError).
            var empty = Path.Combine(PathUtils.VideosFolderPath, "empty.mp4");
            File.WriteAllBytes(empty, new byte[0]);
            var failed = new PhotoFileCache(new FileInfo(empty));
            failed.SetThumbImg(t => { });
            PlayerLoop.Step(10);
            Assert.Equal(PhotoItemStatus.UploadError, failed.Status);
        }
    }
}
