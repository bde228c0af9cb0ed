/*
 * Handles emoji events for a VR panel and wires a return button that closes the panel. Each of the
 * three emoji types spawns a primitive cube and passes it to the head-top manager, which shows it
 * above the player's headset.
 */
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;

using UnityEngine.UI;
using Baidu.VR;

namespace Hotfix.Standard.UI.Emoji
{
    class VREmojiManager : XRBehaviour
    {
        private Button _return;       

        private const string EMOJI_LOVE = "Emoji_Love";
        private const string EMOJI_LIKE = "Emoji_Like";
        private const string EMOJI_FAIRWORKS = "Emoji_Fairworks";

        public override void Start()
        {
            // The return button comes from ExtralDatas slot 0. Its listener is added in Start, so
            // clicks before Start have no effect.
            _return = BaseMono.ExtralDatas[0].parama.GetComponent<Button>();
            _return.onClick.AddListener(Return);
        }
        void Return()
        {
            Zion.Instance.uiCanvas.Close(this.transform);
        }

        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            // All three emoji branches build the same cube, place it at the origin, scale it to
            // 0.2 on each axis and return false; only the log line differs.
            if (EventType == EMOJI_LOVE)
            {
                Debug.Log("发射一堆爱心");
                GameObject emojiObj = GameObject.CreatePrimitive(PrimitiveType.Cube);

                emojiObj.transform.position = new Vector3(0f, 0f, 0f);
                emojiObj.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                Zion.Instance.headTopManager.Show(Player.Instance.hmdTransform, emojiObj, HeadTopShowType.Effect);
                return false;
            }
            else if (EventType == EMOJI_LIKE)
            {
                Debug.Log("给你点个赞");
                GameObject emojiObj = GameObject.CreatePrimitive(PrimitiveType.Cube);

                emojiObj.transform.position = new Vector3(0f, 0f, 0f);
                emojiObj.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                Zion.Instance.headTopManager.Show(Player.Instance.hmdTransform, emojiObj, HeadTopShowType.Effect);
                return false;
            }
            else if (EventType == EMOJI_FAIRWORKS)
            {
                Debug.Log("来几发烟花");
                GameObject emojiObj = GameObject.CreatePrimitive(PrimitiveType.Cube);

                emojiObj.transform.position = new Vector3(0f, 0f, 0f);
                emojiObj.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                Zion.Instance.headTopManager.Show(Player.Instance.hmdTransform, emojiObj, HeadTopShowType.Effect);
                return false;
            }
            // Unmatched event types go to the base handler; closing the panel happens only through
            // the return button.
            return base.OnUIEventListener(EventType, go);
        }
    }
}
