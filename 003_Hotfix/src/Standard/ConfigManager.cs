using Baidu.VR;
using Baidu.VR.LitJson;
using Hotfix.Standard.Core;
using UnityEngine;

namespace Hotfix.Standard
{
    /// <summary>
    /// Every member here is empty: loading does nothing, and both getters return null whatever is
    /// asked for.
    /// </summary>
    public class ConfigManager
    {
        public void LoadAllConfig()
        {
        }

        public JsonData GetLangJson()
        {
            return null;
        }

        public T GetConfig<T>() where T : ZData
        {
            return null;
        }
    }
}
