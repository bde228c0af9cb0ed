/*
 * Lets a user pick a player name from a dropdown and sends a fixed violation JSON message to that
 * player through the RTC room. A start-up coroutine waits for the dropdown, hooks its selection
 * event and adds the local user. From then on, Update adds every newly seen player name and maps
 * it to a network id in Name2Id. Selecting a name looks up that id and sends the message.
 */
using System.Collections;
using System.Collections.Generic;
using com.ootii.Messages;
using UnityEngine;
using UnityEngine.UI;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Zion.Internal.Message;

namespace Hotfix.Custom.UI
{
    public class ViolationNoticeDemo : XRBehaviour
    {
        /// <summary>
        /// Keyed by display name, so two players with the same name keep only the first one's id;
        /// no entries are removed here.
        /// </summary>
        private Dictionary<string, long> Name2Id = new Dictionary<string, long>();
        /// <summary>
        /// Sent unchanged to whichever user is chosen.
        /// </summary>
        private string ViolationJson = "{\"type\":\"audio\",\"result\":{\"words\":\"[\"1\",\"22\"]\"}}";
        
        Dropdown _allAvatars;
        baidu_rtc_room.BaiduRtcRoom rtcInstance;
        
        public override void Start()
        {
            base.Start();
            CoroutineZion.Instance.StartCoroutine(_StartUpSettings());
        }

        IEnumerator _StartUpSettings()
        {
            // Retries once per frame until slot 0 yields a Dropdown.
            while (_allAvatars == null)
            {
                _allAvatars = BaseMono.ExtralDatas[0].parama.GetComponent<Dropdown>();
                yield return null;
            }

            // The selected index is ignored; DropSelect reads the caption text instead.
            _allAvatars.onValueChanged.AddListener(delegate (int a)
            {
                DropSelect();

            });
            _addSelf();
        }

        private void _addSelf()
        {
            // Dictionary.Add throws ArgumentException if this name is already a key.
            Name2Id.Add(GlobalData.Instance.Me.name, (long)GlobalData.Instance.Me.NetworkId);
            Dropdown.OptionData optionData = new Dropdown.OptionData
            {
                text = GlobalData.Instance.Me.name
            };
            _allAvatars.options.Add(optionData);
        }

        public override void Update()
        {
            base.Update();
            // Does nothing until the coroutine has found the dropdown.
            if (_allAvatars != null)
            {
                UpdateDict();
            }

        }


        private void UpdateDict()
        {
            foreach (var player in NetworkSetting.Instance.GetAllPlayer())
            {
                long id = (long)((NetworkObject)player.Avatar).Id;
                string name = player.Avatar.name;
                // Only unseen names are added, so calling this every frame appends each player
                // once.
                if (!Name2Id.ContainsKey(name))
                {
                    Name2Id.Add(name, id);
                    Dropdown.OptionData optionData = new Dropdown.OptionData
                    {
                        text = name
                    };
                    _allAvatars.options.Add(optionData);
                }
            }
        }

        private void UpdateDropDownOptions()
        {
            // Rebuilds the options in Name2Id's enumeration order.
            _allAvatars.ClearOptions();
            foreach (var key in Name2Id.Keys)
            {
                Dropdown.OptionData optionData = new Dropdown.OptionData
                {
                    text = key
                };
                _allAvatars.options.Add(optionData);
            }
        }

        public void DropSelect()
        {

            string selectedName = _allAvatars.captionText.text;
            // For a name with no id, it logs an error and sends nothing.
            if (Name2Id.ContainsKey(selectedName))
            {
                SendViolationJson(selectedName);
            }
            else
            {
                Debug.LogError("[Zion] user " + selectedName + " has exited");
            }
        }

        private void SendViolationJson(string username)
        {
            // The RTC instance is fetched on every send; if there is none, it logs and sends
            // nothing.
            rtcInstance = baidu_rtc_room.BaiduRtcRoom.GetRtcInstance();
            if (rtcInstance == null)
            {
                Debug.LogError("[Zion] GetRtcInstance Failed");
                return;
            }

            rtcInstance.sendMessageToUser(ViolationJson, Name2Id[username]);
            Debug.Log("ViolationJson Sent");
        }
    }
}
