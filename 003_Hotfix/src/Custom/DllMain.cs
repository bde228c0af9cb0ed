/*
 * Keeps process-wide settings for the hotfix code in static fields. They are set through
 * SetDevelopVersion, SetAuditVersion, SetConfig and Main, and other classes read them; ModelPlayer
 * and SceneChangePoint, for example, branch on curPlatform. The load and unload hooks do nothing.
 */
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Global;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using com.ootii.Messages;
using Newtonsoft.Json;
using UnityEngine;

namespace Hotfix.Custom
{
    public static class DllMain
    {
        /// <summary>
        /// Compared with the values 1 through 5 elsewhere to choose input and camera handling. It
        /// stays 0 until Main runs.
        /// </summary>
        public static int curPlatform;
        public static int curChannel;
        public static bool isDevelopVersion;
        public static bool isAuditVersion;
        public static string curConfig;

        public static void DllLoaded()
        {

        }

        public static void SetDevelopVersion()
        {
            isDevelopVersion = true;
        }

        public static void SetAuditVersion()
        {
            isAuditVersion = true;
        }

        public static void SetConfig(string config)
        {
            curConfig = config;
        }

        public static void Main(int platform, int channel)
        {
            curPlatform = platform;
            curChannel = channel;
            Debug.Log("DllMain::Main platform:" + curPlatform + " channel:" + curChannel);
        }

        public static void DllUnLoaded()
        {

        }
    }
}
