/*
 * One dig spot whose object name must parse as an integer. Awake reads ExtralDatas in a fixed
 * order ([0] spot, [1] prompt UI, [2] trigger distance as text, [3] effect, [4] found panel) and
 * starts a half-second polling coroutine on CoroutineZion. Crossing the distance to the player's
 * feet toggles veryNear and calls SelfReset, which shows the prompt or, on leaving, clears hits
 * and hides every panel. While near, the first two clicks play the animation and effect; the third
 * shows the relic panel for names 0 to 5 or the empty message otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Global.Event;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using DG.Tweening;
using Hotfix.Core;
using UnityEngine;
using UnityEngine.UI;
using BaseMono = Baidu.VR.Zion.Internal.ILRuntimeAddition.BaseMono;

namespace Hotfix.Jalribex
{
    public class ShovelItem : XRBehaviour
    {
        private float distance = 10;
        private Transform ui;
        private Transform ui_findoutNull, ui_doMore;
        private Transform self;
        private Player player;
        private Transform effect;
        private Transform findoutOBJUI;
        private Coroutine effectCor, checkCor;
        private bool has;
        private int hitindex;
        private TeleportEventListener selftel;
        private bool veryNear;

        /// <summary>
        /// Each info string is a title, a '*', then the description; GetRandomModlAndUI splits on
        /// that '*'.
        /// </summary>
        private string wenwuinfo0 =
            "陶三足炊器*陶三足炊器，其特点为三足成鼎立之势，足下可生火加温。袋状足中空，与口部相通，容水量很大，可盛水或置物。其独特的造型及硕大的形体极为罕见，认为是古蜀人蒸煮食物的炊器，有人猜测是四川火锅的沿头，古人在使用三足炊器时也如今天吃火锅一样边煮边吃。";

        private string wenwuinfo1 =
            "青铜立人像*青铜大立人是同时期体量最大的青铜人物雕像。采用分段浇铸法嵌铸而成，身体中空，分人像和底座两部分。头戴高冠，身穿三层衣，衣上纹饰繁复。其双手环握中空，两臂环抱于胸前。脚戴足镯，赤足站立于方形怪兽座上，是三星堆古蜀国神权与王权最高权力之象征。";

        private string wenwuinfo2 =
            "1号青铜神树*1号大型铜神树由底座、树和龙三部分组成，采用分段铸造法铸造，使用了套铸、铆铸、嵌铸等工艺，通高3.96米，树干顶部及龙身后段略有残缺。在我国迄今为止所见的全部青铜文物中形体最大的一件，是中国宇宙树最具典型意义和代表性的伟大的实物标本。";

        private string wenwuinfo3 =
            "青铜纵目面具*青铜纵目面具有“千里眼”、“顺风耳”之誉。面具眉尖上挑，双眼斜长，眼球极夸张，呈柱状向前纵凸伸出16厘米；双耳向两侧展开；短鼻梁，鼻翼呈牛鼻状上卷；口阔而深，口缝深长上扬，作神秘微笑状。造像威凌八方，神秘静穆、威严正大之气给人以强烈威慑感。";

        private string wenwuinfo4 =
            "金面罩*金面罩以金箔捶拓而成，双眼镂空，鼻部凸起，中有锋棱，制作工艺精良。其大小与同坑出土的人头像面部比例基本吻合，可相匹配。估计可能原是附贴在某件人头像面部。";

        private string wenwuinfo5 =
            "戴金面罩青铜人*戴金面罩青铜人头像为平顶，头发向后梳理，发辫垂于脑后，发辫上端用宽带套束。金面罩用金皮捶拓而成，大小、造型和铜头像面部特征相同，眼眉部镂空，制作颇为精致，给人以权威与神圣之感，给铜人头像特别加饰金面罩当也表明了其象征特别高贵、权威的身份。";

        private Dictionary<int, string> infoDic = new Dictionary<int, string>();
        private int wenwuIndex = -1;
        private Transform wenwuparent;
        private Transform wenwuinfoUI;
        private WaitForSeconds _wfs;

        public override void Awake()
        {
            m_MainCamera = GameObject.FindGameObjectWithTag("MainCamera").transform;
            _wfs = new WaitForSeconds(0.5f);
            self = BaseMono.ExtralDatas[0].parama;
            ui = BaseMono.ExtralDatas[1].parama;
            // Single.Parse throws FormatException when paramaName is not a number.
            distance = Single.Parse(BaseMono.ExtralDatas[2].paramaName);
            effect = BaseMono.ExtralDatas[3].parama;
            findoutOBJUI = BaseMono.ExtralDatas[4].parama;
            wenwuparent = findoutOBJUI.Find("Wenwu");
            wenwuinfoUI = findoutOBJUI.Find("Canvas/Image");
            ui_findoutNull = ui.Find("findoutNull");
            ui_doMore = ui.Find("doMore");
            // Name "3" gives true, "7" or "-1" false; a non-numeric name throws here.
            has = int.Parse(self.gameObject.name) >= 0 && int.Parse(self.gameObject.name) <= 5;
            player = Singleton2<Player>.Instance;
            selftel = self.GetComponent<TeleportEventListener>();
            selftel.onTriggerClick += OnTriggerClick;
            infoDic.Add(0, wenwuinfo0);
            infoDic.Add(1, wenwuinfo1);
            infoDic.Add(2, wenwuinfo2);
            infoDic.Add(3, wenwuinfo3);
            infoDic.Add(4, wenwuinfo4);
            infoDic.Add(5, wenwuinfo5);
            // Must be set before the coroutine starts, or its while loop ends at once.
            isEnable = true;
            // The coroutine runs on the CoroutineZion singleton, not on this object, so OnDestroy
            // stops it by handle.
            checkCor = CoroutineZion.Instance.StartCoroutine(OnCoroutineCall());
        }

        private Transform m_MainCamera;
        private bool isEnable;

        public override void OnDestroy()
        {
            base.OnDestroy();
            isEnable = false;
            CoroutineZion.Instance.StopCoroutine(checkCor);
        }


        IEnumerator OnCoroutineCall()
        {
            while (isEnable)
            {
                // Waits first, so the first distance check comes 0.5 s after Awake.
                yield return _wfs;
                float dis = Vector3.Distance(self.position, player.feetPositionGuess);
                // Edge-triggered: with distance 10, moving from 12 to 9.8 fires once, 10.0 stays
                // near, and 10.1 fires again as far.
                if (dis <= distance && !veryNear)
                {
                    veryNear = true;
                    SelfReset(veryNear);
                }

                if (dis > distance && veryNear)
                {
                    veryNear = false;
                    SelfReset(veryNear);
                }
            }
        }

        private void OnTriggerClick(Teleport.GazeType gt)
        {
            Debug.Log("点击铲子了 =========" + veryNear);
            // Clicks from farther than distance do nothing.
            if (veryNear)
            {
                ui.gameObject.SetActive(true);
                // Only SelfReset(false), that is walking out of range, sets the count back to
                // zero.
                hitindex++;
                ui.position = self.position;
                // Every click from the third on repeats the outcome, so a find redraws the relic
                // panel each time.
                if (hitindex >= 3)
                {
                    if (has)
                    {
                        ui.gameObject.SetActive(false);
                        GetRandomModlAndUI();
                    }
                    else
                    {
                        ui_doMore.gameObject.SetActive(false);
                        ui_findoutNull.gameObject.SetActive(true);
                    }
                }
                else
                {
                    // Stops the running effect timer so an earlier one-second timer cannot hide
                    // the effect just restarted.
                    if (effectCor != null)
                        CoroutineZion.Instance.StopCoroutine(effectCor);
                    self.GetComponent<Animation>().Play();
                    effectCor = CoroutineZion.Instance.StartCoroutine(EffectControl(self.position));
                    ui_doMore.gameObject.SetActive(true);
                }
            }
        }

        private void OnHoverEnter(Teleport.GazeType gt)
        {
            Debug.Log("OnHoverEnter");
        }

        private void OnHoverExit(Teleport.GazeType gt)
        {
            Debug.Log("OnHoverExit");
        }

        IEnumerator EffectControl(Vector3 pos)
        {
            effect.position = pos;
            effect.gameObject.SetActive(true);
            yield return new WaitForSeconds(1f);
            effect.gameObject.SetActive(false);
        }

        /// <summary>
        /// Going near shows the prompt at the spot with doMore hidden; going away also hides
        /// findoutNull and the found panel.
        /// </summary>
        private void SelfReset(bool active)
        {
            ui.gameObject.SetActive(active);
            if (active)
            {
                ui.position = self.position;
                ui_doMore.gameObject.SetActive(false);
            }
            else
            {
                hitindex = 0;
                ui_doMore.gameObject.SetActive(false);
                ui_findoutNull.gameObject.SetActive(false);
                findoutOBJUI.gameObject.SetActive(active);
            }
        }

        private void GetRandomModlAndUI()
        {
            findoutOBJUI.gameObject.SetActive(true);
            int max = wenwuparent.childCount;
            // The relic index comes from the object's numeric name, which selects both the Wenwu
            // child and the infoDic entry; only names 0 to 5 have an entry.
            wenwuIndex = Int32.Parse(self.gameObject.name);
            for (int i = 0; i < max; i++)
            {
                bool a = wenwuIndex == i;
                wenwuparent.GetChild(i).gameObject.SetActive(a);
            }

            string[] wts = infoDic[wenwuIndex].Split('*');
            // The description goes to T1 and the title to T2.
            wenwuinfoUI.Find("T1").GetComponent<Text>().text = wts[1];
            wenwuinfoUI.Find("T2").GetComponent<Text>().text = wts[0];
            // Placed 0.25 units above the spot, with its forward axis turned toward the main
            // camera found in Awake.
            findoutOBJUI.position = self.position + Vector3.up * 0.25f;
            findoutOBJUI.transform.LookAt(m_MainCamera);
        }

        private void ControlTitleUI()
        {
        }
    }
}
