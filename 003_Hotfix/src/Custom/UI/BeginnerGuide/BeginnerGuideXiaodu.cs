/*
 * Runs the microphone permission step that comes before the Xiaodu voice wake-up tips. Start shows
 * the permission panel. If RECORD_AUDIO is already granted, it switches to the tips panel and may
 * start Xiaodu. The ask button swaps the Xiaodu group for a confirmation group. The
 * open-permission button requests the permission when it is missing, may start Xiaodu and returns
 * to the tips. Closing reaches the owner through one of two callbacks. permitClose calls
 * OnAgreeOpenSysPermissions, while the confirm and cancel buttons record the XIAODU step in
 * GuideManager and call OnNotAgreeOpenSysPermissions.
 */
using Baidu.VR;
using Baidu.VR.Internal.Core.Utils;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal.Core.Native;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix.Custom.UI.BeginnerGuide
{
    /// <summary>
    /// 新手引导-小度唤醒
    /// </summary>
    public class BeginnerGuideXiaodu : XRBehaviour
    {
        private GameObject _guideTips_part;
        public Action OnAgreeOpenSysPermissions;
        public Action OnNotAgreeOpenSysPermissions;
        private GameObject _xiaodu_parts;

        /// <summary>
        /// Shown only after the ask button is pressed. _xiaodu_parts and this group are always
        /// toggled as opposites.
        /// </summary>
        private GameObject _askPermission_parts;
        private Button _permit_and_close_btn;
        private Button _cancel_and_close_btn;
        private GameObject _permission_part;

        /// <summary> 允许获取麦克风权限 / 跳转到2D模式 </summary>
        private Button _ask_for_permission_btn;
        private Button _open_permission_btn;
        private Button _confirm_btn;

        public override void Awake()
        {
            _guideTips_part = BaseMono.ExtralDatas[0].parama.gameObject;


            _permission_part = BaseMono.ExtralDatas[1].parama.gameObject;
            _ask_for_permission_btn = BaseMono.ExtralDatas[2].parama.GetComponent<Button>();
            _open_permission_btn = BaseMono.ExtralDatas[3].parama.GetComponent<Button>();
            _confirm_btn = BaseMono.ExtralDatas[4].parama.GetComponent<Button>();

            _xiaodu_parts = BaseMono.ExtralDatas[5].parama.gameObject;
            _askPermission_parts = BaseMono.ExtralDatas[6].parama.gameObject;
            _permit_and_close_btn = BaseMono.ExtralDatas[7].parama.GetComponent<Button>();
            _cancel_and_close_btn = BaseMono.ExtralDatas[8].parama.GetComponent<Button>(); 
            _open_permission_btn.onClick.AddListener(PermitAndRet2Guide);
            _ask_for_permission_btn.onClick.AddListener(AskForPermission);
            _confirm_btn.onClick.AddListener(simpleClose);
            _permit_and_close_btn.onClick.AddListener(permitClose);
            _cancel_and_close_btn.onClick.AddListener(simpleClose);
        }

        public override void Start()
        {
            // Default layout: the Xiaodu group with the permission panel. The check below may
            // replace it with the tips panel.
            _xiaodu_parts.SetActive(true);
            _askPermission_parts.SetActive(false);
            showInnerWindowExclusive(_permission_part);
            
            if (ZionDeviceInterface.Instance.HasUserAuthorizedPermission(Baidu.VR.Zion.Internal.PermissionType.RECORD_AUDIO))
            {
                _xiaodu_parts.SetActive(true);
                _askPermission_parts.SetActive(false);
                showInnerWindowExclusive(_guideTips_part);
                // Xiaodu is started only outside guest logic and when the client is not a cloud
                // phone. The same condition is used in PermitAndRet2Guide.
                if (!Hotfix.Standard.GuestLogic.NeedGuestLogic && !ClientManager.Instance.CloudPhone)
                {
                    VoiceCheck.Instance.StartXiaodu();
                }
            }
        }

        void AskForPermission()
        {
            _xiaodu_parts.SetActive(false);
            _askPermission_parts.SetActive(true);
        }

        void PermitAndRet2Guide()
        {
            if (!ZionDeviceInterface.Instance.HasUserAuthorizedPermission(Baidu.VR.Zion.Internal.PermissionType.RECORD_AUDIO))
            {
                // The request does not wait for the user's answer. The code continues and shows
                // the tips panel either way.
                ZionDeviceInterface.Instance.RequestPemission(new Baidu.VR.Zion.Internal.PermissionType[] { Baidu.VR.Zion.Internal.PermissionType.RECORD_AUDIO });
            }
            if (!Hotfix.Standard.GuestLogic.NeedGuestLogic && !ClientManager.Instance.CloudPhone)
            {
                VoiceCheck.Instance.StartXiaodu();
            }
            _xiaodu_parts.SetActive(true);
            _askPermission_parts.SetActive(false);
             
            showInnerWindowExclusive(_guideTips_part);
        }

        void permitClose()
        {
            // Invoked without a null check, so the owner must assign it before this button can be
            // clicked.
            OnAgreeOpenSysPermissions();
        }

        void simpleClose()
        {
            // The step is recorded before the callback runs, so the owner already sees XIAODU as
            // the current step.
            Hotfix.Standard.UI.GuideManager.Instance.currStep = GuideStep.XIAODU;
            OnNotAgreeOpenSysPermissions();
        }

        /// <summary>
        /// Hides both inner panels and then shows the given object, so at most one of the two stays
        /// visible.
        /// </summary>
        void showInnerWindowExclusive(GameObject toShow)
        {
            _guideTips_part.SetActive(false);
            _permission_part.SetActive(false);

            toShow.SetActive(true);
        }
    }
}
