/*
 * Parses the version-update response into flags and strings. A nonzero code or a missing "data"
 * object leaves the update fields at their defaults, and any exception ends parsing with its
 * message stored in Message.
 */
using System;
using LitJson;
using Hotfix.Standard.Core;
using UnityEngine;

namespace Hotfix.Standard.UI
{
	public class VersionData : ZData
	{
        private const int NO_UPDATE = 0;
        private const int TIPS_UPDATE = 1;
        private const int FORCE_UPDATE = 2;
        public bool HasUpdate;//是否有更新
		public bool ForcedUpdating;//是否强制更新
		public string AppUrl;//新版本下载地址
		public string NewVersionNumber;//新版本号
		public string AppMD5;//资源的md5
        public string LastVersion;//新版本信息
        public string UpdateInfo;//更新信息
        public int ErrorCode;
        public string Message;

        public override void ParseJson(string jsonStr)
        {
	        try
	        {
		        JsonData jd = JsonMapper.ToObject(jsonStr);
		        // If ToObject throws, ErrorCode keeps its default of 0 and only Message changes.
		        ErrorCode = jd.GetValue("code", 0);
		        Message = jd.GetValue("message", string.Empty);
		        Debug.Log(jsonStr);
		        if (ErrorCode != 0)
			        return;
		        if (!jd.Keys.Contains("data")) 
			        return;
		        JsonData data = jd["data"];
		        // Status 2 sets both update flags, 1 only HasUpdate, and 0 or any other value
		        // neither.
		        var upgradeStatus = data.GetValue("upgrade_status", NO_UPDATE);
		        NewVersionNumber = data.GetValue("new_version", "0");
		        AppUrl = data.GetValue("app_url", "");
		        AppMD5 = data.GetValue("app_md5", "");
		        // Reads the same key as NewVersionNumber but falls back to an empty string instead
		        // of "0".
		        LastVersion = data.GetValue("new_version", "");
		        if (upgradeStatus != NO_UPDATE && data.Keys.Contains("upgrade_infos") 
		                                       && data["upgrade_infos"] != null)
		        {
			        JsonData upgradeInfo = data["upgrade_infos"];
			        // UpdateInfo starts null and each entry's "info" is followed by a newline;
			        // entries "a" and "b" give "a\nb\n".
			        for (int i = 0; i < upgradeInfo.Count; i++)
			        {
				        JsonData info = upgradeInfo[i];
				        UpdateInfo += info.GetValue("info", "");
				        UpdateInfo += "\n";
			        }
		        }
        
		        if (upgradeStatus == FORCE_UPDATE)
		        {
			        HasUpdate = true;
			        ForcedUpdating = true;
		        }
		        else if (upgradeStatus == TIPS_UPDATE)
		        {
			        HasUpdate = true;
		        }
	        }
	        catch (Exception e)
	        {
		        Message = e.Message;
		        
	        }
        }
	}
}
