/*
 * Drives the avatar editor panel, which shows a live view of the model and lists of parts, icons
 * and skin colors. Start binds widgets from BaseMono.ExtralDatas and hooks up the buttons and the
 * drag handler. The visible content is built only once four things are in place: Start has run,
 * SetAvatarStaticId has chosen a parts config, SetAvatarModel has supplied a model, and
 * SetShowRetry has been called. Each of these calls InitOther, so they may come in any order, and
 * every call made after all four hold runs the setup again. Clicks from child items reach
 * OnUIEventListener, which swaps the lists and applies part ids to the model; the store, retry and
 * back buttons only forward to the public callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using Baidu.VR.Zion;
using Baidu.VR;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using Hotfix;
using Hotfix.Standard.Core;
using Hotfix.Core;

namespace Hotfix.Standard.UI
{
    public class CharacterEditorPanel : XRBehaviour
    {
		/// <summary>
		/// Event type strings that OnUIEventListener compares against; SELECT_FACE and SELECT_ACC
		/// are also used as keys into _partsData.
		/// </summary>
		private const string SELECT_FACE = "face";
		private const string SELECT_ACC = "acc";
		private const string PART_ITEM_SELECT = "part_item_selected";
		private const string ICON_CHOOSE = "onIconChoose";
		private const string SKIN_COLOR = "skin_color";
		
		private PartsList _partsList;

		private ListDataRender _iconList;

		private ListDataRender _colorList;

		private GameObject _colorListGo;

		/// <summary>
		/// Category key to list data, taken from CharacterEditorData.parts in SetAvatarStaticId;
		/// the keys read here are "face", "acc" and "skinColor".
		/// </summary>
		private Dictionary<string, ZData> _partsData;

		private Button _storeBtn;
		private Button _storeBtn2;

		private Button _retryBtn;

		private Button _backBtn;

		private RawImage _modelImage;

		private UIDragHandler _modelImageDragHandler;

		private RectMask2D _modelImageMask;

		private AvatarModel curAvatarModel;

		public System.Action onStore;

		public System.Action onRetry;

		public System.Action onBack;

		/// <summary>
		/// InitOther needs started, genderSelected and showRetrySetted all true, plus a model;
		/// setShowRetry holds the value passed to SetShowRetry.
		/// </summary>
		bool started = false;
		bool genderSelected = false;
		bool showRetrySetted = false;
		bool setShowRetry = false;

		public override void Start()
		{
			// The ExtralDatas slots must be in this order: 0 parts list, 1 icon list, 2 back, 3
			// store, 4 model image, 5 color list, 6 color list root, and on two platforms 7 second
			// store and 8 retry.
			_partsList = BaseMono.ExtralDatas[0].parama.GetXRComponent<PartsList>();

			_iconList = BaseMono.ExtralDatas[1].parama.GetXRComponent<ListDataRender>();

			_backBtn = BaseMono.ExtralDatas[2].parama.GetComponent<Button>();

			_storeBtn = BaseMono.ExtralDatas[3].parama.GetComponent<Button>();

            _modelImage = BaseMono.ExtralDatas[4].parama.GetComponent<RawImage>();

			// The drag handler is added at runtime so that horizontal drags on the model image
			// rotate the model.
			_modelImageDragHandler = _modelImage.gameObject.AddComponent<UIDragHandler>();

			// The mask is optional; every later use checks it for null.
			_modelImageMask = _modelImage.transform.parent.GetComponent<RectMask2D>();


			// Only these two platforms read slots 7 and 8, so _storeBtn2 and _retryBtn stay null
			// elsewhere; OnDestroy and StartInitOther repeat the same platform test before
			// touching them.
			if (DllMain.curPlatform == PlatformPath.VR ||DllMain.curPlatform == PlatformPath.huawei)
			{
				_storeBtn2 = BaseMono.ExtralDatas[7].parama.GetComponent<Button>();
				_storeBtn2.onClick.AddListener(StoreButtonClick);

				_retryBtn = BaseMono.ExtralDatas[8].parama.GetComponent<Button>();
				_retryBtn.onClick.AddListener(RetryButtonClick);

				//===============================添加判断，取消显示
				if(Baidu.VR.Singleton2<ClientManager>.Instance.CloudPhone)
				{
					_retryBtn.gameObject.SetActive(false);
				}
			}

			_colorList = BaseMono.ExtralDatas[5].parama.GetXRComponent<ListDataRender>();

			_colorListGo = BaseMono.ExtralDatas[6].parama.gameObject;
			_storeBtn.onClick.AddListener(StoreButtonClick);

			_backBtn.onClick.AddListener(BackButtonClick);

			_modelImageDragHandler.onDrag += ModelImageOnDrag;

			started = true;

			// Joystick move and turn are taken out of opSet while the panel exists; OnDestroy adds
			// them back on the same platforms.
			if(Player.Instance.GetComponent<PlayerJoystickController>()!=null)
			{
				if(DllMain.curPlatform == PlatformPath.VR || DllMain.curPlatform == PlatformPath.huawei || DllMain.curPlatform == PlatformPath.Android ||DllMain.curPlatform == PlatformPath.iOS)
				{
					Player.Instance.GetComponent<PlayerJoystickController>().opSet.Remove(PlayerJoystickController.USER_OPS_MOVE);
					Player.Instance.GetComponent<PlayerJoystickController>().opSet.Remove(PlayerJoystickController.USER_OPS_TURN);
				}
			}

			// Start may be the last of the four prerequisites to arrive, so it tries the setup as
			// well.
			InitOther();
		}

		private void ModelImageOnDrag(PointerEventData eventData)
		{
			if (curAvatarModel != null)
			{
				// Example: a drag of 50 pixels to the right calls RotateModel(-10). The division
				// by 5 scales the drag down, and the minus sign reverses its direction.
				curAvatarModel.RotateModel(-eventData.delta.x / 5);
			}
		}

		public void SetAvatarModel(AvatarModel avatarModel)
		{
			// The previous model is detached from its parent before it is replaced.
			if(curAvatarModel != null)
			{
				curAvatarModel.BaseMono.transform.parent = null;
			}
			curAvatarModel = avatarModel;
			InitOther();

		}

		public override void OnDisable()
		{
			if (curAvatarModel != null)
			{
				curAvatarModel.ResetRotateModel();
			}
		}

		public override void OnDestroy()
		{
			_storeBtn.onClick.RemoveListener(StoreButtonClick);
			if (DllMain.curPlatform == PlatformPath.VR ||DllMain.curPlatform == PlatformPath.huawei)
			{
				_storeBtn2.onClick.RemoveListener(StoreButtonClick);
				_retryBtn.onClick.RemoveListener(RetryButtonClick);
			}
			_modelImageDragHandler.onDrag -= ModelImageOnDrag;
			//编辑器模式下
			if (DllMain.curPlatform == PlatformPath.Editor || DllMain.curPlatform == PlatformPath.Android || DllMain.curPlatform == PlatformPath.iOS)
			{
				if (curAvatarModel != null && curAvatarModel.BaseMono!=null)
				{
					curAvatarModel.BaseMono.transform.parent = null;
					curAvatarModel.BaseMono.gameObject.SetActive(false);
				}
			}
			// On these platforms the model is never reparented, so only its render texture is
			// switched off.
			if (DllMain.curPlatform == PlatformPath.VR ||DllMain.curPlatform == PlatformPath.huawei)
			{
				if (curAvatarModel != null)
				{
					curAvatarModel.SetRenderTextureActive(false);
				}
				_retryBtn.onClick.RemoveListener(RetryButtonClick);
			}


			if (Player.Instance.GetComponent<PlayerJoystickController>() != null)
			{
				if(DllMain.curPlatform == PlatformPath.VR ||DllMain.curPlatform == PlatformPath.huawei || DllMain.curPlatform == PlatformPath.Android ||DllMain.curPlatform == PlatformPath.iOS)
				{
					Player.Instance.GetComponent<PlayerJoystickController>().opSet.Add(PlayerJoystickController.USER_OPS_MOVE);
					Player.Instance.GetComponent<PlayerJoystickController>().opSet.Add(PlayerJoystickController.USER_OPS_TURN);
				}
			}
		}

		/// <summary>
		/// This must be called at least once, even with false, before the setup can run.
		/// </summary>
		public void SetShowRetry(bool showRetry)
		{
			showRetrySetted = true;
			setShowRetry = showRetry;
			InitOther();
		}

		/// <summary>
		/// 广播模式设置staticId
		/// </summary>
		/// <param name="staticId"></param>
		public void SetAvatarStaticId(ulong staticId)
		{

			CharacterEditorData config = Zion.Instance.configs.GetConfig<CharacterEditorData>();
			// staticId is cast to int and used directly as the index into config.parts; for
			// example, 1 picks the entry at index 1.
			int index = (int)staticId;
			_partsData = config.parts[index];

			genderSelected = true;
			InitOther();
		}

		private void InitOther()
		{
			if(started && genderSelected && curAvatarModel != null && showRetrySetted)
			{
				// The coroutine runs on the shared CoroutineZion instance rather than on this
				// behaviour.
				Baidu.VR.Singleton2<CoroutineZion>.Instance.StartCoroutine(StartInitOther());
			}
		}
		private IEnumerator StartInitOther()
		{
            //将数据设置给展示列表
			SelectFaceAcc(SELECT_FACE);
            //重置模型旋转
            curAvatarModel.ResetRotateModel();
			//初始化按钮
			if (DllMain.curPlatform == PlatformPath.VR ||DllMain.curPlatform == PlatformPath.huawei)
			{
				// In retry mode the second store button and the retry button are shown; otherwise
				// only the first store button is shown.
				_storeBtn.gameObject.SetActive(!setShowRetry);
				_storeBtn2.gameObject.SetActive(setShowRetry);
				_retryBtn.gameObject.SetActive(setShowRetry && !Baidu.VR.Singleton2<ClientManager>.Instance.CloudPhone);
			}
			// 模型初始化

			if (DllMain.curPlatform == PlatformPath.Editor || DllMain.curPlatform == PlatformPath.Android || DllMain.curPlatform == PlatformPath.iOS)
			{
				// The model is detached and its scale reset, then one frame later it is parented
				// under the panel and activated.
				curAvatarModel.BaseMono.transform.parent = null;
				curAvatarModel.BaseMono.transform.localScale = Vector3.one;

				yield return null;

				curAvatarModel.BaseMono.transform.parent = this.BaseMono.transform;
				curAvatarModel.BaseMono.gameObject.SetActive(true);
			}

			yield return null;
			curAvatarModel.SetToLayerModelRT();
			// The render texture is sized from the RawImage rect, truncated to whole pixels; for
			// example, 512.7 by 300.2 gives 512 by 300.
			_modelImage.texture = curAvatarModel.CreateRenderTexture((int)_modelImage.rectTransform.rect.width, (int)_modelImage.rectTransform.rect.height);
            curAvatarModel.SetRenderTextureActive(true);
            //VR中才有此操作
            if (_modelImageMask != null)
            {
                _modelImageMask.enabled = true;
            }
			// The half view matches the face tab that SelectFaceAcc just opened, with the mask
			// enabled.
			curAvatarModel.ShowHalf(true);
		}

		/// <summary>
		/// Returns false for the tab and part-row events, and true for icon, skin color and any
		/// other event type.
		/// </summary>
		public override bool OnUIEventListener(string EventType, GameObject go)
		{
			//选择"捏脸","配饰"
			if (EventType == SELECT_FACE || EventType == SELECT_ACC)
			{
				SelectFaceAcc(EventType);
				if (EventType == SELECT_FACE)
				{
					if (_modelImageMask != null)
					{
						_modelImageMask.enabled = true;
					}
					curAvatarModel.ShowHalf();
				}
				else if (EventType == SELECT_ACC)
				{
					if (_modelImageMask != null)
					{
						_modelImageMask.enabled = false;
					}
					curAvatarModel.ShowFull();
				}
				return false;
			}

			//选择"部位项"
			if (EventType == PART_ITEM_SELECT)
			{
				// The part row's data is cast to CharacterPartData, which SelectPart then reads.
				var partItem = go.GetXRComponent<PartsItem>();
				var partItemData = partItem.data as CharacterPartData;
				SelectPart(partItemData);
				return false;
			}
			//选择"部件项"
			else if (EventType == ICON_CHOOSE)
			{
				var icon = go.GetXRComponent<CharacterIcon>();
				int iconIndex = icon.index;
				var itemData = (CharacterItem)icon.data;
				// This is the same test as in SelectPart. For these types the icon list starts
				// with a default icon at index 0, so index 0 removes the part and any other index
				// sets its id. Because && binds tighter than ||, types below 6 always pass, types
				// above 7 pass only when they are not in INIT_DEFAULT_PARTS, and types 6 and 7
				// never pass.
				if((int)itemData.partType<6 || (int)itemData.partType>7 && !AvatarModel.INIT_DEFAULT_PARTS.Contains(itemData.partType))
				{
					if (iconIndex == 0)
					{
						curAvatarModel.RemoveAvatarPart(itemData.partType);
					}
					else
					{
						curAvatarModel.SetAvatarPartId(itemData.partType, itemData.id);
					}
				}
				else
				{
					// The other types have no default icon, so every icon sets a part id.
					curAvatarModel.SetAvatarPartId(itemData.partType, itemData.id);
				}
			}
			//选择"肤色"
			else if (EventType == SKIN_COLOR)
			{
				var skinItem = go.GetXRComponent<SkinItem>();
				var skinData = (SkinColor)skinItem.data;
				// Skin color is applied to the model as a part id of type SkinColor.
				curAvatarModel.SetAvatarPartId(AvatarPartType.SkinColor, skinData.id);
			}
			return true;
		}

		private void SelectFaceAcc(string type)
		{
			// PartsList ignores a list it already shows, and the category's first part is then
			// selected.
			_partsList.SetData(_partsData[type]);
			var partItemData = _partsData[type][0] as CharacterPartData;
			SelectPart(partItemData);
		}

		private void SelectPart(CharacterPartData partItemData)
		{
			// Example: a qualifying part with 10 items produces a list of 11 icons, with the
			// default icon first.
			if((int)partItemData.partType<6 || (int)partItemData.partType>7 && !AvatarModel.INIT_DEFAULT_PARTS.Contains(partItemData.partType))
			{
				var partItemDataNone = new CharacterPartData(partItemData.partName);
				CharacterItem defeatItem = new CharacterItem();
				// The path uses the "atlas/file" form that CharacterIcon splits on '/'.
				defeatItem.imageName = "style_5/default_icon.png";
				defeatItem.partType = partItemData.partType;
				partItemDataNone.Add(defeatItem);
				partItemDataNone.AddRange(partItemData.GetList());
				_iconList.setData(partItemDataNone);
			}
            else
			{
				_iconList.setData(partItemData);
			}
			// The color list is hidden unless the part type is the enum's default value, in which
			// case the "skinColor" list is shown.
			_colorListGo.SetActive(false);
			if(partItemData.partType==default(AvatarPartType))
			{
				_colorListGo.SetActive(true);
				var skinList = _partsData["skinColor"];
				_colorList.setData(skinList);
			}
		}

		private void StoreButtonClick()
		{
			// Does nothing when no handler is attached.
			onStore?.Invoke();
		}

		private void RetryButtonClick()
		{
			onRetry?.Invoke();
		}

		private void BackButtonClick()
		{
			onBack?.Invoke();
		}
	}
}
