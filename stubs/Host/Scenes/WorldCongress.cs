// Stand-in for the main app's scene scripts of the World Congress halls (chip, diving, smart
// home and robotaxi halls, the greeter robot): the shared animator state and the controllers
// that the hot-fix's buttons drive. They record the action asked for and the state it leads to.
using System.Collections.Generic;
using UnityEngine;

namespace Baidu.VR.Zion.Global.Event
{
    public enum AnimatorItem { XinPian, BaiduGirl1, BaiduGirl2, WuRenChe }

    /// <summary>The hall animations' state: the last shared status and each item's state.</summary>
    public class AnimatorManager : MonoBehaviour
    {
        public static AnimatorManager Instance { get; private set; }
        public string CurStatus = "";
        public readonly Dictionary<AnimatorItem, string> States = new Dictionary<AnimatorItem, string>();

        void Awake() => Instance = this;
        void OnDestroy() { if (Instance == this) Instance = null; }

        public void SetCurAnimatorState(string status, int layer) => CurStatus = status;
        public string GetCurAniamtorState(AnimatorItem item) => States.TryGetValue(item, out var s) ? s : "";

        /// <summary>An item's controller moved it into state.</summary>
        public static void Report(AnimatorItem item, string state)
        {
            if (Instance != null) Instance.States[item] = state;
        }
    }

    /// <summary>Base of the hall controllers: the last action asked for.</summary>
    public abstract class HallController : MonoBehaviour
    {
        public string LastAction;
        protected void Act(AnimatorItem item, string action)
        {
            LastAction = action;
            AnimatorManager.Report(item, action);
        }
    }

    public class baidu_danao_controller : HallController
    {
        public void OnClickRenZhiJiShu() => Act(AnimatorItem.XinPian, "RenZhiJiShu");
        public void OnClickGanZhiJiShu() => Act(AnimatorItem.XinPian, "GanZhiJiShu");
        public void OnClickBaiDuDaNao() => Act(AnimatorItem.XinPian, "BaiDuDaNao");
    }

    public class XinpianVideoController : MonoBehaviour
    {
        public bool Playing;
        public void PlayVideoPlayer() => Playing = true;
    }

    public class baidu_renwu1_controller : HallController
    {
        public void StartDivingAnimation() => Act(AnimatorItem.BaiduGirl2, "Diving");
    }

    public class baidu_renwu2_controller : HallController
    {
        public void OnClickRest() => Act(AnimatorItem.BaiduGirl1, "Rest");
        public void OnClickStudy() => Act(AnimatorItem.BaiduGirl1, "Study");
        public void OnClickRecreation() => Act(AnimatorItem.BaiduGirl1, "Recreation");
        public void OnClickGetUp() => Act(AnimatorItem.BaiduGirl1, "GetUp");
    }

    public class baidu_renwu3_controller : HallController
    {
        public void OnClickChuXing() => Act(AnimatorItem.WuRenChe, "ChuXing");
    }

    public class baidu_wurenche_alpha_controller : HallController
    {
        public void OnIntelligentExperienceClick() => Act(AnimatorItem.WuRenChe, "IntelligentExperience");
        public void OnTimeFreedomClick() => Act(AnimatorItem.WuRenChe, "TimeFreedom");
        public void OnSocialInterconnectionClick() => Act(AnimatorItem.WuRenChe, "SocialInterconnection");
    }

    /// <summary>The greeter robot's video: greeting or pointing the way.</summary>
    public class xiaodu_jiqiren_controller : MonoBehaviour
    {
        public string LastAction;
        public void Dazhaohu() => LastAction = "Dazhaohu";
        public void Zhishifangxiang() => LastAction = "Zhishifangxiang";
    }
}
