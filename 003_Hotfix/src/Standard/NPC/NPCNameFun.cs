/*
 * Fades an NPC's name tag in and out with the player's distance. Awake picks the viewpoint
 * transform, the HMD on APP and the third-person camera otherwise, and finds the NameBillboard.
 * Start writes the NPC name into it and starts a coroutine that calls showName every half second.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Baidu.VR;
using Baidu.VR.Zion;


namespace Hotfix.Standard.NPC
{
    namespace NPCFunction
    {
        public class NPCNameFun : NPCFunBase
        {
            Transform textName; //文本
            Transform player;  //玩家
            Vector3 TargetRotation;     //目标角度
            NonPlayerData npcData;
            /// <summary>
            /// True after the tag has faded out, and false while it is shown or fading in; it
            /// starts false, so the tag counts as visible until the first out-of-range check.
            /// </summary>
            bool show = false;  //页面UI是否显示
            bool close = false;

            public override void Awake()
            {
                base.Awake();

                if (DllMain.curPlatform == DllMain.PlatForm.APP)
                {
                    player = Singleton2<Player>.Instance.hmdTransform;
                }
                else
                {
                    //在第一视角下使用第三视角的相机做billboard效果
                    player = Singleton2<Player>.Instance.GetComponent<PlayerThirdCamera>().GetThirdCamera().transform;
                }

                textName = BaseMono.transform.Find("MoveNPC").Find("Canvas").Find("NameBillboard");
                npcData = XRnpc.GetInstance().GetNpcData(int.Parse(BaseMono.OtherData));
            }

            public override void Start()
            {
                base.Start();
                BaseMono.transform.Find("UrlCanvas").gameObject.SetActive(false);
                textName.GetComponentInChildren<Text>().text = npcData.NpcName;
                BaseMono.StartCoroutine(NameLook());
            }

            IEnumerator NameLook()
            {
                while (true)
                {
                    showName();
                    yield return new WaitForSeconds(0.5f);
                }

            }

            void showName()
            {

                // Within 10 units (squared distance below 100) the canvas holding the tag turns to
                // the player and, if the tag was faded out, fades back in.
                if ((player.position - textName.position).sqrMagnitude < 10 * 10)
                {
                    TargetRotation.x = player.position.x;
                    TargetRotation.z = player.position.z;
                    TargetRotation.y = 2.27f;
                    textName.parent.LookAt(player);

                    if (show)
                    {
                        show = false;
                        textName.GetComponent<Image>().DOFade(1, 1f);
                        textName.GetComponentInChildren<Text>().DOFade(1, 1f);
                    }
                }
                else
                {
                    // Out of range, the image and text fade out over one second, and only once per
                    // exit because the flag is set first.
                    if (!show)
                    {
                        show = true;
                        textName.GetComponent<Image>().DOFade(0, 1f);
                        textName.GetComponentInChildren<Text>().DOFade(0, 1f);
                    }
                }
            }
        }

    }

}
