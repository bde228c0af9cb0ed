/*
 * Runs the first-run flow of the balcony scene: it waits for login, checks whether the player can
 * enter a world, and walks the player through creating a role when the account has none. Start
 * launches StartBalcony on a shared coroutine host. That coroutine yields a chain of nested step
 * objects, and each step loads one Addressables UI prefab, wires its events and finishes when the
 * user completes or backs out. Steps report back through fields on the Balcony instance
 * (takePhotoStepFinished, IsToAuto, consentSignContract, curSelectedGender) and through static
 * fields that hold the current windows and the entered name. Most steps call ReleaseAllUI in their
 * load callback, so opening one of those windows first closes and destroys any tracked window
 * still alive.
 */
namespace Hotfix.Standard
{
    using Baidu.VR; using UnityEngine.SceneManagement; using Baidu.Zion.Internal.UI; using System; using System.Collections; using System.Collections.Generic; using System.Collections.ObjectModel; using UnityEngine; using com.ootii.Messages; using DG.Tweening; using UnityEngine.Events; using UnityEngine.Networking; using UnityEngine.EventSystems; using UnityEngine.Video; using Baidu.VR.Zion; using Baidu.VR.Zion.Internal.Core.Native; using Baidu.VR.Zion.Global.Message; using Baidu.VR.Zion.Internal.Message; using Baidu.VR.Zion.Internal; using Baidu.VR.Zion.Internal.Core; using Hotfix.Core; using Newtonsoft.Json; using Color = UnityEngine.Color; using Random = System.Random;

    using Hotfix.Standard.UI.Role;
    using Hotfix.Standard.UI;
    using UnityEngine.AddressableAssets;
    using UnityEngine.ResourceManagement.AsyncOperations;
    using Baidu.VR.Internal.Core.Utils;
    using Baidu.VR.Zion.DeveloperTool;
    using Hotfix.DeveloperTool;

    /// <summary>
    /// Scene behaviour that owns the balcony flow and the nested step classes it yields.
    /// </summary>
    class Balcony : StandardXRBehaviour
    {
        /// <summary>
        /// Each field holds the live instance of one flow window. They are static so the nested
        /// step classes and ReleaseAllUI can reach them without a Balcony reference.
        /// </summary>
        private static GameObject loginUIObject;
        private static GameObject createNameUIObject;
        private static GameObject chooseGenderUIObject;
        private static GameObject takePhotoUIObject;
        private static GameObject characterEditorUIObject;
        private static GameObject oneWordCreatUIObject;
        private static GameObject pactUIObject;
        private static GameObject autoCreateObject;

        /// <summary>
        /// Set by CheckChooseGender when the user presses Return on the gender window, which makes
        /// CreateRole restart its pass at the name step. Each new gender step clears it in its
        /// constructor.
        /// </summary>
        public static bool isReturnCheckCreateName = false;
        /// <summary>
        /// Outcome flag written by the step objects and read by CreateRole. True means the current
        /// stage succeeded and the flow may move on. It is cleared before each stage, so a back or
        /// cancel leaves it false and the inner loop runs again.
        /// </summary>
        public bool takePhotoStepFinished;
        /// <summary>
        /// Set by PactEditor: OnBack makes it true so StartBalcony runs CreateRole again, and
        /// OnNext clears it.
        /// </summary>
        public bool consentSignContract = false;//是否从协议页返回

        /// <summary>
        /// When true, CreateRole skips the name step on its next pass. Only
        /// CheckOneWordCreatEditor.OnAuto sets it, and only on standalone; every run of the
        /// one-word branch clears it.
        /// </summary>
        public bool IsToAuto = false;//是否跳转到自动创建

        /// <summary>
        /// Handle of the running StartBalcony coroutine. The coroutine runs on a shared host rather
        /// than on this behaviour, so OnDestroy has to stop it through this handle.
        /// </summary>
        public Coroutine startBalcony;
        /// <summary>
        /// Name captured by CheckCreateName and later passed to the pact window. A pass that skips
        /// the name step leaves the previous value in place.
        /// </summary>
        private static string userName;
        private GuestLogic guestLogic;
        /// <summary>
        /// Enables input and caches the guest logic that Update drives. It seeds the spawn point
        /// from the first extra-data entry when no player CG is set, and starts the flow only when
        /// DllMain.forceBalcony asks for it.
        /// </summary>
        public override void Start()
        {
            inputMode(true);
            guestLogic = DllMain.guestLogic;

            // 初始化游戏世界位置/朝向点
            if (string.IsNullOrEmpty(ClientManager.Instance.CurPlayerCG))
            {
                ClientManager.Instance.InitPosition = BaseMono.ExtralDatas[0].parama.position;
                ClientManager.Instance.InitRotation = BaseMono.ExtralDatas[0].parama.rotation;
            }

            if (DllMain.forceBalcony)
            {
                startBalcony = Singleton2<Baidu.VR.Zion.Internal.ILRuntimeAddition.CoroutineZion>.Instance.StartCoroutine(StartBalcony());
                // The request flag is consumed here, so a later Start without it set leaves the
                // flow idle.
                DllMain.forceBalcony = false;
            }
        }
        
        /// <summary>
        /// Stops the flow so it cannot advance to further steps, then closes and destroys every
        /// tracked window.
        /// </summary>
        public override void OnDestroy()
        {
            if (startBalcony != null)
            {
                Singleton2<Baidu.VR.Zion.Internal.ILRuntimeAddition.CoroutineZion>.Instance.StopCoroutine(startBalcony);
            }
            ReleaseAllUI();
        }

        /// <summary>
        /// The fields are not reset to null after Destroy, but Unity's overloaded null check treats
        /// destroyed objects as null, so a later call skips them.
        /// </summary>
        private static void ReleaseAllUI()
        {
            if (loginUIObject != null)
            {
                Zion.Instance.uiCanvas.Close(loginUIObject);
                GameObject.Destroy(loginUIObject);
            }

            if (createNameUIObject != null)
            {
                Zion.Instance.uiCanvas.Close(createNameUIObject);
                GameObject.Destroy(createNameUIObject);
            }
            if (chooseGenderUIObject != null)
            {
                Zion.Instance.uiCanvas.Close(chooseGenderUIObject);
                GameObject.Destroy(chooseGenderUIObject);
            }
            if (takePhotoUIObject != null)
            {
                Zion.Instance.uiCanvas.Close(takePhotoUIObject);
                GameObject.Destroy(takePhotoUIObject);
            }
            if (characterEditorUIObject != null)
            {
                Zion.Instance.uiCanvas.Close(characterEditorUIObject);
                GameObject.Destroy(characterEditorUIObject);
            }
            if (oneWordCreatUIObject != null)
            {
                Zion.Instance.uiCanvas.Close(oneWordCreatUIObject);
                GameObject.Destroy(oneWordCreatUIObject);
            }
            if (pactUIObject != null)
            {
                Zion.Instance.uiCanvas.Close(pactUIObject);
                GameObject.Destroy(pactUIObject);
            }
            if (autoCreateObject != null)
            {
                Zion.Instance.uiCanvas.Close(autoCreateObject);
                GameObject.Destroy(autoCreateObject);
            }
        }
        

        /// <summary>
        /// Main flow. It first repeats CheckLogin until the client reports login, then polls
        /// CheckCanEnterWorld. When entry is allowed it enters directly; when the role list is
        /// empty it creates a role; otherwise it retries.
        /// </summary>
        private IEnumerator StartBalcony()
        {
            // Teleport movement stays off during the flow and is switched back on at the exits
            // that leave the player free in the balcony.
            CanMoveInBalcony = false;
            takePhotoStepFinished = false;

            // A failed login attempt also finishes CheckLogin, so this loop opens a fresh login
            // attempt each round until IsLogin becomes true. Each round also resets the player to
            // the spawn point.
            while (!ClientManager.Instance.IsLogin)
            {
                SetPlayerFeetAndLookDir(BaseMono.ExtralDatas[0].parama.position, BaseMono.ExtralDatas[0].parama.forward);
                yield return new CheckLogin();
            }

            // Counts rounds where entry is refused and the role list is null or non-empty. The
            // check comes before the increment: nTry values 0, 1, 2 and 3 each retry after a
            // one-second wait, and the fifth round, with nTry at 4, logs and gives up. That makes
            // five checks and four waits.
            int nTry = 0;
            while (true)
            {
                // Cleared before each check so a true value left from an earlier round cannot skip
                // the request.
                DllMain.CanEnterWorld = false;
                yield return DllMain.CheckCanEnterWorld();
                if (DllMain.CanEnterWorld)
                {
                    // Regular builds enter the default space 0 directly. Develop and audit builds
                    // show the space picker instead.
                    if (!ClientManager.Instance.DevelopVersion && !ClientManager.Instance.AuditVersion)
                    {
                        CanMoveInBalcony = true;
                        DllMain.ApplyEnterWorldSpace(0);
                    }
                    else
                    {
                        yield return new CheckChooseScene();
                    }
                    yield break;
                }

                // A null role list falls through to the retry path. Role creation starts only when
                // the list exists and is empty.
                if (DllMain.roles != null && DllMain.roles.Length == 0)
                {
                    yield return CreateRole();
                    // Backing out of the pact window sets consentSignContract, so the wizard runs
                    // again until the pact is accepted.
                    while (consentSignContract)
                    {
                        yield return CreateRole();
                    }
                    // Develop and audit builds loop back to CheckCanEnterWorld and from there to
                    // the space picker. These continues skip the nTry increment.
                    if (ClientManager.Instance.DevelopVersion) continue;
                    if (ClientManager.Instance.AuditVersion) continue;

                    // After the world and space list is refreshed, the guide runs only if
                    // CanEnterWorld is true. Otherwise the flow ends with movement on and no world
                    // entered.
                    yield return DllMain.CheckWorldSpaceList();
                    CanMoveInBalcony = true;
                    if (DllMain.CanEnterWorld)
                    {
                        yield return ShowGuide();
                    }
                    yield break;
                }

                //角色请求失败
                if (nTry > 3)
                {
                    CanMoveInBalcony = true;
                    // Interpolating a null list's length prints an empty value, so the log shows
                    // which lists were never loaded.
                    UnityEngine.Debug.LogError($"[Zion] Balcony::StartBalcony Error roles:{DllMain.roles?.Length} world:{DllMain.worlds?.Length} space:{DllMain.spaces?.Length}");
                    yield break;
                }
                nTry++;
                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// Yields a single frame and does nothing else.
        /// </summary>
        private IEnumerator NewPeopleBirth()
        {
            yield return null;
        }

        /// <summary>
        /// Forwards each frame to the guest logic cached in Start, when there is one.
        /// </summary>
        public override void Update()
        {
            if (guestLogic != null)
                guestLogic.Update();
        }

        /// <summary>
        /// Write-only switch for teleport movement. It acts only on standalone and only when a
        /// MoveTeleport exists in the scene; on other platforms the assignment has no effect.
        /// </summary>
        private bool CanMoveInBalcony
        {
            set
            {
                if (DllMain.curPlatform == DllMain.PLATFORM_STANDALONE)
                {
                    MoveTeleport moveTel = GameObject.FindObjectOfType<MoveTeleport>();
                    if (moveTel != null)
                        moveTel.Active = value;
                }
            }
        }

        /// <summary>
        /// Role-creation wizard. The inner loop runs name, gender, model preloading and one
        /// creation path until a path sets takePhotoStepFinished. A back or cancel leaves the flag
        /// false, and the pass restarts at the name step. The outer loop then fetches the role list
        /// again and repeats while it is still empty. Last, the pact window opens unless guest
        /// logic is needed.
        /// </summary>
        private IEnumerator CreateRole()
        {
            SetPlayerFeetAndLookDir(BaseMono.ExtralDatas[0].parama.position, BaseMono.ExtralDatas[0].parama.forward);
            do
            {
                takePhotoStepFinished = false;
                while (!takePhotoStepFinished)
                {
                    // After Auto was chosen in the one-word window, the name step is skipped and
                    // the pass resumes at gender selection.
                    if(!IsToAuto) yield return new CheckCreateName();
                    yield return new CheckChooseGender();
                    if (isReturnCheckCreateName) continue;//写在CheckChooseGender的yield return后，才会调用Return回调
                    // The gender is copied onto this instance so the photo and auto-create steps
                    // can pass it to their panels.
                    curSelectedGender = (AvatarGender)ChooseGender.gender;
                    // Drops models cached by an earlier pass so the preload below matches the
                    // current choice.
                    AvatarModelManager.Instance.DestroyCachedAvatarModel(true);

                    if (curSelectedGender != AvatarGender.None)
                    {
                        // The one-word path preloads Style_5 for both genders. On standalone it
                        // also preloads Style_7 and Style_3 for the chosen gender. Each wait polls
                        // once per frame until every requested model exists.
                        if(ChooseGender.select == "OneWordCreate")
                        {
                            //for styles Create
                            AvatarModelManager.Instance.CreateHighAvatarModelAsync(AvatarStyle.Style_5, AvatarGender.Male);
                            AvatarModelManager.Instance.CreateHighAvatarModelAsync(AvatarStyle.Style_5, AvatarGender.Female);
                            while (AvatarModelManager.Instance.GetHighAvatarModel(AvatarStyle.Style_5, AvatarGender.Male) == null ||
                            AvatarModelManager.Instance.GetHighAvatarModel(AvatarStyle.Style_5, AvatarGender.Female) == null)
                                yield return null;
                            if (DllMain.curPlatform == DllMain.PLATFORM_STANDALONE)
                            {
                                AvatarModelManager.Instance.CreateHighAvatarModelAsync(AvatarStyle.Style_7, curSelectedGender);
                                AvatarModelManager.Instance.CreateHighAvatarModelAsync(AvatarStyle.Style_3, curSelectedGender);
                                while (AvatarModelManager.Instance.GetHighAvatarModel(AvatarStyle.Style_7, curSelectedGender) == null ||
                                AvatarModelManager.Instance.GetHighAvatarModel(AvatarStyle.Style_3, curSelectedGender) == null)
                                    yield return null;
                            }
                        }
                        else
                        {
                            // Other choices preload Style_5 and Style_7, plus Style_3 unless the
                            // choice is Manual, and wait only for the loads they started. For
                            // example, Manual with Female waits for the Female Style_5 and Style_7
                            // models only.
                            AvatarModelManager.Instance.CreateHighAvatarModelAsync(AvatarStyle.Style_5, curSelectedGender);
                            AvatarModelManager.Instance.CreateHighAvatarModelAsync(AvatarStyle.Style_7, curSelectedGender);

                            if(ChooseGender.select != "Manual")
                                AvatarModelManager.Instance.CreateHighAvatarModelAsync(AvatarStyle.Style_3, curSelectedGender);

                            while (AvatarModelManager.Instance.GetHighAvatarModel(AvatarStyle.Style_5, curSelectedGender) == null ||
                            AvatarModelManager.Instance.GetHighAvatarModel(AvatarStyle.Style_7, curSelectedGender) == null)
                                yield return null;
                            if (ChooseGender.select != "Manual")
                            {
                                while (AvatarModelManager.Instance.GetHighAvatarModel(AvatarStyle.Style_3, curSelectedGender) == null)
                                    yield return null;
                            }
                        }
                    }
                    else
                    {
                        // A None gender means there is no usable choice. The wizard logs and exits
                        // without creating a role, and control returns to StartBalcony.
                        CanMoveInBalcony = true;
                        UnityEngine.Debug.LogError($"[Zion] ChooseGender Error gender:{curSelectedGender}");
                        yield break;
                    }

                    // Confirm and Auto both go through AutoCreateEdit. Its OnToEdit sets the flag
                    // true, while OnBack leaves it false.
                    if (ChooseGender.select == "Confirm")
                    {
                        takePhotoStepFinished = true;
                        yield return new AutoCreateEdit(this);
                    }
                    else if (ChooseGender.select == "Auto")
                    {
                        takePhotoStepFinished = true;
                        yield return new AutoCreateEdit(this);
                    }
                    else if (ChooseGender.select == "Manual")
                    {
                        // Manual goes through the photo step. The flag becomes true only when a
                        // photo completes, so cancelling the permission prompt or going back
                        // restarts the pass.
                        takePhotoStepFinished = false;
                        yield return new CheckTakePhoto(this);
                    }
                    else if (ChooseGender.select == "OneWordCreate")
                    {
                        // Both flags are cleared so only this window's callbacks decide the
                        // outcome. onToEdit sets the finished flag, and onAuto sets IsToAuto on
                        // standalone.
                        takePhotoStepFinished = IsToAuto = false;
                        yield return new CheckOneWordCreatEditor(this);
                        // After Auto on standalone the pass is forced to repeat. Because IsToAuto
                        // is now true, the next pass skips the name step.
                        if(DllMain.curPlatform == DllMain.PLATFORM_STANDALONE && IsToAuto) takePhotoStepFinished = false;
                    }

                    // Every successful path ends in the character editor. The flag is cleared
                    // first, and only a successful role update sets it again. Back or Retry in the
                    // editor leaves it false and restarts the pass.
                    if (takePhotoStepFinished)
                    {
                        takePhotoStepFinished = false;
                        yield return new CheckCharacterEditor(this);
                    }
                    // Cached models are destroyed at the end of every pass, whatever the outcome,
                    // so the next pass preloads from scratch.
                    AvatarModelManager.Instance.DestroyCachedAvatarModel(true);
                }
                // The wizard repeats until the fetched role list is non-empty or null.
                yield return DllMain.GetRoleList();
            } while (DllMain.roles != null && DllMain.roles.Length == 0);

            // The pact result is left in consentSignContract for StartBalcony to read.
            if (!GuestLogic.NeedGuestLogic)
                yield return new PactEditor(this);
        }

        /// <summary>
        /// Runs the guide steps in order, then enters the default space 0 and broadcasts
        /// AllGuideComplete. MainLogic.waitInitMainUI is set before the first guide step, and the
        /// third guide step runs only on standalone.
        /// </summary>
        private IEnumerator ShowGuide()
        {
            MainLogic.waitInitMainUI = true;
            yield return new CheckGuide1Complete();
            yield return new CheckGuide2Complete();
            if (DllMain.curPlatform == DllMain.PLATFORM_STANDALONE)
                yield return new CheckGuideXiaoduComplete();
            DllMain.ApplyEnterWorldSpace(0);
            MessageDispatcher.SendMessage("AllGuideComplete");
        }

        void OnPlayerGuideComplete()
        {

        }

        /// <summary>
        /// Gender chosen in the current pass; it stays None until a gender step has run.
        /// </summary>
        public AvatarGender curSelectedGender = AvatarGender.None;


        /// <summary>
        /// Login step. The core-event listener is registered before the login UI is requested, so a
        /// result event cannot arrive unheard. The step finishes on both success and error.
        /// </summary>
        public class CheckLogin : CheckMainProcess
        {
            string errorMessage = "";

            public CheckLogin()
            {
                MessageDispatcher.AddListener(Baidu.VR.Zion.Internal.Message.Type.CORE_EVENT.ToString(), OnInternalCoreEvent, true);
                Login();
            }

            /// <summary>
            /// Standalone, WebGL and lite mobile show the login window. Platform values 2 and 3
            /// send a version-check message instead, and any other value does nothing.
            /// </summary>
            public void Login()
            {
                switch (DllMain.curPlatform)
                {
                    case DllMain.PLATFORM_STANDALONE:
                    case DllMain.PLATFORM_WEBGL:
                    case DllMain.PLATFORM_LITE_MOBILE:
                        Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/LoginWindow.prefab")).Completed += OnLoginWindowLoadComplete;
                        break;
                    case 2:
                    case 3:
                        MessageDispatcher.SendMessage(Baidu.VR.Zion.Internal.Message.Type.CheckVersionUpdate.ToString());
                        break;
                }
            }


            /// <summary>
            /// On WebGL and lite mobile the window is a web view loaded with the QR-code login
            /// page. Its close button only closes the window and does not finish the step.
            /// </summary>
            private void OnLoginWindowLoadComplete(AsyncOperationHandle<GameObject> obj)
            {
                ReleaseAllUI();
                loginUIObject = obj.Result;

                if (DllMain.curPlatform == DllMain.PLATFORM_WEBGL || DllMain.curPlatform == DllMain.PLATFORM_LITE_MOBILE)
                {
                    CommonWebView view = loginUIObject.GetComponent<CommonWebView>();
                    view.LoadUrl(HttpProtocol.PASS_QRCODE_LOGIN_URL);
                    view.closeClickEvent += () => { Zion.Instance.uiCanvas.Close(loginUIObject); };
                }
                Zion.Instance.uiCanvas.Open(loginUIObject);
            }

            /// <summary>
            /// Success removes the listener, closes all flow windows and finishes the step. Error
            /// removes the listener, keeps the error text and finishes, and StartBalcony's loop
            /// then starts a new attempt. Any other event type is ignored and the listener stays
            /// attached.
            /// </summary>
            public void OnInternalCoreEvent(IMessage rMessage)
            {
                Baidu.VR.Zion.Global.Message.CoreEvent msg = rMessage.Data as Baidu.VR.Zion.Global.Message.CoreEvent;
                if (msg.type == Baidu.VR.Zion.Internal.Message.CoreEventType.LOGIN_ZIONWEB_SUCCESS.ToString())
                {
                    MessageDispatcher.RemoveListener(Baidu.VR.Zion.Internal.Message.Type.CORE_EVENT.ToString(), OnInternalCoreEvent, true);
                    ReleaseAllUI();
                    m_isDone = true;
                }
                else if (msg.type == Baidu.VR.Zion.Internal.Message.CoreEventType.LOGIN_ZIONWEB_ERROR.ToString())
                {
                    MessageDispatcher.RemoveListener(Baidu.VR.Zion.Internal.Message.Type.CORE_EVENT.ToString(), OnInternalCoreEvent, true);
                    errorMessage = (string)msg.data;
                    m_isDone = true;
                }
            }
        }

        /// <summary>
        /// Name step. It finishes when the name window reports completion and stores the entered
        /// text in the static userName.
        /// </summary>
        public class CheckCreateName : CheckMainProcess
        {
            CreateName createName;

            public CheckCreateName()
            {
                Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/CreateNameWindow.prefab")).Completed += OnCreateNameLoadComplete;
            }


            /// <summary>
            /// A finalizer runs when the garbage collector reclaims the step, not when the step
            /// finishes. It detaches the handler attached on load.
            /// </summary>
            ~CheckCreateName()
            {
                if(createName != null)
                {
                    createName.onCreateNameComplete -= OnCreateNameComplete;
                }
            }

            private void OnCreateNameLoadComplete(AsyncOperationHandle<GameObject> obj)
            {
                ReleaseAllUI();
                createNameUIObject = obj.Result;
                createName = createNameUIObject.GetXRComponent<CreateName>();
                createName.onCreateNameComplete += OnCreateNameComplete;

                Zion.Instance.uiCanvas.Open(createNameUIObject);
            }

            void OnCreateNameComplete()
            {
                userName = createName.GetInputFieldText();
                m_isDone = true;
            }
        }

        /// <summary>
        /// Gender step. It finishes on either a choice or Return.
        /// </summary>
        public class CheckChooseGender : CheckMainProcess
        {
            ChooseGender chooseGender;

            public CheckChooseGender()
            {
                isReturnCheckCreateName = false;
                Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/ChooseGenderWindow.prefab")).Completed += OnChooseGenderLoadComplete;
            }

            ~CheckChooseGender()
            {
                if (chooseGender != null)
                {
                    chooseGender.onChooseGenderComplete -= OnChooseGenderComplete;
                    chooseGender.Return -= Return;
                }
            }

            /// <summary>
            /// Return is the back path: CreateRole sees isReturnCheckCreateName and restarts its
            /// pass at the name step.
            /// </summary>
            void Return()
            {
                isReturnCheckCreateName = true;
                m_isDone = true;
            }

            private void OnChooseGenderLoadComplete(AsyncOperationHandle<GameObject> obj)
            {
                ReleaseAllUI();
                chooseGenderUIObject = obj.Result;
                chooseGender = chooseGenderUIObject.GetXRComponent<ChooseGender>();
                chooseGender.onChooseGenderComplete += OnChooseGenderComplete;
                chooseGender.Return += Return;

                Zion.Instance.uiCanvas.Open(chooseGenderUIObject);
            }

            /// <summary>
            /// Only finishes the step; CreateRole reads the result from ChooseGender.gender and
            /// ChooseGender.select.
            /// </summary>
            void OnChooseGenderComplete(string eventType)
            {
                
                m_isDone = true;
            }

            
        }

        /// <summary>
        /// Photo step for the Manual path. If camera permission has not been granted, a reminder
        /// window appears first, and the photo panel loads only after Confirm.
        /// </summary>
        public class CheckTakePhoto : CheckMainProcess
        {
            TakePhotoPanel takePhotoPanel;
            Balcony balcony;
            public CheckTakePhoto(Balcony b)
            {
                balcony = b;
                if (!Singleton2<ZionDeviceInterface>.Instance.HasUserAuthorizedPermission(Baidu.VR.Zion.Internal.PermissionType.CAMERA))
                {
                    Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/ServiceRetaining.prefab")).Completed += OnRetainingLoadComplete;
                    return;
                }
            

                Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/TakePhotoPanel.prefab")).Completed += OnTakePhotoPanelLoadComplete;
            }

            private void OnRetainingLoadComplete(AsyncOperationHandle<GameObject> obj)
            {
                GameObject go = obj.Result;
                CommonRemindWindow common = go.GetComponent<CommonRemindWindow>();
                common.Init(Lang.Instance.FormatString("permission_title"),
                                "为保证您正常体验，特向您申请以下权限，申请后可用于系统设置关闭授权。\n\n\n摄像机：用于拍照",
                                RemindWindowType.CameraPermission,
                                Lang.Instance.FormatString("cancel"),
                                Lang.Instance.FormatString("confirm"));

                Zion.Instance.uiCanvas.Open(go);
                // Confirm closes the prompt and loads the photo panel. The step stays pending
                // until the panel reports completion or back.
                common.onConfirmClick.AddListener(() => {
                    Zion.Instance.uiCanvas.Close(go);
                    Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/TakePhotoPanel.prefab")).Completed += OnTakePhotoPanelLoadComplete;

                });

                // Cancel finishes the step without setting takePhotoStepFinished, so CreateRole
                // restarts its pass.
                common.onCancelClick.AddListener(() => {
                    m_isDone = true;
                    Zion.Instance.uiCanvas.Close(go);
                });
            }


            ~CheckTakePhoto()
            {
                if(takePhotoPanel != null)
                {
                    takePhotoPanel.onTakePhotoComplete -= OnTakePhotoComplete;
                    takePhotoPanel.onBack -= OnBack;
                }
            }


            private void OnTakePhotoPanelLoadComplete(AsyncOperationHandle<GameObject> obj)
            {
                ReleaseAllUI();
                takePhotoUIObject = obj.Result;
                takePhotoPanel = takePhotoUIObject.GetXRComponent<TakePhotoPanel>();
                // The panel receives the gender chosen earlier in this pass.
                takePhotoPanel.SetGender(balcony.curSelectedGender);
                takePhotoPanel.onTakePhotoComplete += OnTakePhotoComplete;
                takePhotoPanel.onBack += OnBack;
                Zion.Instance.uiCanvas.Open(takePhotoUIObject);
            }

            /// <summary>
            /// Only this callback marks the photo stage finished; OnBack finishes the step with the
            /// flag still false.
            /// </summary>
            public void OnTakePhotoComplete()
            {
                
                balcony.takePhotoStepFinished = true;
                m_isDone = true;
            }

            public void OnBack()
            {
                
                m_isDone = true;
            }
        }

        /// <summary>
        /// Editor step reached after any successful creation path. Store sends an UpdateRole
        /// message, and the step waits for the success core event. Back and Retry both end the step
        /// without success.
        /// </summary>
        public class CheckCharacterEditor : CheckMainProcess
        {
            CharacterEditorPanel characterEditorPanel;
            Balcony balcony;
            public CheckCharacterEditor(Balcony b)
            {
                balcony = b;

                MessageDispatcher.AddListener(Baidu.VR.Zion.Internal.Message.Type.CORE_EVENT.ToString(), OnInternalCoreEvent, true);
                Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/CharacterEditorPanel.prefab")).Completed += OnCharacterEditorPanelLoadComplete;
            }

            ~CheckCharacterEditor()
            {
                MessageDispatcher.RemoveListener(Baidu.VR.Zion.Internal.Message.Type.CORE_EVENT.ToString(), OnInternalCoreEvent, true);
                if(characterEditorPanel != null)
                {
                    characterEditorPanel.onStore -= OnStore;
                    characterEditorPanel.onBack -= OnClose;
                    characterEditorPanel.onRetry -= OnClose;
                }
            }

            private void OnCharacterEditorPanelLoadComplete(AsyncOperationHandle<GameObject> obj)
            {
                ReleaseAllUI();
                characterEditorUIObject = obj.Result;
                characterEditorPanel = characterEditorUIObject.GetXRComponent<CharacterEditorPanel>();
                // The editor is bound to the player's own high avatar model, which is made visible
                // before it is handed to the panel.
                characterEditorPanel.SetAvatarStaticId(AvatarModelManager.Instance.GetSelfAvatarStaticId());
                AvatarModelManager.Instance.GetSelfHighAvatarModel().BaseMono.gameObject.SetActive(true);
                // Retry is shown only on WebGL and lite mobile, and it shares OnClose with Back.
                if (DllMain.curPlatform == DllMain.PLATFORM_WEBGL || DllMain.curPlatform == DllMain.PLATFORM_LITE_MOBILE)
                {
                    characterEditorPanel.SetShowRetry(true);
                }
                else
                {
                    characterEditorPanel.SetShowRetry(false);
                }
                characterEditorPanel.SetAvatarModel(AvatarModelManager.Instance.GetSelfHighAvatarModel());
                characterEditorPanel.onStore += OnStore;
                characterEditorPanel.onBack += OnClose;
                characterEditorPanel.onRetry += OnClose;
                Zion.Instance.uiCanvas.Open(characterEditorUIObject);
            }
            
            /// <summary>
            /// Builds the role from CreateName.roleName and the current avatar. Gender is cast to
            /// int and faceModeId is fixed at 0. Face and equipment data are serialized with
            /// LitJson, or set to an empty string when the model has none. This method only sends
            /// the message; completion comes through OnInternalCoreEvent.
            /// </summary>
            void OnStore()
            {
                Baidu.VR.Zion.Internal.Message.Role role = new Baidu.VR.Zion.Internal.Message.Role();
                role.name = CreateName.roleName;
                role.staticid = AvatarModelManager.Instance.GetSelfAvatarStaticId();
                role.gender = (int)AvatarModelManager.Instance.GetSelfAvatarGender();
                role.faceModeId = 0;
                AvatarFaceData face = AvatarModelManager.Instance.GetSelfHighAvatarModel().GetCurAvatarFaceData();
                role.faces = face == null ? "" : LitJson.JsonMapper.ToJson(face);
                AvatarEquipmentData equipmentData = AvatarModelManager.Instance.GetSelfHighAvatarModel().GetCurEquipmentData();
                role.equipment = equipmentData == null ? "" : LitJson.JsonMapper.ToJson(equipmentData);

                MessageDispatcher.SendMessageData(Baidu.VR.Zion.Internal.Message.Type.UpdateRole.ToString(), role);
            }

            /// <summary>
            /// Detaches the model from the panel and finishes without setting
            /// takePhotoStepFinished, so CreateRole repeats the pass.
            /// </summary>
            void OnClose()
            {
                characterEditorPanel.SetAvatarModel(null);
                m_isDone = true;
            }

            /// <summary>
            /// On the role-update success event the stage is marked finished, the window is closed
            /// and the model is detached. Any other event type leaves the editor open and the step
            /// pending.
            /// </summary>
            public void OnInternalCoreEvent(IMessage rMessage)
            {
                Baidu.VR.Zion.Global.Message.CoreEvent msg = rMessage.Data as Baidu.VR.Zion.Global.Message.CoreEvent;
                if (msg.type == Baidu.VR.Zion.Internal.Message.CoreEventType.UDPATE_ROLE_SUCCESS.ToString())
                {
                    balcony.takePhotoStepFinished = true;
                    m_isDone = true;
                    if (characterEditorUIObject != null)
                    {
                        Zion.Instance.uiCanvas.Close(characterEditorUIObject);
                        if(characterEditorPanel != null)
                        {
                            characterEditorPanel.SetAvatarModel(null);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// One-word creation step with three outcomes. onToEdit marks the stage finished, onAuto
        /// sets IsToAuto on standalone only, and onBack sets neither. Each outcome closes and
        /// destroys the window itself.
        /// </summary>
        public class CheckOneWordCreatEditor : CheckMainProcess
        {
            OneWordCreatWindow oneWordCreatWindow;
            Balcony balcony;
            public CheckOneWordCreatEditor(Balcony b)
            {
                balcony = b;
                Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/OneWordCreatWindow.prefab")).Completed += OnOneWordCreatWindowLoadComplete;
            }

            ~CheckOneWordCreatEditor()
            {
                if (oneWordCreatWindow != null)
                {
                    oneWordCreatWindow.onBack -= OnBack;
                    oneWordCreatWindow.onAuto -= OnAuto;
                    oneWordCreatWindow.onToEdit -= OnOneWordCreatComplete;
                }
            }

            private void OnOneWordCreatWindowLoadComplete(AsyncOperationHandle<GameObject> obj)
            {
                ReleaseAllUI();
                oneWordCreatUIObject = obj.Result;
                oneWordCreatWindow = oneWordCreatUIObject.GetXRComponent<OneWordCreatWindow>();
                oneWordCreatWindow.onAuto += OnAuto;
                oneWordCreatWindow.onToEdit += OnOneWordCreatComplete;
                oneWordCreatWindow.onBack += OnBack;

                Zion.Instance.uiCanvas.Open(oneWordCreatUIObject);
            }

            void OnStore()
            {
                
            }

            void OnAuto()
            {
                if (DllMain.curPlatform == DllMain.PLATFORM_STANDALONE)
                {
                    balcony.IsToAuto = true;
                }

                m_isDone = true;
                Zion.Instance.uiCanvas.Close(oneWordCreatUIObject);
                GameObject.Destroy(oneWordCreatUIObject);
            }

            public void OnOneWordCreatComplete()
            {
                
                balcony.takePhotoStepFinished = true;
                m_isDone = true;
                Zion.Instance.uiCanvas.Close(oneWordCreatUIObject);
                GameObject.Destroy(oneWordCreatUIObject);
            }

            void OnBack()
            {
                m_isDone = true;
                Zion.Instance.uiCanvas.Close(oneWordCreatUIObject);
                GameObject.Destroy(oneWordCreatUIObject);
            }
        }
        /// <summary>
        /// Pact step shown once a role exists. The window is prefilled with userName. Next clears
        /// consentSignContract, and Back sets it, which makes StartBalcony run CreateRole again.
        /// </summary>
        public class PactEditor : CheckMainProcess
        {
            Pact pact;
            Balcony balcony;
            public PactEditor(Balcony b)
            {
                balcony = b;
                Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/PactWindow.prefab")).Completed += OnPactWindowLoadComplete;
            }

            ~PactEditor()
            {
                if (pact != null)
                {
                    pact.onNext -= OnNext;
                    pact.onBack -= OnBack;
                }
            }

            private void OnPactWindowLoadComplete(AsyncOperationHandle<GameObject> obj)
            {
                ReleaseAllUI();
                pactUIObject = obj.Result;
                pact = pactUIObject.GetXRComponent<Pact>();
                pact.SetInputFile(userName);
                pact.onNext += OnNext;
                pact.onBack += OnBack;

                Zion.Instance.uiCanvas.Open(pactUIObject);
            }

            void OnStore()
            {
               
            }

            public void OnNext()
            {
                balcony.consentSignContract = false;
                m_isDone = true;
                Zion.Instance.uiCanvas.Close(pactUIObject);
                GameObject.Destroy(pactUIObject);
            }

            void OnBack()
            {
                balcony.consentSignContract = true;
                m_isDone = true;
                Zion.Instance.uiCanvas.Close(pactUIObject);
                GameObject.Destroy(pactUIObject);
            }
        }

        /// <summary>
        /// Auto-create step for the Confirm and Auto choices, showing a preview for the selected
        /// gender. OnToEdit marks the stage finished so CreateRole moves on to the editor, while
        /// OnBack leaves the flag false so the pass restarts.
        /// </summary>
        public class AutoCreateEdit : CheckMainProcess
        {
            AutoCreateAvatar autoCreateAvatar;
            Balcony balcony;
            public AutoCreateEdit(Balcony b)
            {
                balcony = b;
                Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/AutoCreateAvatar.prefab")).Completed += OnAutoCreateComplete;
            }

            ~AutoCreateEdit()
            {
                if (autoCreateAvatar != null)
                {
                    autoCreateAvatar.onToEdit -= OnToEdit;
                    autoCreateAvatar.onBack -= OnBack;
                }
            }

            private void OnAutoCreateComplete(AsyncOperationHandle<GameObject> obj)
            {
                ReleaseAllUI();
                autoCreateObject = obj.Result;
                autoCreateAvatar = autoCreateObject.GetXRComponent<AutoCreateAvatar>();
                autoCreateAvatar.SetGender(balcony.curSelectedGender);
                autoCreateAvatar.onToEdit += OnToEdit;
                autoCreateAvatar.onBack += OnBack;
                autoCreateAvatar.ShowPreview();
                Zion.Instance.uiCanvas.Open(autoCreateObject);
            }

            void OnBack()
            {
                balcony.takePhotoStepFinished = false;
                m_isDone = true;
                Zion.Instance.uiCanvas.Close(autoCreateObject);
                GameObject.Destroy(autoCreateObject);
            }

            public void OnToEdit()
            {
                balcony.takePhotoStepFinished = true;
                m_isDone = true;
                Zion.Instance.uiCanvas.Close(autoCreateObject);
                GameObject.Destroy(autoCreateObject);
            }
        }

        /// <summary>
        /// Space picker for develop and audit builds. A picker left from an earlier step is
        /// destroyed before a new one loads. The step finishes when a space is chosen or the user
        /// logs out.
        /// </summary>
        public class CheckChooseScene : CheckMainProcess
        {
            private static GameObject chooseSceneObj;

            public CheckChooseScene()
            {
                if (chooseSceneObj != null)
                {
                    GameObject.Destroy(chooseSceneObj);
                }
                Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/ChooseScene.prefab")).Completed += OnChooseSceneLoadComplete;
            }

            /// <summary>
            /// When collected, detaches this step's handlers from the shared ChooseScene instance.
            /// </summary>
            ~CheckChooseScene()
            {
                ChooseScene.Instance.onClick -= OnChooseScene;
                ChooseScene.Instance.btnLogout?.onClick.RemoveListener(OnLogout);
            }

            void OnChooseSceneLoadComplete(AsyncOperationHandle<GameObject> obj)
            {
                chooseSceneObj = obj.Result;
                // The list is cleared before filling so entries from an earlier picker do not pile
                // up. Each space is added under its array index, which OnChooseScene maps back to
                // the space id; for example, index 2 enters DllMain.spaces[2].id.
                ChooseScene.Instance.Clear();
                ChooseScene.Instance.onClick += OnChooseScene;
                for (int i = 0; i < DllMain.spaces.Length; i++)
                {
                    var s = DllMain.spaces[i];
                    ChooseScene.Instance.Add(i, s.name);
                }
                ChooseScene.Instance.btnLogout?.onClick.AddListener(OnLogout);
                Zion.Instance.uiCanvas.Open(chooseSceneObj);
            }
            
            void OnChooseScene(int index, string name)
            {
                Zion.Instance.uiCanvas.Close(chooseSceneObj);
                GameObject.Destroy(chooseSceneObj);
                DllMain.ApplyEnterWorldSpace(DllMain.spaces[index].id);
                m_isDone = true;
            }

            /// <summary>
            /// Logout finishes the step without entering any space and broadcasts a Logout message.
            /// </summary>
            void OnLogout()
            {
                Zion.Instance.uiCanvas.Close(chooseSceneObj);
                GameObject.Destroy(chooseSceneObj);
                m_isDone = true;
                MessageDispatcher.SendMessage(Baidu.VR.Zion.Internal.Message.Type.Logout.ToString());
            }
        }
    }
}
