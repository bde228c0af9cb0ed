using DG.Tweening;
using Baidu.VR.Zion.Internal.Message;
using Hotfix;
using Hotfix.Core;
using Hotfix.Standard.Core;
using UnityEngine;
using UnityEngine.UI;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Newtonsoft.Json;
using UnityEngine.AddressableAssets;
using Baidu.VR.Zion;
using Baidu.VR;//////////

namespace Hotfix.Standard.UI
{
    /// <summary>
    /// A tile in the photo album list; it reads its status from Record_PhotoData every frame and
    /// shows upload, failure, unread and selection overlays to match.
    /// </summary>
    public class PhotoInfo : ItemBase
    {
        public GameObject ThisObj;
        public PhotoAlbum PhotoAlbumClass;
        public PhotoInfo ThisClass;

		//这个变量用于确认当前的photo是否为共享相册的;
		public bool IsShare = false;
		public bool IsFriendShare = false;

		/// <summary>
		/// 当前是否为多选状态
		/// </summary>
		bool isMultiOpen = false;

		/// <summary>
		/// 数据定义
		/// </summary>
		public PhotoFileCache Record_PhotoData;
		private GameObject Root_VR_HoverPitchOn;
		
		//界面图片部分
		private RawImage img_Picture;
		private MediaPlayerCtrl video_Control;
        private Text txt_VideoTime;

		/// <summary>
		/// 挂接根节点
		/// </summary>
		private GameObject Root_State, Root_State_UpLoad,
			Root_State_RefreshAndDelete, Root_State_unRead, Root_State_IsPitchOn;

		/// <summary>
		/// 上传进度
		/// </summary>
		private Image progress_UpLoadRate;

		/// <summary>
		/// 未读提示
		/// </summary>
		private GameObject icon_UnRead, videoTime;
		/// <summary>
		/// 新视频名称标签
		/// </summary>
		private Text txt_FromRoleNmae;
		//0 关闭所有
		//1 上传中
		//2 上传失败
		//3 未读
		//4 是否选中
		private enum PhotoInfoState
		{ CloseAll, UpLoad, UpLoadFaild, Unread, IsPitchOn };

		//1 区分正式环境下Vr模式和平面模式的选中情况
		private Toggle Toggle_State_isPitchOn;//多选item内部的选中图片和selected,用这个判定
											  //2 定义预览时 遮罩画面的Root节点
		private GameObject Root_LoadMask;

        private bool isAddText = false;

        private const string CLICK = "Click";

        public override bool OnUIEventListener(string EventType, GameObject go) { 

            if (EventType == CLICK)
            {
                // A click opens the preview only when the tile is not in multi-select; in
                // multi-select the click toggles selection instead.
                if (!Root_State_IsPitchOn.gameObject.activeSelf && !Toggle_State_isPitchOn.isOn)
                {
                    PhotoAlbumClass.OpenPreview(ThisClass, IsShare);
                }
            }
            return base.OnUIEventListener(EventType, go);
        }

		/// <summary>
		/// 预加载当前的数据
		/// </summary>
		/// <param name="data"></param>
		public void InitSet(PhotoFileCache data) {

			//调用组件初始化函数
            InitComponent(data);

            //设置为关闭所有状态
            OpenAssginState(PhotoInfoState.CloseAll, 0F);
			// The mask stays on until the thumbnail callback arrives, so an empty tile never shows
			// a blank picture.
			Root_LoadMask.SetActive(true);
			//注册反馈函数
			Record_PhotoData.SetThumbImg(SetMaterialType);
            // Naming the object after the data code makes each tile findable by code in the
            // hierarchy.
            BaseMono.gameObject.name = data.code;

		}


		/// <summary>
		///  关闭或者打开Mask图片;
		/// </summary>
		/// <param name="isOpen"></param>
		private void IsOpenMaskPicture(bool isOpen) {
			Root_LoadMask.SetActive(isOpen);
		}
		/// <summary>
		///  根据类型设置材质类型;
		/// </summary>
		/// <param name="obj"></param>
		private void SetMaterialType(Texture2D obj)
        {
            //关闭图片层上的遮罩;
            UnityEngine.Debug.Log("[PhotoInfo][SetMaterialType]设置缩略图");
            if (img_Picture != null)
            {
                img_Picture.gameObject.SetActive(true);
                Root_LoadMask.SetActive(false);
                switch (Record_PhotoData.type)
                {
                    case MaterialType.PHOTO:
                        txt_VideoTime.gameObject.SetActive(false);
                        img_Picture.texture = obj;
                        UnityEngine.Debug.Log("[PhotoInfo][SetMaterialType]设置缩略图,photo");
                        break;
                    case MaterialType.VIDEO:
                        txt_VideoTime.gameObject.SetActive(true);
                        img_Picture.texture = obj;
                        UnityEngine.Debug.Log("[PhotoInfo][SetMaterialType]设置缩略图,video");
                        break;
                    default:
                        txt_VideoTime.gameObject.SetActive(false);
                        img_Picture.texture = obj;
                        UnityEngine.Debug.Log("[PhotoInfo][SetMaterialType]设置缩略图,other");
                        break;
                }
            }
			else {
				Debug.Log("设置缩略图是为null");
			}
        }

		#region ItemBase
		public override void SetData(ZData data) {
			InitSet(data as PhotoFileCache);
		}

		/// <summary>
		/// 设置是否选中 true : 选中  false : 取消选中
		/// </summary>
		/// <param name="selected"></param>
		public override void SetSelected(bool selected) {
			base.SetSelected(selected);
			isAddText = selected;
			// The counter on the album is changed only while the selection root is visible, so
			// selecting outside multi-select leaves the count alone.
			if (Root_State_IsPitchOn.gameObject.activeSelf) {
				//平面模式,直接这样操作
				//VR模式下,采用设计方案的实现方法.
				if (selected) {
					PhotoAlbumClass.SetVRSelectTips (1);
				} else {
					PhotoAlbumClass.SetVRSelectTips (-1);
				}
				Toggle_State_isPitchOn.isOn = selected;
			}
		}

		public override void SetIndex(int index)
		{
		}

		/// <summary>
		/// 设置是否为多选状态
		/// </summary>
		/// <param name="isOpen"></param>
		public void SetOpenMultiple(bool isOpen) {
			isMultiOpen = isOpen;
			OpenAssginState(PhotoInfoState.CloseAll, 0F);

			//关闭后需要将其选中状态置为否
			if (!isOpen) {
				OpenAssginState(PhotoInfoState.CloseAll, 0F);
				Toggle_State_isPitchOn.isOn = isOpen;
				selected = isOpen;
			} else {
				//isPitchOn状态
				OpenAssginState(PhotoInfoState.IsPitchOn, 0F);
			}
		}

		public void Delete() {

			//如果删除图片的时候,已经存在选择状态,将选中状态imgText直接移除掉.
			if (isAddText) {
				PhotoAlbumClass.SetVRSelectTips(-1);
			}
			// The log prints only the upload flag before the cache entry is deleted.
			Debug.Log(string.Format("[PhotoAlbum][UpdatePhoneList]删除数据 : {0}", Record_PhotoData.isUpload));
			PhotoDefine.DeletePhotoFileCache(Record_PhotoData, IsFriendShare);
		}

		public void Save() {
			Record_PhotoData.LocalFileMapping(true);
		}
		#endregion

		/// <summary>
		/// 打开对应状态
		/// </summary>
		/// <param name="state"></param>
		/// <param name="Rate"></param>
		/// <param name="IsUnRead"></param>
		private void OpenAssginState(PhotoInfoState state , float Rate , bool IsUnRead = false)
        {
			//关闭所有状态 ,就相当于预加载时的默认状态
			if (state == PhotoInfoState.CloseAll) {
				Root_State.SetActive(false);
				Root_State_UpLoad.SetActive(false);
				progress_UpLoadRate.fillAmount = 0f;
				Root_State_RefreshAndDelete.SetActive(false);
				Root_State_unRead.SetActive(false);
				Toggle_State_isPitchOn.gameObject.SetActive(false);
			} else if(!Root_State.activeInHierarchy){
				Root_State.SetActive(true);
			}
			//打开特定状态
			switch (state) {
				case PhotoInfoState.UpLoad:
					Root_State_UpLoad.SetActive(true);
					progress_UpLoadRate.fillAmount = Rate;
					break;
				case PhotoInfoState.UpLoadFaild:
                    Root_State_RefreshAndDelete.SetActive(true);
					break;
				case PhotoInfoState.Unread:
					Root_State_unRead.SetActive(true);
					icon_UnRead.SetActive(IsUnRead);
					break;
				// The Toggle object is hidden by CloseAll but never shown again here; only its
				// parent root is turned on.
				case PhotoInfoState.IsPitchOn:
					Root_State_IsPitchOn.SetActive(true);
					break;
			}
        }
		/// <summary>
		/// 视频数据初始化设置;
		/// </summary>
		/// <param name="data"></param>
		private void InitComponent(PhotoFileCache data) {
			// ThisClass is the XR component on this object, passed to the album so the preview can
			// identify the tile.
			ThisObj = BaseMono.gameObject;
			ThisClass = BaseMono.gameObject.GetXRComponent<PhotoInfo>();
			//装载数据
			Record_PhotoData = data;
			//初始化
			if(DllMain.curPlatform == PlatformPath.VR)
				Root_VR_HoverPitchOn = BaseMono.ExtralDatas[7].parama.gameObject;
			//图片组件
			img_Picture = BaseMono.ExtralDatas[0].parama.gameObject.GetComponent<RawImage>();
			txt_VideoTime = img_Picture.GetComponentInChildren<Text>();

            //其他状态
            Root_State = BaseMono.ExtralDatas[1].parama.gameObject;
			Root_State_UpLoad = BaseMono.ExtralDatas[2].parama.gameObject;
			progress_UpLoadRate = Root_State_UpLoad.transform.Find("bg_progress/slider_progress").GetComponent<Image>();
			Root_State_RefreshAndDelete = BaseMono.ExtralDatas[3].parama.gameObject;
			Root_State_unRead = BaseMono.ExtralDatas[4].parama.gameObject;
			icon_UnRead = Root_State_unRead.transform.Find("icon_newPhoto").gameObject;
			txt_FromRoleNmae = Root_State_unRead.transform.Find("txt_newShareName").GetComponent<Text>();
			Root_State_IsPitchOn = BaseMono.ExtralDatas[5].parama.gameObject;
			Toggle_State_isPitchOn = Root_State_IsPitchOn.GetComponent<Toggle>();
			Toggle_State_isPitchOn.isOn = false;
			//3 Mask层
			Root_LoadMask = BaseMono.ExtralDatas[6].parama.gameObject;
			// Video length is floored to whole seconds, with zero shown as one: 0.4 s gives
			// "00:01", 7.9 s gives "00:07", and 60 s or more is capped at "01:00".
			var videoTimeValue = Mathf.Floor((float)data.duration);
			var second = videoTimeValue == 0 ? 1:videoTimeValue;
			if (second >= 60)
			{
				txt_VideoTime.text = "01:00";
			}
			else
			{
				txt_VideoTime.text = "00:" + second.ToString().PadLeft(2, '0') ;
			}
		}

        public override void Update()
        {
            // Once SyncOver is set the tile stops polling; Init means nothing has started, so
            // nothing is drawn.
            if ((Record_PhotoData != null) && (Record_PhotoData.Status != PhotoItemStatus.Init) && (!SyncOver))
            {
                switch (Record_PhotoData.Status)
                {
                    case PhotoItemStatus.Uploading:
                        {
                            OpenAssginState(PhotoInfoState.UpLoad, Record_PhotoData.upload);
                            break;
                        }
                    case PhotoItemStatus.UploadOver:
                        {
                            // UploadOver makes the finish handling run once, not every frame; for
                            // a tile in multi-select it re-enters multi-select so the selection
                            // overlay comes back.
                            if (UploadOver)
                            {
                                return;
                            }
                            UploadOver = true;
                            if (isMultiOpen)
                            {
                                SetOpenMultiple(isMultiOpen);
                            }
                            else
                            {
                                OpenAssginState(PhotoInfoState.CloseAll, 0);
                            }
                            break;
                        }
                    case PhotoItemStatus.UploadError:
                        {
                            // CloseAll first clears any upload progress so only the retry and
                            // delete overlay stays.
                            OpenAssginState(PhotoInfoState.CloseAll, 0);
                            OpenAssginState(PhotoInfoState.UpLoadFaild, 0);
                            break;
                        }
                    case PhotoItemStatus.SyncOver:
                        {
                            OpenAssginState(PhotoInfoState.CloseAll, 0);
                            // A synced item also drops the loading mask, even if no thumbnail
                            // callback has arrived.
                            IsOpenMaskPicture(false);
                            SyncOver = true;
                            break;
                        }
                }
            }
        }

		public bool SyncOver = false;
		public bool UploadOver = false;
	}
}
