// Stand-in for the game server, config area: the named configs that the client asks for with
// GetConfig (section "configs" of ServerData.json), and the config objects the framework hands on.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Baidu.VR.Zion.Internal;
using Type = Baidu.VR.Zion.Internal.Message.Type;
using GetConfig = Baidu.VR.Zion.Internal.Message.GetConfig;

namespace Baidu.VR.Zion.Internal
{
    /// <summary>The "radio_config" config: the radio stream and whether it is on (state 1).</summary>
    public class RadioLinkResponse
    {
        public RadioLinkData data;
    }

    public class RadioLinkData
    {
        public int state;
        public string play_url;
    }
}

namespace Baidu.VR.Zion.Server
{
    public partial class GameServer
    {
        /// <summary>The configs by name, as the data file holds them.</summary>
        public Dictionary<string, JToken> Configs;

        // The object the framework makes of a config; other configs go out as their JSON text.
        static readonly Dictionary<string, System.Type> configTypes = new Dictionary<string, System.Type>
        {
            ["radio_config"] = typeof(RadioLinkResponse),
        };

        [Area]
        void StartConfig()
        {
            Configs = Section<Dictionary<string, JToken>>("configs");
            Listen(Type.GetConfig, m =>
            {
                var msg = (GetConfig)m.Data;
                bool found = Configs.TryGetValue(msg.config_name ?? "", out var config);
                object answer = !found ? null : configTypes.TryGetValue(msg.config_name, out var type) ? config.ToObject(type) : config.ToString();
                Later(() =>
                {
                    Debug.Log($"[Server] GetConfig {msg.config_name}: {(found ? "0" : "1")}");
                    msg.response?.Invoke(found ? 0 : 1, answer);
                });
            });
        }
    }
}
