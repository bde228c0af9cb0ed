/*
 * Two-button model picker. Start binds ExtralDatas 0 and 1 as buttons and wires their clicks. Once
 * SetModelPlayer has supplied a player, each click hides this selector and asks the player to
 * create model 1001 or 1002; before that, clicks do nothing.
 */
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine.UI;

namespace Hotfix.Custom.UI
{
    class ModelSelector : XRBehaviour
    {
        private ModelPlayer modelPlayer;
        private Button model1Btn;
        private Button model2Btn;
        /// <summary>
        /// Set at the end of Start so OnDestroy skips removing listeners when the buttons were
        /// never bound.
        /// </summary>
        private bool inited;

        public override void Start()
        {
            model1Btn = BaseMono.ExtralDatas[0].parama.GetComponent<Button>();
            model2Btn = BaseMono.ExtralDatas[1].parama.GetComponent<Button>();
            model1Btn.onClick.AddListener(OnModel1ButtonClick);
            model2Btn.onClick.AddListener(OnModel2ButtonClick);
            inited = true;
        }

        public override void OnDestroy()
        {
            if (!inited)
                return;
            model1Btn.onClick.RemoveListener(OnModel1ButtonClick);
            model2Btn.onClick.RemoveListener(OnModel2ButtonClick);
        }

        public void SetModelPlayer(ModelPlayer player)
        {
            modelPlayer = player;
        }

        private void OnModel1ButtonClick()
        {
            if (modelPlayer != null)
            {
                // The selector hides itself before the model is created.
                BaseMono.transform.gameObject.SetActive(false);
                modelPlayer.CreateModel(1001);
            }
        }

        private void OnModel2ButtonClick()
        {
            if (modelPlayer != null)
            {
                BaseMono.transform.gameObject.SetActive(false);
                modelPlayer.CreateModel(1002);
            }
        }
    }
}
