/*
 * An NPC that opens a web page when clicked. The page address arrives through a networked object's
 * data updates under the key usr.url.2dwebpage. Awake subscribes the data handler and a teleport
 * click handler, then reports a creation event. Each click sends an OpenWeb message with the
 * address plus a timestamp query and reports a popout event; OnDestroy reports destruction. Every
 * report gathers the NPC's position and rotation, the player's position, the address and the
 * current space into a table and uploads it at once through the analytics service.
 */
using UnityEngine;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Global.Message;
using com.ootii.Messages;
using Baidu.VR.Zion.Global.Event;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using LitJson;
using System;
using System.Collections;
using static Teleport;
using Baidu.VR.Internal.DataAnalysis;
using Baidu.VR.Zion.Internal;

namespace Hotfix.Standard.NPC
{
    public class PopoutScreenNpc : XRBehaviour
    {
        /// <summary> 数据上报应用标识 </summary>
        private const int ReportAppIdPlaceholder = 0;

        /// <summary> 弹窗网址 </summary>
        private string popoutWindowUrl = "";
        private NetworkObject _obj;
        private TeleportEventListener _eventListener;


        #region Public Function

        /// <summary>
        /// 点击弹出网页窗口
        /// </summary>
        /// <param name="gt"></param>
        public void PopoutWindow(GazeType gt)
        {
            Debug.Log("[Zion] PopoutScreenNpc Start");

            // The same time string goes into the URL and into the report, so the reported address
            // matches the opened one.
            string currentTime = CommonInfo.currentTime.ToString();

            OpenWeb ow = new OpenWeb();
            // Example: with current time 123, the URL is the stored address followed by
            // ?timestamp=123.
            ow.url = string.Format("{0}?timestamp={1}", popoutWindowUrl, currentTime);
            MessageDispatcher.SendMessageData(Baidu.VR.Zion.Global.Message.Type.OpenWeb.ToString(), ow);

            Report("3", currentTime);
        }

        #endregion

        #region Baidu.VR.Zion.IBehaviour



        public override void Awake()
        {
            // ExtralDatas order matters: index 0 holds the networked object, index 1 the teleport
            // listener.
            _obj = BaseMono.ExtralDatas[0].parama.GetComponent<NetworkObject>();
            _eventListener = BaseMono.ExtralDatas[1].parama.GetComponent<TeleportEventListener>();

            _obj.OnReceiveData += new Action<MapObjectInfo, ulong>(OnReceiveData);
            _eventListener.onTriggerClick += new System.Action<Teleport.GazeType>(PopoutWindow);

            Report("1", "");
        }

        public override void OnDestroy()
        {
            Report("2", "");
        }

        #endregion

        #region private Functions

        private void OnReceiveData(MapObjectInfo data, ulong timeStamp)
        {
            Debug.Log("PopoutScreenNpc::ReceiveData data:" + data);
            VarObj varObj;
            // The address is replaced only when the key exists, its value is non-null and holds a
            // string; otherwise the previous address stays.
            if (data.Object.Pool.AllVars.TryGetValue("usr.url.2dwebpage", out varObj) && varObj != null &&
                varObj.Var is string)
            {
                popoutWindowUrl = (string)varObj.Var;
                Debug.Log("[Zion] PopoutScreenNpc Parameters: " + popoutWindowUrl);
            }
        }

        /// <summary>
        /// 数据上报.
        /// </summary>
        /// <param name="type">行为类型 1-创建对象 2-销毁对象 3-弹出网页 4-打开对象面板</param>
        /// <param name="currentTime">时间戳</param>
        private void Report(string type, string currentTime)
        {
            // Creation and destruction reports pass an empty time, so the current time is filled
            // in here. Click reports reuse the time already placed in the URL.
            if (string.IsNullOrEmpty(currentTime))
            {
                currentTime = CommonInfo.currentTime.ToString();
            }

            Hashtable ht = new Hashtable();
            ht.Add("001001", "1"); //	用户操作类型	NPC
            ht.Add("001002", type); //	行为类型 1-创建对象 2-销毁对象 3-弹出网页 4-打开对象面板
            // The address field is rebuilt with the same timestamp format as PopoutWindow uses, so
            // it matches the URL actually opened.
            ht.Add("001003", string.Format("{0}?timestamp={1}", popoutWindowUrl, currentTime)); //	打开的网页地址

            JsonData jd = new JsonData();
            jd["0101"] = BaseMono.transform.position.ToString();  //	NPC 坐标	string	json	x,y,z
            jd["0102"] = BaseMono.transform.rotation.eulerAngles.ToString();  //	NPC 方向	string	json	pitch,yaw/z x
            jd["0103"] = Baidu.VR.Player.Instance.transform.position.ToString();  //	玩家的坐标	string	json	x,y,z

            ht.Add("001005", jd.ToJson()); //	行为相关信息

            ht.Add("001006", currentTime); //	时间戳	int	10位int

            ht.Add("001007", string.Format("{0}/{1}/{2}", BaseMono.transform.position.x, BaseMono.transform.position.y, BaseMono.transform.position.z)); //	物体坐标	string	串联字符串

            ht.Add("999999", CommonInfo.currentTime.ToString()); //	token
            ht.Add("999998", CommonInfo.currentSpaceId.ToString()); //	空间id
            ht.Add("999997", CommonInfo.currentSpace.name); //   空间名称

            // The integer constant is cast to the DataSource enum to select the reporting source.
            DataAnalysis.Get().UploadImmediately(ht, (DataSource)ReportAppIdPlaceholder);
        }

        #endregion

    }
}
