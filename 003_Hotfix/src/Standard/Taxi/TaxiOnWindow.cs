/*
 * Destination picker shown after boarding. Start plays a voice cue, hides the button for the
 * boarding station and wires the others. Clicking one moves the check box onto it and writes the
 * matching Station into StationData.targetName. Confirm, which needs a chosen target, sets the
 * departure flag and passes the target path's nodes to StationData for TaxiController to drive.
 * Cancel sets the exit flag and clears the target and its path; both buttons close and destroy the
 * window.
 */
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Zion.Global;
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix.Standard.Taxi
{
    class TaxiOnWindow : XRBehaviour
    {
        private Transform _content;

        /// <summary> 选择框 </summary>
        private Transform _checkBox;
        /// <summary> 确定按键 </summary>
        private Button _confirm;
        /// <summary> 取消按键 </summary>
        private Button _cencel;

        private AudioTTS _audioTTS;

        /// <summary> 罗伯网数据 </summary>
        public LuoBoPathItemData LuoBoData { get; private set; }

        public override void Awake()
        {
            _content = ((Transform)BaseMono.ExtralDatas[0].parama).GetComponent<Transform>();
            _checkBox = ((Transform)BaseMono.ExtralDatas[1].parama).GetComponent<Transform>();
            _confirm = BaseMono.ExtralDatas[2].parama.GetComponent<Button>();
            _cencel = BaseMono.ExtralDatas[3].parama.GetComponent<Button>();
            _audioTTS = BaseMono.GetComponent<AudioTTS>();
        }

        public override void Start()
        {
            _audioTTS.TTSKey = "1469933328562913280";
            _audioTTS.Play();
            _checkBox.gameObject.SetActive(false);
            for (int i = 0; i < _content.childCount; i++)
            {
                GameObject btn = _content.GetChild(i).gameObject;
                // Buttons are matched by GameObject name against the Station enum's names, so
                // child names must equal those enum names.
                if (btn.name == StationData.stationName.ToString())
                {
                    btn.SetActive(false);
                    continue;
                }

                // btn is declared inside the loop, so each lambda captures its own button.
                btn.GetComponent<Button>().onClick.AddListener(() => { OnButtonClick(btn); });

            }

            _confirm.onClick.AddListener(OnClickConfirm);
            _cencel.onClick.AddListener(OnClickCencel);
        }

        void OnButtonClick(GameObject obj)
        {
            _checkBox.gameObject.SetActive(true);
            _checkBox.SetParent(obj.transform);
            _checkBox.localPosition = Vector3.zero;
            // A name not listed here leaves targetName unchanged.
            switch (obj.name)
            {
                case "TechnologyCenter":
                    StationData.targetName = Station.TechnologyCenter;
                    break;
                case "HomeOfCreators":
                    StationData.targetName = Station.HomeOfCreators;
                    break;
                case "DigitalIPStreet":
                    StationData.targetName = Station.DigitalIPStreet;
                    break;
                case "LiteraryWorld":
                    StationData.targetName = Station.LiteraryWorld;
                    break;
            }
        }
        void OnClickConfirm()
        {
            // With no target chosen, confirm does nothing and the window stays open.
            if (StationData.targetName != Station.Null)
            {
                
                if (DllMain.curPlatform != (int)PlatformType.VR)
                {
                    BaseMono.gameObject.transform.parent.GetComponent<Image>().enabled = false;
                   
                }

                // TaxiController consumes this flag once to start the departure audio and timer.
                StationData.playAudioBool = true;

                GetData(StationData.getLuoBoPath(StationData.targetName));

                Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
                UnityEngine.Object.Destroy(this.BaseMono.gameObject);

            }
        }
        void GetData(string pathId)
        {
            LuoBoData = null;
            LuoBoData = LuoBoPathData.GetPathData(pathId);
            // TaxiController drives only while StationData.targetCarArray is non-null, after
            // GoToNext is set.
            StationData.getPositionData(LuoBoData.nodes);
        }
        void OnClickCencel()
        {
            Debug.Log("下车");
            StationData.stationBool = true;
            StationData.targetName = Station.Null;
            // A null path stops driving in OnTriggerStay, and stationBool makes it release the
            // player on its next call.
            StationData.targetCarArray = null;
            if (DllMain.curPlatform != (int)PlatformType.VR)
            {
                BaseMono.gameObject.transform.parent.GetComponent<Image>().enabled = false;
            }
            Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
            UnityEngine.Object.Destroy(this.BaseMono.gameObject);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the listeners added in Start from every child button, including the hidden
            // one.
            for (int i = 0; i < _content.childCount; i++)
            {
                _content.GetChild(i).GetComponent<Button>().onClick.RemoveAllListeners();
            }

            _confirm.onClick.RemoveAllListeners();
            _cencel.onClick.RemoveAllListeners();
        }

    }
}
