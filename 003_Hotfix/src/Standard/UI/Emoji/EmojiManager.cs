/*
 * Runs an emoji panel. Awake wires the close button and starts async loads of three particle
 * prefabs into fields. Each emoji event clones the matching loaded prefab and hands the clone to
 * the head-top manager, which shows it above the player's headset. Every incoming UI event first
 * starts the panel's slide-out and close. The load callbacks and the event handler share the three
 * prefab fields, and each field stays null until its load completes.
 */
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using Baidu.VR;

namespace Hotfix.Standard.UI.Emoji
{
    public class EmojiManager : XRBehaviour
    {
        private Transform emojiRoot;
        private Button close;

        private const string EMOJI_LOVE = "Emoji_Love";
        private const string EMOJI_LIKE = "Emoji_Like";
        private const string EMOJI_FAIRWORKS = "Emoji_Fairworks";

        private GameObject Wonderfulobj;
        private GameObject LoveObj;
        private GameObject FireworksObj;

        public override void Awake()
        {
            // Slot 0 is the emoji root transform and slot 1 is the close button.
            emojiRoot = BaseMono.ExtralDatas[0].parama;
            close = BaseMono.ExtralDatas[1].parama.GetComponent<Button>();
            close.onClick.AddListener(CloseEmojiPanel);

            // The three effect prefabs load asynchronously; clicking before a load completes
            // shows no effect.
            Addressables.LoadAssetAsync<GameObject>("Emoji/particle effects/prefaber/Wonderful").Completed += LoadWonderfulSuccess;
            Addressables.LoadAssetAsync<GameObject>("Emoji/particle effects/prefaber/Love").Completed += LoadLoveObjSuccess;
            Addressables.LoadAssetAsync<GameObject>("Emoji/particle effects/prefaber/Fireworks").Completed += LoadFireworksSuccess;
        }
        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            // This runs before the event type is checked, so even unhandled events close the
            // panel.
            CloseEmojiPanel();

            // Each emoji branch returns false whether or not a prefab was available. If the prefab
            // has not loaded yet, the click only closes the panel.
            if (EventType == EMOJI_LOVE)
            {
                Debug.Log("发射一堆爱心");
                GameObject emojiObj = CreateEmojiObj(LoveObj);
                if (emojiObj == null) return false;
                // The clone is placed at the world origin and its scale is set to 0.2 on each axis
                // before the head-top manager takes it.
                emojiObj.transform.position = new Vector3(0f, 0f, 0f);
                emojiObj.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                Zion.Instance.headTopManager.Show(Player.Instance.hmdTransform, emojiObj, HeadTopShowType.Effect);
                return false;
            }
            else if (EventType == EMOJI_LIKE)
            {
                Debug.Log("给你点个赞");
                GameObject emojiObj = CreateEmojiObj(Wonderfulobj);
                if (emojiObj == null) return false;
                emojiObj.transform.position = new Vector3(0f, 0f, 0f);
                emojiObj.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                Zion.Instance.headTopManager.Show(Player.Instance.hmdTransform, emojiObj, HeadTopShowType.Effect);
                return false;
            }
            else if (EventType == EMOJI_FAIRWORKS)
            {
                Debug.Log("来几发烟花");
                GameObject emojiObj = CreateEmojiObj(FireworksObj);
                if (emojiObj == null) return false;
                emojiObj.transform.position = new Vector3(0f, 0f, 0f);
                emojiObj.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                Zion.Instance.headTopManager.Show(Player.Instance.hmdTransform, emojiObj, HeadTopShowType.Effect);
                return false;
            }
            else if (EventType == "return")
            {
                // Unlike the emoji branches, this one does not return here and falls through to
                // the base handler.
                Zion.Instance.uiCanvas.Close(this.gameObject);
            }
            return base.OnUIEventListener(EventType, go);
        }

        private GameObject CreateEmojiObj(GameObject emojiObj)
        {
            // Returns null when the prefab has not loaded yet; each caller checks for that before
            // positioning.
            if (emojiObj == null) return null;
            GameObject obj = GameObject.Instantiate(emojiObj);
            return obj;
        }

        private void LoadWonderfulSuccess(AsyncOperationHandle<GameObject> obj)
        {
            // obj.Result is the loaded prefab asset, which CreateEmojiObj clones on every click.
            Wonderfulobj = obj.Result;
        }

        private void LoadLoveObjSuccess(AsyncOperationHandle<GameObject> obj)
        {
            LoveObj = obj.Result;
        }

        private void LoadFireworksSuccess(AsyncOperationHandle<GameObject> obj)
        {
            FireworksObj = obj.Result;
        }
        private void CloseEmojiPanel()
        {
            // The target x is the canvas width plus half the panel width, reached over 0.5
            // seconds. For example, 1920 + 400/2 = 2120. The panel is closed only when the tween
            // completes.
            transform.DOLocalMoveX(UICanvas.canvasW + this.GetComponent<RectTransform>().sizeDelta.x / 2f, 0.5f)
               .OnComplete(() =>
               {
                   Zion.Instance.uiCanvas.Close(this.transform);
               });
        }
    }
}
