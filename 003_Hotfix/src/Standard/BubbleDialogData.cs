using System.Collections.Generic;
using LitJson;
using Hotfix.Standard.Core;

namespace Hotfix.Standard
{
    /// <summary>
    /// The NPC speech bubbles, keyed by the ids that NonPlayerData.BubbleDialogID and the AITree
    /// parameters name.
    /// </summary>
    public class BubbleDialogData : ZData
    {
        public Dictionary<int, NpcBubble> NpcBubbles = new Dictionary<int, NpcBubble>();

        public override void ParseJson(string jsonData)
        {
            base.ParseJson(jsonData);
            JsonData json = JsonMapper.ToObject(jsonData);
            for (int i = 0; i < json.Count; i++)
            {
                NpcBubble bubble = new NpcBubble();
                bubble.ID = json[i].GetValue("ID", 0);
                bubble.Type = json[i].GetValue("Type", 0);
                bubble.Offset = json[i].GetValue("Offset", 0f);
                bubble.Text = json[i].GetValue("Text", string.Empty);
                bubble.Audio = json[i].GetValue("Audio", string.Empty);
                NpcBubbles[bubble.ID] = bubble;
            }
        }
    }

    /// <summary>
    /// One bubble: Type 0 is said when the NPC is clicked, 1 when the player comes within Offset;
    /// Audio names an effect clip, empty for none.
    /// </summary>
    public class NpcBubble
    {
        public int ID;
        public int Type;
        public float Offset;
        public string Text;
        public string Audio;
    }
}
