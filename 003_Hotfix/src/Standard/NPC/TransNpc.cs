/*
 * Teleports the player through the first client function its network object received, but only
 * when the current client platform is enabled in the data the object receives. The networked value
 * trans_platform_available is a comma list of five numbers in the order android, vr, windows, ios,
 * osx. Each number above zero enables that platform and adds its tag to the text shown to the
 * user. Awake subscribes to data and client functions and, through test_, adds a handler to
 * OnEncounter, which a player entering the trigger raises once functions are present. That handler
 * either calls Transfer or, if the platform is not enabled and platform data has arrived, opens a
 * notice that lists the enabled platforms.
 */
using System;
using Baidu.Zion.Internal.UI;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.AddressableAssets;
using System.Collections.Generic;

namespace Hotfix.Standard.NPC
{
    public class TransNpc : XRBehaviour
    {
        public void Transfer()
        {
            if (functionList != null)
            {
                if (0 < functionList.Count)
                {
                    // Only the first function is used, and the request is "#" + trigger type +
                    // space + name.
                    _obj.SendInteractionRequest("#" + functionList[0].strTriggerType + " " + functionList[0].strName);
                }
            }
        }

        /* 可跨平台传送项目 - 客户端类型 */
        static public string[] supportedPlatforms = { "[ANDORID]", "[VR]", "[WINDOWS]", "[IOS]", "[OSX]" };

        public override void Awake()
        {
            _obj = BaseMono.ExtralDatas[0].parama.GetComponent<NetworkObject>();
            _obj.OnReceiveData += OnReceiveData;
            _obj.OnReceiveClientFunction += OnReceiveClientFunction;
            // Hooks the encounter handler, so the platform check runs on every trigger entry by a
            // player.
            test_();
        }

        private void OnReceiveData(MapObjectInfo data, ulong timeStamp)
        {

            Debug.LogWarning("TransNpc::ReceiveData data:" + data);
            //解析        
            var vars = data.Object.Pool;

            if (vars.AllVars.TryGetValue("trans_platform_available", out VarObj var))
            {
                if (var != null)
                {
                    if (var.Var is string)
                    {
                        /* 返回数据解析 */
                        platforms_available = ((string)var.Var).Split(',');
                        // Example: "1,0,1,0,0" enables android and windows, which gives platforms
                        // = "[ANDORID][WINDOWS]". Fewer than five entries or a non-numeric entry
                        // throws here.
                        android = 0 < int.Parse(platforms_available[0]);
                        vr = 0 < int.Parse(platforms_available[1]);
                        windows = 0 < int.Parse(platforms_available[2]);
                        ios = 0 < int.Parse(platforms_available[3]);
                        osx = 0 < int.Parse(platforms_available[4]);
                        bool[] availables = { android, vr, windows, ios, osx };
                        // The text is rebuilt from empty on each update, so platforms the server
                        // turns off drop out.
                        platforms = "";
                        for (int i = 0; i < availables.Length; i++)
                        {
                            if (availables[i])
                            {
                                platforms += supportedPlatforms[i];
                            }
                        }
                    }
                }
            }

            Debug.Log(string.Format("TransNPC Parameters: {0}", platforms));

        }

        string platforms = "";

        /* 可跨平台传送项目 */
        string[] platforms_available;
        bool android;
        bool vr;
        bool windows;
        bool ios;
        bool osx;
        /// <summary>
        /// The curPlatform codes use a different order from supportedPlatforms: 1 vr, 2 android, 3
        /// ios, 4 windows, 5 osx. Any other code counts as not enabled, and before platform data
        /// arrives every flag is false.
        /// </summary>
        bool currentAvailable => DllMain.curPlatform switch { 1 => vr, 2 => android, 3 => ios, 4 => windows, 5 => osx, _ => false };

        public override void OnTriggerEnter(Collider other)
        {
            Debug.Log("TransNpc::OnTriggerEnter");
            if (other.GetComponentInParent<Player>() != null) //玩家可以交互,
            {
                if (functionList != null)
                {
                    if (functionList.Count > 0)
                    {
                        OnEncounter?.Invoke();
                    }
                }
            }
        }

        private void OnReceiveClientFunction(List<ClientFunction> clientFunction)
        {
            Debug.Log("[Zion] TransNpc::OnReceiveClientFunction");
            // The list is replaced whole on each delivery, and Transfer and OnTriggerEnter read it
            // directly.
            functionList = clientFunction;
        }

        private NetworkObject _obj;
        private List<ClientFunction> functionList;


        public Action OnEncounter;

        private void test_()
        {
            // 掉用示例
            OnEncounter += () =>
            {
                // The client's own platform must be enabled; otherwise, once the server has sent
                // them, the notice lists the enabled ones.
                if (currentAvailable)  //当前平台不支持传送至某些平台时，弹出提示框
                {
                    Debug.Log("Trans Start Transfer");
                    Transfer();
                }
                else if (platforms_available != null)
                {
                    // The notice prefab is instantiated asynchronously each time, and its confirm
                    // button closes that same instance.
                    Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/ServiceRetaining.prefab")).Completed += obj =>
                    {
                        var go = obj.Result;
                        var window = go.GetComponent<CommonRemindWindow>();
                        window.Init("", string.Format("检测到该开发者发布的空间当前仅支持{0}，\n暂不支持您当前所使用的客户端类型", platforms), RemindWindowType.Title, "", "确定");
                        window.confirmBtn.onClick.AddListener(() =>
                        {
                            Zion.Instance.uiCanvas.Close(go);    // 传送窗口关闭
                        });
                        Zion.Instance.uiCanvas.Open(go);         // 打开传送窗口
                    };
                }

            };
        }
    }
}
