/*
 * Runs the redo-avatar flow from the settings window as one coroutine that opens a chain of
 * addressable UI windows and waits on each one as a step object. RedoCreateRole starts CreateRole,
 * which repeats a pass of name step, gender step, model building, one creation branch and the
 * character editor. The loop ends when takePhotoStepFinished is still true after a pass, or when
 * the gender comes back as None. Each nested step class loads its window, calls ReleaseAllUI so
 * earlier windows are closed, subscribes to the window's events and sets m_isDone. Steps report
 * their outcome by writing takePhotoStepFinished, IsToAuto or the static isReturnCheckCreateName.
 * Window objects are kept in static fields so that any step can close whichever one is open.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal;
using LitJson;
using Baidu.VR.Zion.Internal.Message;
using Baidu.VR.Zion.Internal.Core.Native;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Internal.Core.Utils;
using Baidu.Zion.Internal.UI;
using System.Collections;
using System.Collections.Generic;
using Hotfix.Core;
using Hotfix.Standard.UI.Role;
using com.ootii.Messages;

namespace Hotfix.Standard.UI.Settings
{

  /// <summary>
  /// Owns the redo coroutine and the flags that its nested step classes write back to; the steps
  /// receive this instance through their constructors.
  /// </summary>
  internal class RedoAvatar : XRBehaviour
  {
    /// <summary>
    /// Static so that the nested step classes, including the confirm handler after saving, can
    /// reach the settings window without holding a reference to it.
    /// </summary>
    public static SettingsWindow settingsWindow;
    /// <summary>
    /// Read from ChooseGender.gender after each gender step, then passed to the take-photo and
    /// auto-create windows and used to pick which high models to build.
    /// </summary>
    public AvatarGender curSelectedGender = AvatarGender.None;

    private static GameObject loginUIObject;
    private static GameObject createNameUIObject;
    private static GameObject chooseGenderUIObject;
    private static GameObject takePhotoUIObject;
    private static GameObject characterEditorUIObject;
    private static GameObject oneWordCreatUIObject;
    private static GameObject pactUIObject;
    private static GameObject autoCreateObject;

    /// <summary>
    /// Doubles as the loop condition of CreateRole and as the result of the branch steps: true
    /// means go on to the character editor, false means start the pass again.
    /// </summary>
    public bool takePhotoStepFinished = false;
    public bool consentSignContract = false;
    /// <summary>
    /// Set only by the one-word window's Auto button in the Windows editor; while it is true,
    /// CreateRole skips the name step on its next pass.
    /// </summary>
    public bool IsToAuto;
    /// <summary>
    /// Set by a Return from the gender window, so that pass skips the model building and goes back
    /// to the name step; each new gender step clears it.
    /// </summary>
    public static bool isReturnCheckCreateName = false;

    /// <summary>
    /// Must run before RedoCreateRole is called, because CreateRole and the save handler
    /// dereference settingsWindow straight away.
    /// </summary>
    public override void Start()
    {
      settingsWindow = BaseMono.gameObject.GetXRComponent<SettingsWindow>();
    }

    /// <summary>
    /// Write-only switch for teleport movement; it has an effect only in the Windows editor, and
    /// only when a MoveTeleport exists in the scene.
    /// </summary>
    private bool CanMoveInBalcony
    {
      set
      {
        if (DllMain.curPlatform == RuntimePlatformType.WindowsEditor)
        {
          MoveTeleport moveTeleport = GameObject.FindObjectOfType<MoveTeleport>();

          if (moveTeleport != null)
          {
            moveTeleport.Active = value;
          }
        }
      }
    }

    /// <summary>
    /// Runs on CoroutineZion's instance, so the coroutine's lifetime does not depend on this
    /// behaviour's own GameObject.
    /// </summary>
    public void RedoCreateRole()
    {
      CoroutineZion.Instance.StartCoroutine(this.CreateRole());
    }
    private IEnumerator CreateRole()
    {
      // Hides the current avatar for the whole flow; it is shown again only in the save confirm
      // handler.
      settingsWindow.curAvatarModel.BaseMono.gameObject.SetActive(false);
      // Both flags are cleared so that the first pass runs the name step and the loop body is
      // entered at least once.
      takePhotoStepFinished = IsToAuto = false;
      while (takePhotoStepFinished == false)
      {
        if (IsToAuto == false)
        {
          yield return new CheckCreateName();
        }
        yield return new CheckChooseGender();

        // After a Return from the gender window the whole block is skipped, so the loop comes back
        // around to the name step.
        if (isReturnCheckCreateName == false)
        {
          // The gender window publishes its result through static fields, gender and select, and
          // both are read here after the step completes.
          curSelectedGender = (AvatarGender)Hotfix.Standard.UI.Role.ChooseGender.gender;
          // Clears previously cached high models, so the waits below only pass once models built
          // for this pass exist.
          AvatarModelManager.Instance.DestroyCachedAvatarModel(true);
          if (curSelectedGender != AvatarGender.None)
          {
            // For one-word creation, Style_5 is built for both genders regardless of the
            // selection, presumably so the window can switch between them.
            if (Hotfix.Standard.UI.Role.ChooseGender.select == "OneWordCreate")
            {
              AvatarModelManager.Instance.CreateHighAvatarModelAsync(AvatarStyle.Style_5, AvatarGender.Male);
              AvatarModelManager.Instance.CreateHighAvatarModelAsync(AvatarStyle.Style_5, AvatarGender.Female);
              // Polls once per frame and carries on only after both models are returned as
              // non-null.
              while (AvatarModelManager.Instance.GetHighAvatarModel(AvatarStyle.Style_5, AvatarGender.Male) == null || AvatarModelManager.Instance.GetHighAvatarModel(AvatarStyle.Style_5, AvatarGender.Female) == null)
              {
                yield return null;
              }
              // In the editor, the chosen gender's Style_7 and Style_3 models are also built and
              // waited for before the one-word window opens.
              if (DllMain.curPlatform == RuntimePlatformType.WindowsEditor)
              {
                AvatarModelManager.Instance.CreateHighAvatarModelAsync(AvatarStyle.Style_7, curSelectedGender);
                AvatarModelManager.Instance.CreateHighAvatarModelAsync(AvatarStyle.Style_3, curSelectedGender);
                while (AvatarModelManager.Instance.GetHighAvatarModel(AvatarStyle.Style_7, curSelectedGender) == null || AvatarModelManager.Instance.GetHighAvatarModel(AvatarStyle.Style_3, curSelectedGender) == null)
                {
                  yield return null;
                }
              }
            }
            else
            {
              // For every other selection, Style_5 and Style_7 are built. Style_3 is added unless
              // the selection is "Manual", so for example "Auto" waits on three models and
              // "Manual" on two.
              AvatarModelManager.Instance.CreateHighAvatarModelAsync(AvatarStyle.Style_5, curSelectedGender);
              AvatarModelManager.Instance.CreateHighAvatarModelAsync(AvatarStyle.Style_7, curSelectedGender);
              if (Hotfix.Standard.UI.Role.ChooseGender.select != "Manual")
              {
                AvatarModelManager.Instance.CreateHighAvatarModelAsync(AvatarStyle.Style_3, curSelectedGender);
              }

              while (AvatarModelManager.Instance.GetHighAvatarModel(AvatarStyle.Style_5, curSelectedGender) == null || AvatarModelManager.Instance.GetHighAvatarModel(AvatarStyle.Style_7, curSelectedGender) == null)
              {
                yield return null;
              }
              if (Hotfix.Standard.UI.Role.ChooseGender.select != "Manual")
              {
                while (AvatarModelManager.Instance.GetHighAvatarModel(AvatarStyle.Style_3, curSelectedGender) == null)
                {
                  yield return null;
                }
              }
            }
          }
          else
          {
            // Movement is turned back on and the coroutine ends without releasing the open
            // windows.
            CanMoveInBalcony = true;
            UnityEngine.Debug.LogError("[Zion] ChooseGender Error gender:" + curSelectedGender);
            yield break;
          }
          // "Confirm" and "Auto" are handled the same way: the flag is preset to true, and
          // AutoCreateEdit's Back clears it while its edit button keeps it true.
          if (Hotfix.Standard.UI.Role.ChooseGender.select == "Confirm")
          {
            takePhotoStepFinished = true;
            yield return new AutoCreateEdit(this);
          }
          else if (Hotfix.Standard.UI.Role.ChooseGender.select == "Auto")
          {
            takePhotoStepFinished = true;
            yield return new AutoCreateEdit(this);
          }
          else if (Hotfix.Standard.UI.Role.ChooseGender.select == "Manual")
          {
            takePhotoStepFinished = false;
            yield return new CheckTakePhoto(this);
          }
          else if (Hotfix.Standard.UI.Role.ChooseGender.select == "OneWordCreate")
          {
            // Both flags are cleared so that only the window's handlers decide the outcome:
            // onToEdit sets takePhotoStepFinished, and onAuto sets IsToAuto in the editor.
            takePhotoStepFinished = IsToAuto = false;
            yield return new CheckOneWordCreatEditor(this);
            // In the editor, choosing Auto forces the flag to false, so the next pass skips the
            // name step and returns to gender selection.
            if (DllMain.curPlatform == RuntimePlatformType.WindowsEditor)
            {
              if (IsToAuto == true)
              {
                takePhotoStepFinished = false;
              }
            }
          }
          // The flag is reset before the editor opens, so the loop ends only if the editor's save
          // confirm sets it again; Back and Retry leave it false and the pass repeats.
          if (takePhotoStepFinished)
          {
            takePhotoStepFinished = false;
            yield return new CheckCharacterEditor(this);
          }
          // Runs at the end of every completed pass, after a save as well, so that no cached
          // models or windows are left over for the next pass.
          AvatarModelManager.Instance.DestroyCachedAvatarModel(true);
          ReleaseAllUI();
        }
      }
    }

    /// <summary>
    /// Closes and destroys each stored window that is still present. The fields are not reset, but
    /// Unity's overloaded null check treats a destroyed object as null once destruction has
    /// happened.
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
    /// Waits for the name window to report completion; the entered name is read later from
    /// CreateName.roleName when the role is saved.
    /// </summary>
    public class CheckCreateName : CheckMainProcess
    {
      CreateName createName;
      public CheckCreateName()
      {
        // Loading is asynchronous, so the window appears in a later frame and the step stays
        // pending until then.
        Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/CreateNameWindow.prefab")).Completed += OnCreateNameLoadComplete;

      }
      /// <summary>
      /// Unsubscribes only when the step object is garbage-collected, not when the step ends.
      /// </summary>
      ~CheckCreateName()
      {
        if (createName != null)
        {
          createName.onCreateNameComplete -= this.OnCreateNameComplete;
        }
      }

      private void OnCreateNameLoadComplete(AsyncOperationHandle<UnityEngine.GameObject> obj)
      {
        // Closes whatever window the previous step left open before this one is shown.
        RedoAvatar.ReleaseAllUI();

        createNameUIObject = obj.Result;
        createName = createNameUIObject.GetXRComponent<CreateName>();
        createName.onCreateNameComplete += this.OnCreateNameComplete;
        Zion.Instance.uiCanvas.Open(createNameUIObject);
      }

      private void OnCreateNameComplete()
      {
        m_isDone = true;
      }

    }

    /// <summary>
    /// Completes either through a choice, with the result left in ChooseGender's static fields, or
    /// through Return, which sets isReturnCheckCreateName.
    /// </summary>
    public class CheckChooseGender : CheckMainProcess
    {
      ChooseGender chooseGender;
      public CheckChooseGender()
      {
        // Cleared as soon as the step is created, so a Return from an earlier pass cannot carry
        // over into this one.
        RedoAvatar.isReturnCheckCreateName = false;
        Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/ChooseGenderWindow.prefab")).Completed += OnChooseGenderLoadComplete;
      }
      ~CheckChooseGender()
      {
        if (chooseGender != null)
        {
          chooseGender.onChooseGenderComplete -= this.OnChooseGenderComplete;
          chooseGender.Return -= Return;
        }
      }

      private void Return()
      {
        RedoAvatar.isReturnCheckCreateName = true;
        m_isDone = true;
      }
      private void OnChooseGenderLoadComplete(AsyncOperationHandle<UnityEngine.GameObject> obj)
      {
        RedoAvatar.ReleaseAllUI();

        chooseGenderUIObject = obj.Result;
        chooseGender = chooseGenderUIObject.GetXRComponent<ChooseGender>();
        chooseGender.onChooseGenderComplete += this.OnChooseGenderComplete;
        chooseGender.Return += Return;
        Zion.Instance.uiCanvas.Open(chooseGenderUIObject);
      }

      /// <summary>
      /// The event type string is ignored here; CreateRole reads the selection from
      /// ChooseGender.select instead.
      /// </summary>
      private void OnChooseGenderComplete(string eventType)
      {
        m_isDone = true;
      }

    }

    /// <summary>
    /// Ends with takePhotoStepFinished true only when a photo is completed; Back or cancelling the
    /// permission dialog leaves it false, so the pass starts over.
    /// </summary>
    public class CheckTakePhoto : CheckMainProcess
    {
      TakePhotoPanel takePhotoPanel;
      RedoAvatar redoAvatar;
      public CheckTakePhoto(RedoAvatar redoAvatar)
      {
        this.redoAvatar = redoAvatar;
        // Without camera permission a permission dialog is shown first, and the photo panel is
        // loaded only after Confirm is pressed.
        if (!ZionDeviceInterface.Instance.HasUserAuthorizedPermission(PermissionType.CAMERA))
        {
          Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/ServiceRetaining.prefab")).Completed += OnRetainingLoadComplete;

        }
        else
        {
          Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/TakePhotoPanel.prefab")).Completed += OnTakePhotoPanelLoadComplete;
        }
      }


      /// <summary>
      /// The dialog is not stored in a static field, so ReleaseAllUI does not touch it; both
      /// buttons close it themselves.
      /// </summary>
      private void OnRetainingLoadComplete(AsyncOperationHandle<UnityEngine.GameObject> obj)
      {
        var go = obj.Result;
        var commonRemindWindow = go.GetComponent<CommonRemindWindow>();
        commonRemindWindow.Init(
          Lang.Instance.FormatString("permission_title"),
          "为保证您正常体验，特向您申请以下权限，申请后可用于系统设置关闭授权。\n\n\n摄像机：用于拍照",
          RemindWindowType.Permission,
          Lang.Instance.FormatString("cancel"),
          Lang.Instance.FormatString("confirm")
          );
        Zion.Instance.uiCanvas.Open(go);

        // Confirm opens the photo panel through the same load path as the branch for a granted
        // permission.
        commonRemindWindow.onConfirmClick.AddListener(() =>
        {
          Zion.Instance.uiCanvas.Close(go);
          Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/TakePhotoPanel.prefab")).Completed += OnTakePhotoPanelLoadComplete;
        });

        // Cancel ends the step without touching the flag, so the gender-step branch sees it as
        // false.
        commonRemindWindow.onCancelClick.AddListener(() =>
        {
          m_isDone = true;
          Zion.Instance.uiCanvas.Close(go);
        });
      }

      ~CheckTakePhoto()
      {
        if (takePhotoPanel != null)
        {
          takePhotoPanel.onTakePhotoComplete -= this.OnTakePhotoComplete;
          takePhotoPanel.onBack -= this.OnBack;
        }
      }

      /// <summary>
      /// The chosen gender is passed to the panel before it opens.
      /// </summary>
      void OnTakePhotoPanelLoadComplete(AsyncOperationHandle<UnityEngine.GameObject> obj)
      {
        RedoAvatar.ReleaseAllUI();

        takePhotoUIObject = obj.Result;
        takePhotoPanel = takePhotoUIObject.GetXRComponent<TakePhotoPanel>();
        takePhotoPanel.SetGender(redoAvatar.curSelectedGender);
        takePhotoPanel.onTakePhotoComplete += this.OnTakePhotoComplete;
        takePhotoPanel.onBack += this.OnBack;
        Zion.Instance.uiCanvas.Open(takePhotoUIObject);
      }

      /// <summary>
      /// Setting the flag here is what lets CreateRole continue to the character editor.
      /// </summary>
      public void OnTakePhotoComplete()
      {
        redoAvatar.takePhotoStepFinished = true;
        m_isDone = true;
      }

      public void OnBack()
      {
        m_isDone = true;
      }
    }
    /// <summary>
    /// Shows the self high avatar model for editing; saving leads to an app restart, while Back and
    /// Retry end the step and repeat the pass.
    /// </summary>
    public class CheckCharacterEditor : CheckMainProcess
    {
      CharacterEditorPanel characterEditorPanel;
      RedoAvatar redoAvatar;
      public CheckCharacterEditor(RedoAvatar redoAvatar)
      {
        this.redoAvatar = redoAvatar;
        Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/CharacterEditorPanel.prefab")).Completed += OnCharacterEditorPanelLoadComplete;
      }

      ~CheckCharacterEditor()
      {
        if (characterEditorPanel != null)
        {
          characterEditorPanel.onStore -= this.OnStore;
          characterEditorPanel.onBack -= this.OnClose;
          characterEditorPanel.onRetry -= this.OnClose;
        }
      }


      /// <summary>
      /// The model is activated before the panel gets it. The Retry button is shown only on Android
      /// VR and Android mobile.
      /// </summary>
      void OnCharacterEditorPanelLoadComplete(AsyncOperationHandle<UnityEngine.GameObject> obj)
      {
        RedoAvatar.ReleaseAllUI();

        characterEditorUIObject = obj.Result;
        characterEditorPanel = characterEditorUIObject.GetXRComponent<CharacterEditorPanel>();
        characterEditorPanel.SetAvatarStaticId(AvatarModelManager.Instance.GetSelfAvatarStaticId());
        AvatarModelManager.Instance.GetSelfHighAvatarModel().BaseMono.gameObject.SetActive(true);
        if (DllMain.curPlatform == RuntimePlatformType.AndroidVr || DllMain.curPlatform == RuntimePlatformType.AndroidMobile)
        {
          characterEditorPanel.SetShowRetry(true);
        }
        else
        {
          characterEditorPanel.SetShowRetry(false);
        }
        characterEditorPanel.SetAvatarModel(AvatarModelManager.Instance.GetSelfHighAvatarModel());
        characterEditorPanel.onStore += this.OnStore;
        // Back and Retry share one handler, so they behave the same here.
        characterEditorPanel.onBack += this.OnClose;
        characterEditorPanel.onRetry += this.OnClose;
        Zion.Instance.uiCanvas.Open(characterEditorUIObject);
      }

      /// <summary>
      /// Sends the edited role to the message dispatcher first, then shows a confirm dialog whose
      /// button restores the settings UI and restarts the app.
      /// </summary>
      void OnStore()
      {
        ChangeRole changeRole = new ChangeRole();

        // Staticid and gender are flagged as present, and the role object carries name, static id,
        // gender, face data and equipment.
        changeRole.has_staticid = true;
        changeRole.has_gender = true;

        changeRole.role = new global::Baidu.VR.Zion.Internal.Message.Role();
        // The name comes from the static field that the name window filled during this flow.
        changeRole.role.name = CreateName.roleName;
        changeRole.role.staticid = AvatarModelManager.Instance.GetSelfAvatarStaticId();
        changeRole.role.gender = (int)AvatarModelManager.Instance.GetSelfAvatarGender();
        changeRole.role.faceModeId = 0;

        var faceData = AvatarModelManager.Instance.GetSelfHighAvatarModel().GetCurAvatarFaceData();
        // Face and equipment data are serialised to JSON with LitJson, and an empty string is sent
        // when either is null.
        changeRole.role.faces = faceData == null ? "" : JsonMapper.ToJson(faceData);

        var equipmentData = AvatarModelManager.Instance.GetSelfHighAvatarModel().GetCurEquipmentData();
        changeRole.role.equipment = equipmentData == null ? "" : JsonMapper.ToJson(equipmentData);

        // The message type string is the enum member's name, produced by ToString.
        MessageDispatcher.SendMessageData(global::Baidu.VR.Zion.Internal.Message.Type.ChangeRole.ToString(), changeRole);

        // The dialog is created with an empty second button label, so its confirm listener is the
        // one that is wired up.
        Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/ServiceRetaining.prefab")).Completed += (AsyncOperationHandle<UnityEngine.GameObject> obj) =>
            {
              var go = obj.Result;
              var commonRemindWindow = go.GetComponent<CommonRemindWindow>();
              commonRemindWindow.Init("温馨提示",
                "重新创建角色后，需要重启应用",
                RemindWindowType.Confirm,
                Lang.Instance.FormatString("confirm"),
                ""
              );
              Zion.Instance.uiCanvas.Open(go);

              commonRemindWindow.onConfirmClick.AddListener(() =>
              {
                Zion.Instance.uiCanvas.Close(go);
                Addressables.Release<GameObject>(go);

                // Each platform hid the settings UI differently, so each undoes it differently. On
                // Android the background is destroyed, on XR/WindowsVr it is only hidden, and in
                // the editor (and on Android) the Role object is shown again.
                if (DllMain.curPlatform == RuntimePlatformType.AndroidVr || DllMain.curPlatform == RuntimePlatformType.AndroidMobile)
                {
                  if (settingsWindow.canvasGroup != null)
                  {
                    settingsWindow.canvasGroup.alpha = 1f;
                    settingsWindow.canvasGroup.interactable = true;
                    settingsWindow.canvasGroup.blocksRaycasts = true;
                  }
                  Zion.Instance.uiCanvas.Close(settingsWindow.redoBG);
                  GameObject.Destroy(settingsWindow.redoBG);
                  settingsWindow.Role.gameObject.SetActive(true);
                }
                else if (DllMain.curPlatform == RuntimePlatformType.XR || DllMain.curPlatform == RuntimePlatformType.WindowsVr)
                {
                  settingsWindow.redoBG.SetActive(false);
                }
                else if (DllMain.curPlatform == RuntimePlatformType.WindowsEditor)
                {
                  if (settingsWindow.canvasGroup != null)
                  {
                    settingsWindow.canvasGroup.alpha = 1f;
                    settingsWindow.canvasGroup.interactable = true;
                    settingsWindow.canvasGroup.blocksRaycasts = true;
                  }
                  settingsWindow.Role.gameObject.SetActive(true);
                }

                // Shows again the avatar that CreateRole hid at the start of the flow.
                settingsWindow.curAvatarModel.BaseMono.gameObject.SetActive(true);
                Zion.Instance.uiCanvas.Close(characterEditorUIObject);
                // Setting the flag keeps the while loop from starting another pass once this step
                // completes.
                redoAvatar.takePhotoStepFinished = true;
                this.characterEditorPanel.SetAvatarModel(null);
                m_isDone = true;
                // The restart is called after the step is marked done.
                DllMain.ReStart();

              });
            };
      }

      /// <summary>
      /// Detaches the model from the panel and ends the step; the flag stays false from before the
      /// editor, so CreateRole begins a new pass.
      /// </summary>
      void OnClose()
      {
        this.characterEditorPanel.SetAvatarModel(null);
        m_isDone = true;
      }
    }

    /// <summary>
    /// Each handler closes and destroys the one-word window itself, then reports its result through
    /// the RedoAvatar flags.
    /// </summary>
    public class CheckOneWordCreatEditor : CheckMainProcess
    {
      OneWordCreatWindow oneWordCreatWindow;
      RedoAvatar redoAvatar;
      public CheckOneWordCreatEditor(RedoAvatar redoAvatar)
      {
        this.redoAvatar = redoAvatar;
        Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/OneWordCreatWindow.prefab")).Completed += OnOneWordCreatWindowLoadComplete;
      }

      ~CheckOneWordCreatEditor()
      {
        if (oneWordCreatWindow != null)
        {
          oneWordCreatWindow.onAuto -= this.OnAuto;
          oneWordCreatWindow.onToEdit -= this.OnOneWordCreatComplete;
          oneWordCreatWindow.onBack -= this.OnBack;
        }
      }


      void OnOneWordCreatWindowLoadComplete(AsyncOperationHandle<UnityEngine.GameObject> obj)
      {
        RedoAvatar.ReleaseAllUI();

        oneWordCreatUIObject = obj.Result;
        oneWordCreatWindow = oneWordCreatUIObject.GetXRComponent<OneWordCreatWindow>();
        oneWordCreatWindow.onAuto += this.OnAuto;
        oneWordCreatWindow.onToEdit += this.OnOneWordCreatComplete;
        oneWordCreatWindow.onBack += this.OnBack;
        Zion.Instance.uiCanvas.Open(oneWordCreatUIObject);
      }

      void OnStore()
      {

      }

      /// <summary>
      /// Outside the editor, Auto acts like Back: both flags stay false and the pass restarts at
      /// the name step.
      /// </summary>
      void OnAuto()
      {
        if (DllMain.curPlatform == RuntimePlatformType.WindowsEditor)
        {
          redoAvatar.IsToAuto = true;
        }
        m_isDone = true;
        Zion.Instance.uiCanvas.Close(oneWordCreatUIObject);
        GameObject.Destroy(oneWordCreatUIObject);
      }

      /// <summary>
      /// Sets the flag that sends CreateRole on to the character editor.
      /// </summary>
      public void OnOneWordCreatComplete()
      {
        redoAvatar.takePhotoStepFinished = true;
        m_isDone = true;
        Zion.Instance.uiCanvas.Close(oneWordCreatUIObject);
        GameObject.Destroy(oneWordCreatUIObject);
      }

      /// <summary>
      /// Leaves both flags false, so CreateRole repeats the pass starting from the name step.
      /// </summary>
      void OnBack()
      {
        m_isDone = true;
        Zion.Instance.uiCanvas.Close(oneWordCreatUIObject);
        GameObject.Destroy(oneWordCreatUIObject);
      }
    }

    /// <summary>
    /// Shows a preview for the chosen gender; the user either goes on to editing or backs out.
    /// </summary>
    public class AutoCreateEdit : CheckMainProcess
    {
      AutoCreateAvatar autoCreateAvatar;
      RedoAvatar redoAvatar;
      public AutoCreateEdit(RedoAvatar redoAvatar)
      {
        this.redoAvatar = redoAvatar;
        Addressables.InstantiateAsync(AssetsCenter.Instance.GetAssetsPath("UI/AutoCreateAvatar.prefab")).Completed += OnAutoCreateComplete;
      }

      ~AutoCreateEdit()
      {
        if (autoCreateAvatar != null)
        {
          autoCreateAvatar.onToEdit -= this.OnToEdit;
          autoCreateAvatar.onBack -= this.OnBack;
        }
      }


      /// <summary>
      /// The gender is set before ShowPreview, so the preview is built for the gender chosen in
      /// this pass.
      /// </summary>
      void OnAutoCreateComplete(AsyncOperationHandle<UnityEngine.GameObject> obj)
      {
        RedoAvatar.ReleaseAllUI();

        autoCreateObject = obj.Result;
        autoCreateAvatar = autoCreateObject.GetXRComponent<AutoCreateAvatar>();
        autoCreateAvatar.SetGender(redoAvatar.curSelectedGender);
        autoCreateAvatar.onToEdit += this.OnToEdit;
        autoCreateAvatar.onBack += this.OnBack;
        autoCreateAvatar.ShowPreview();
        Zion.Instance.uiCanvas.Open(autoCreateObject);
      }

      /// <summary>
      /// Clears the flag that CreateRole preset to true, so the character editor is skipped and the
      /// pass repeats.
      /// </summary>
      void OnBack()
      {
        redoAvatar.takePhotoStepFinished = false;
        m_isDone = true;
        Zion.Instance.uiCanvas.Close(autoCreateObject);
        GameObject.Destroy(autoCreateObject);
      }

      /// <summary>
      /// Keeps the flag true, so CreateRole opens the character editor next.
      /// </summary>
      public void OnToEdit()
      {
        redoAvatar.takePhotoStepFinished = true;
        m_isDone = true;
        Zion.Instance.uiCanvas.Close(autoCreateObject);
        GameObject.Destroy(autoCreateObject);
      }
    }
  }
}
