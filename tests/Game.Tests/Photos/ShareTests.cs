using System;
using System.Linq;
using Xunit;

namespace Game.Tests.Photos
{
    // A photo of the album shared with two friends lands in both their share lists; a send with nobody
    // picked sends nothing.
    public class ShareTests
    {
        [Fact]
        public void AlbumPhotoSharedWithTwoFriends()
        {
            const string Album = "Canvas/Panel/panel_PhotoAlbum/", Window = "Canvas/Window/Album_ShoreFriendListWindow/";
            var output = HostAppRun.Run("--platform 4",
                "server as 1004 apply 1001", "server as 1001 reply 1004 yes",
                "click Canvas/Panel/MainUIPanel/StatusAllatro/Menu/Album", "frames 10", $"click {Album}MyAlbumView/Viewport/Content/p3", "frames 3",
                $"click {Album}Preview/Share", "frames 5", $"click {Window}Send", "frames 3",
                $"click {Window}Platforms/WeiboQR", "frames 1", $"look {Window}Platforms/Weibo/QR", $"click {Window}Platforms/Weibo/QR", $"look {Window}Platforms/Weibo/QR",
                $"click {Window}List/Content/Friend[0]", $"click {Window}List/Content/Friend[1]", $"look {Window}Count", $"click {Window}Send", "frames 5",
                "show Canvas/Tips", "server as 1005 shares", "server as 1004 shares", "server as 1002 shares");

            var shared = HostAppRun.Lines(output, "[Server] MATERIAL_SHARE").Single();
            Assert.Equal("[Server] MATERIAL_SHARE p3 to 1005,1004 shared", shared);
            Assert.True(output.IndexOf(shared, StringComparison.Ordinal) > output.IndexOf("已选 2 个好友", StringComparison.Ordinal));
            Assert.Contains(": 分享成功", HostAppRun.Lines(output, "[Show] Canvas").Single());
            Assert.Contains("[Server] 1005 shares: p3 from 1001", output);
            Assert.Contains("[Server] 1004 shares: p3 from 1001", output);
            Assert.Equal("[Server] 1002 shares: ", HostAppRun.Lines(output, "[Server] 1002 shares:").Single());
            // A QR code opens, and a click on it closes it.
            Assert.Equal(new[] { "shown", "hidden" }, HostAppRun.Looks(output, Window + "Platforms/Weibo/QR"));
        }

        // The headset's album preview steps to the next photo and names it; its picker (ShareFriendWindow,
        // from the preview of a friend's share): a row's tap and its Selected/UnSelected marks pick and unpick
        // the friend as they show, then the send shares and tips.
        [Fact]
        public void HeadsetPreviewStepsAndNames_PickerRowsAndMarksPickAsTheyShow()
        {
            const string Album = "Canvas/Panel/panel_PhotoAlbum/", Window = "Canvas/Window/PhotoShoreFriendListBG/", Row = Window + "List/Content/Friend[0]";
            var output = HostAppRun.Run("--platform 1",
                "point Player/LeftHand/Bracelet/Model", "frames 3", "ui album Player/LeftHand/Bracelet/PupWindowParent/BraceletMainPanel", "frames 10",
                $"click {Album}CreateView/MyAlbumView/Viewport/Content/p3", "frames 5", $"look {Album}Preview/Name", $"click {Album}Preview/Last", "frames 3",
                $"look {Album}Preview/Name", $"click {Album}Preview/Return", "frames 1", $"click {Album}Top/Friend", "frames 5", $"click {Album}CreateView/FriendShareView/Viewport/Content/p4", "frames 5",
                $"look {Album}Preview/Scroll/Viewport/Content",
                $"click {Album}Preview/ShareOrDelete/Share", "frames 5", $"click {Row}", $"look {Window}Count",
                $"click {Row}/Selected", $"look {Window}Count", $"click {Row}/UnSelected", $"click {Window}Send", "frames 5",
                $"look {Window}HeadTips/Text", "server as 1005 shares", $"click {Album}Preview/Return", "frames 1", $"click {Album}Top/Mine", "frames 5",
                $"click {Album}CreateView/MyAlbumView/Viewport/Content/p3", "frames 5", $"look {Album}Preview/ShareOrDelete/Share");

            var names = HostAppRun.Lines(output, "[Look] " + Album + "Preview/Name:");
            Assert.Equal(2, names.Select(n => n.Split(": shown ")[1]).Distinct().Count());
            // A preview of a single share scrolls to its slide, not to no place.
            Assert.DoesNotContain("NaN", HostAppRun.Lines(output, "[Look] " + Album + "Preview/Scroll/Viewport/Content:").Single());
            Assert.Equal(new[] { "1", "0" }, HostAppRun.Lines(output, "[Look] " + Window + "Count:").Select(l => l.Split(' ')[4]));
            Assert.Contains("[Server] MATERIAL_SHARE p4 to 1005 shared", output);
            Assert.EndsWith("shown \"分享成功\"", HostAppRun.Lines(output, "[Look] " + Window + "HeadTips/Text:").Single());
            Assert.Contains("[Server] 1005 shares: p4 from 1001", output);
            // An own photo's preview after a share's offers no share again.
            Assert.Contains("Share: hidden", HostAppRun.Lines(output, "[Look] " + Album + "Preview/ShareOrDelete/Share:").Single());
        }
    }
}
