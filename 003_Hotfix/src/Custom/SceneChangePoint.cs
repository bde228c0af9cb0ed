/*
 * Loads another scene after transition effects once a player enters this trigger. Awake reads
 * three extra-data entries: a first effect, the current scene root, and a template copied into a
 * second, camera-attached effect. Entering sends StopGusetLogic when GuestLogic.NeedGuestLogic is
 * set, and otherwise starts StartLoadScene on the shared CoroutineZion runner. That coroutine
 * plays a sound, shows the effects with timed waits and then picks the target scene from
 * OtherData.
 */
using System.Collections;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using com.ootii.Messages;
using Hotfix.Standard;
using UnityEngine;
using CoroutineZion = Baidu.VR.Zion.Internal.ILRuntimeAddition.CoroutineZion;

namespace Hotfix.Custom
{
    class SceneChangePoint : XRBehaviour
    {
        /// <summary>
        /// Blocks repeat entries. It is reset on exit only while guest logic is needed, so
        /// otherwise the point fires once.
        /// </summary>
        private bool triggered;
        GameObject sceneChangeEffect;
        GameObject sceneRoot;
        GameObject sceneChangeEffect2;
        
        private string sceneName { get => BaseMono.OtherData; }
        public override void Awake()
        {
            if(BaseMono.ExtralDatas.Count > 0)
            {
                sceneChangeEffect = BaseMono.ExtralDatas[0].parama.gameObject;
                sceneRoot = BaseMono.ExtralDatas[1].parama.gameObject;
                // A copy is used, so reparenting it under the camera and destroying it later leave
                // the template in place.
                sceneChangeEffect2 = GameObject.Instantiate( BaseMono.ExtralDatas[2].parama.gameObject);
                sceneChangeEffect?.SetActive(false);
                sceneChangeEffect2?.SetActive(false);
            }
        }

        public override void OnTriggerEnter(Collider other)
        {
            if (other.GetComponentInParent<Player>()!=null)
            {
                if (triggered)
                {
                    return;
                }
                triggered = true;
				if (Hotfix.Standard.GuestLogic.NeedGuestLogic)
				{
                    MessageDispatcher.SendMessage("StopGusetLogic");

				}
				else
				{
                    CoroutineZion.Instance.StartCoroutine(StartLoadScene());
                }
            }
        }

        public override void OnTriggerExit(Collider other)
        {
            if(Hotfix.Standard.GuestLogic.NeedGuestLogic)
            {
                if (other.GetComponentInParent<Player>() != null)
                {
                    if (triggered)
                    {
                        triggered = false;
                    }
                }
            }
        }

        IEnumerator StartLoadScene()
        {
            AudioEffectPlayer.Instance.PlayEffect("chuansong");
            if (sceneChangeEffect != null)
            {
                sceneChangeEffect.SetActive(true);
                // With both effects present, the load call comes about 6.5 seconds after entry: 4
                // seconds here plus 2.5 below.
                yield return new WaitForSeconds(4);
            }

            if (sceneChangeEffect2 != null)
            {

                // Hides the current scene while the second effect plays in front of the camera.
                sceneRoot?.SetActive(false);

                sceneChangeEffect2.SetActive(true);
                Transform cameraT = null;
                // Platform value 1 follows the headset, and values 2 to 5 follow the third-person
                // camera. Any other value leaves cameraT null, so the effect becomes a scene root
                // object.
                if (DllMain.curPlatform == 1)
                {
                    cameraT = Baidu.VR.Player.Instance.hmdTransform;
                }
                else if(DllMain.curPlatform == 2 || 
                    DllMain.curPlatform == 3 ||
                    DllMain.curPlatform == 4 ||
                    DllMain.curPlatform == 5)
                {
                    cameraT = Baidu.VR.Player.Instance.GetComponent<PlayerThirdCamera>().GetThirdCamera().transform;
                }
                // Switches off the first camera found inside the copy before it is attached to the
                // player's view.
                sceneChangeEffect2.GetComponentInChildren<Camera>()?.gameObject.SetActive(false);

                sceneChangeEffect2.transform.parent = cameraT;
                // Places the effect 3.97 units straight ahead of the camera, facing the same way.
                sceneChangeEffect2.transform.localPosition = new Vector3(0, 0, 3.97f);
                sceneChangeEffect2.transform.localRotation = Quaternion.identity;

                // The copy is destroyed 8 seconds from now, which outlasts the 2.5 second wait
                // before the load call.
                GameObject.Destroy(sceneChangeEffect2, 8);
                yield return new WaitForSeconds(2.5f);
            }
            // Each known name loads the space of the same name, passing its own scene name
            // argument. An OtherData value that matches no case loads nothing.
            switch (sceneName)
            {
                case "芯片":
                    Hotfix.DllMain.LoadScene(Hotfix.DllMain.findSpace("芯片"), "", "", true, "XinPian", "", true, false, true);
                    break;

                case "无人车":
                    Hotfix.DllMain.LoadScene(Hotfix.DllMain.findSpace("无人车"), "", "", true, "WurenChe", "", true, false, true);
                    break;

                case "跳水":
                    Hotfix.DllMain.LoadScene(Hotfix.DllMain.findSpace("跳水"), "", "", true, "YouYongGuan", "", true, false, true);
                    break;

                case "智能家居":
                    Hotfix.DllMain.LoadScene(Hotfix.DllMain.findSpace("智能家居"), "", "", true, "ZhinengJiaJu", "", true, false, true);
                    break;

                default:
                    break;
            }
        }
    }
}
