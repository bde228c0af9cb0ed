/*
 * Keeps the shared UI canvas, head-top manager, channel number and config manager behind one
 * instance, which is created lazily. InitAsync starts a coroutine that loads the canvas and
 * manager prefabs and instantiates them. It then reads a channel number from a streaming-assets
 * text file, loads all configs, and only after that calls the caller's callback. The accessor
 * properties return null until the coroutine has set their fields, so callers should wait for the
 * callback.
 */
using Baidu.VR;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using System;
using Hotfix.Core;
using System.Collections;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Hotfix.Standard.UI;
using UnityEngine.Networking;

namespace Hotfix.Standard
{
    public class Zion
    {
        /// <summary>
        /// Created on the first read of Instance and reused on every later read.
        /// </summary>
        static Zion _instance;

        UICanvas _uiCanvas;
        HeadTopManager _headTopManager;
        ConfigManager _configs;
        System.Action _initCallBack;
        /// <summary>
        /// Filled during Init from channel.txt, and left at 0 when that text is not an integer.
        /// </summary>
        public int ChannelID;
        public static Zion Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Zion();
                }
                return _instance;
            }
        }

        public HeadTopManager headTopManager
        {
            get
            {
                return _headTopManager;
            }
        }

        public UICanvas uiCanvas
        {
            get
            {
                return _uiCanvas;
            }
        }

        public ConfigManager configs {
            get {
                return _configs;
            }
        }

        /// <summary>
        /// The id of the space the player is in, from the space list; 0 before entering one.
        /// </summary>
        public ulong GetCurSpaceId()
        {
            return DllMain.findSpace(DllMain.curSpace);
        }

        public void InitAsync(Action callBack)
        {
            // Stored in a field because Init finishes several frames later and reads it at its
            // end; calling again before then replaces it.
            _initCallBack = callBack;
            CoroutineZion.Instance.StartCoroutine(Init());
        }

        IEnumerator Init()
        {
            string uiAssetPath = AssetsCenter.Instance.GetAssetsPath("UI/Canvas.prefab");
            AsyncOperationHandle<GameObject> initCanvas = InternalAddressable.LoadAssetAsync<GameObject>(uiAssetPath);
            yield return initCanvas;

            AsyncOperationHandle<GameObject> initSceneObjectManager = InternalAddressable.LoadAssetAsync<GameObject>("NameManager");
            yield return initSceneObjectManager;

            // Both handles were awaited above, so Result is ready here; only the canvas, not this
            // manager object, is kept alive across scene loads.
            GameObject sceneObjectObj = GameObject.Instantiate(initSceneObjectManager.Result);
            _headTopManager = sceneObjectObj.GetXRComponent<HeadTopManager>();

            GameObject canvas = GameObject.Instantiate(initCanvas.Result);

            _uiCanvas = canvas.GetXRComponent<UICanvas>();

            GameObject.DontDestroyOnLoad(canvas);

            //获取渠道
            string path = PathUtils.GetStreamingFilePath("channel.txt");
            UnityWebRequest requestHandler = UnityWebRequest.Get(path);
            yield return requestHandler.SendWebRequest();

            Debug.Log("#####" + requestHandler.downloadHandler.text);
            try
            {
                // TryParse writes straight into the public field: text such as "abc" gives 0,
                // while surrounding whitespace, as in "12\n", still parses to 12.
                _ = int.TryParse(requestHandler.downloadHandler.text, out ChannelID);
            }
            catch
            {
                Debug.LogError("##### channel parse error");
            }

            _configs = new ConfigManager();
            LoadAllConfigOperation operation = _configs.LoadAllConfig();
            yield return operation;

            // Reached only after the configs finish loading, so the head-top manager, canvas and
            // config fields have all been assigned before the callback runs.
            if (_initCallBack != null)
            {
                _initCallBack();
            }
        }
    }
}
