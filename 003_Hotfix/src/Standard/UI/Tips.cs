/*
 * Shows short text tips. ShowTips loads the tips prefab once through Addressables and caches it in
 * the static _tipsGo. Each call then instantiates a copy, sets its text, opens it on the UI canvas
 * and plays its animation. A copy destroys itself when it receives the "TipsComplete" UI event.
 */
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Hotfix.Core;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

namespace Hotfix.Standard.UI
{
    public class Tips : XRBehaviour
    {
        private Text _content;
        private Animation _ain;
        static GameObject _tipsGo;

        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            if (EventType == "TipsComplete")
            {
                GameObject.Destroy(BaseMono.gameObject);
                return false;
            }
            return true;
        }

        public override void Awake()
        {
            _content = BaseMono.ExtralDatas[0].parama.GetComponent<Text>();
            _ain = BaseMono.ExtralDatas[1].parama.GetComponent<Animation>();
        }

        public static void ShowTips(string content)
        {
            // While the first load is still pending, _tipsGo is null, so each call in that time
            // starts its own load; every completion still creates its tip.
            if (_tipsGo == null)
            {
                Addressables.LoadAssetAsync<GameObject>(Singleton2<AssetsCenter>.Instance.GetAssetsPath("UI/Tips.prefab")).Completed+=(AsyncOperationHandle<GameObject> obj) =>
                {
                    _tipsGo = obj.Result;
                    CreateTips(content);
                };
            }
            else
            {
                CreateTips(content);
            }
        }

        private static void CreateTips(string content)
        {
            var tips = GameObject.Instantiate(_tipsGo).GetXRComponent<Tips>();
            tips.SetText(content);
            tips.Show();
        }

        void LoadComplete(AsyncOperationHandle<GameObject> obj)
        {
            GameObject.Instantiate(obj.Result).GetXRComponent<Tips>();
        }
        
        void SetText(string content)
        {
            // Unchanged text returns early and skips the layout rebuild.
            if(_content.text==content) return;
            _content.text = content;
            // Rebuilds each ContentSizeFitter's layout at once so the tip is sized to the new text
            // before it is shown.
            var contentSizeFitters= BaseMono.gameObject.GetComponentsInChildren<ContentSizeFitter>();
            foreach (var aa in contentSizeFitters)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(aa.GetComponent<RectTransform>());
            }
        }

        public void Show()
        {
            Zion.Instance.uiCanvas.Open(BaseMono.gameObject);
            _ain.Play();
        }
    }
}
