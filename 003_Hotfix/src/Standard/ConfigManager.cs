using Baidu.VR;
using LitJson;
using Hotfix.Standard.Core;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Hotfix.Standard.BigWorld.Apollo;
using Hotfix.Standard.Taxi;

namespace Hotfix.Standard
{
    /// <summary>
    /// The config tables. LoadAllConfig reads each table from its data file "Configs/&lt;class name&gt;.json"
    /// and parses it with the class's own ParseJson; GetConfig returns the loaded table of a type, or
    /// null for a type that is not a table or whose file failed to load.
    /// </summary>
    public class ConfigManager
    {
        static readonly Type[] CONFIG_TYPES =
        {
            typeof(MainConfig), typeof(MapData), typeof(NPCData), typeof(BubbleDialogData), typeof(CharacterEditorData),
            typeof(CharacterRandomAvatarData), typeof(ItemType), typeof(BackpackTypeConfig), typeof(XiaoDuTags),
            typeof(LuoBoPathData), typeof(ApolloPathData),
        };

        readonly Dictionary<Type, ZData> configs = new Dictionary<Type, ZData>();

        public LoadAllConfigOperation LoadAllConfig()
        {
            LoadAllConfigOperation operation = new LoadAllConfigOperation();
            CoroutineZion.Instance.StartCoroutine(LoadAll(operation));
            return operation;
        }

        IEnumerator LoadAll(LoadAllConfigOperation operation)
        {
            foreach (Type type in CONFIG_TYPES)
            {
                var handle = InternalAddressable.LoadAssetAsync<TextAsset>(AssetsCenter.Instance.GetAssetsPath($"Configs/{type.Name}.json"));
                yield return handle;
                // A missing or broken table is logged and left out, so the other tables still load.
                try
                {
                    ZData config = (ZData)Activator.CreateInstance(type, true);
                    config.ParseJson(handle.Result.text);
                    configs[type] = config;
                }
                catch (Exception e)
                {
                    Debug.LogError($"[Zion] ConfigManager load Configs/{type.Name}.json failed: {e.Message}");
                }
            }
            operation.Finish();
        }

        public JsonData GetLangJson()
        {
            return null;
        }

        public T GetConfig<T>() where T : ZData
        {
            configs.TryGetValue(typeof(T), out ZData config);
            return config as T;
        }
    }

    /// <summary>
    /// Yielded by Zion's start-up until every config table has been read.
    /// </summary>
    public class LoadAllConfigOperation : ZionBaseYieldInstruction
    {
        public override bool IsDone()
        {
            return m_isDone;
        }

        public override bool keepWaiting => !m_isDone;

        public override void Update()
        {
        }

        public void Finish()
        {
            m_isDone = true;
        }
    }
}
