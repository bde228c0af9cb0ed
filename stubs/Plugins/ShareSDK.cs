// Stands in for the ShareSDK plug-in (cn.sharesdk.unity3d): no platform is reached; each share is kept, with its content, in
// `shared` and logged.
using System.Collections.Generic;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum PlatformType { WeChat }

    public class ShareContent
    {
        public readonly Dictionary<string, object> shareParams = new Dictionary<string, object>();
        public void SetTitle(string title) => shareParams["title"] = title;
        public void SetFilePath(string filePath) => shareParams["filePath"] = filePath;
        public void SetShareType(int shareType) => shareParams["type"] = shareType;
        public void SetSourceFileExtension(string sourceFileExtension) => shareParams["sourceFileExtension"] = sourceFileExtension;
    }

    public class ShareSDK : MonoBehaviour
    {
        public readonly List<KeyValuePair<PlatformType, ShareContent>> shared = new List<KeyValuePair<PlatformType, ShareContent>>();

        public void ShareContent(PlatformType platform, ShareContent content)
        {
            shared.Add(new KeyValuePair<PlatformType, ShareContent>(platform, content));
            Debug.Log("[ShareSDK] share to " + platform + ": " + string.Join(", ", content.shareParams));
        }
    }
}
