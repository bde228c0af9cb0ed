/*
 * Represents one album entry that may be a local file, a cloud record (UserMaterial), or both. It
 * tracks transfer state in the upload and dowload progress floats plus matching flags, from which
 * Status and the other read-only properties are computed. Texture and path requests return cached
 * values at once when they can; otherwise they queue PhotoDefine tasks or start an upload and park
 * the caller's callback in a field. UploadRespones, UploadCallBack, DownloadRespones and
 * MaterialDetailRespones are the completion points that fill in the cloud record or detail and
 * fire those parked callbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Baidu.VR;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Zion.Internal.Message;
using Hotfix.Standard.Core;
using UnityEngine;

namespace Hotfix.Standard
{
    public class PhotoFileCache : ZData
    {
        // 基础信息
        public KeyValuePair<string, string> syncName;
        // 文件信息
        public FileInfo fileInfo;
        // 媒体类型
        public MaterialType type;
        /// <summary>
        /// Explicit location text, preferred by GetCurtendPosition over the fetched detail's
        /// location.
        /// </summary>
        public string fileCurtendPos;
        /// <summary>
        /// Set only by the constructor that takes a bare UserMaterial.
        /// </summary>
        public long duration;
        // 是否已上传
        public bool isUpload;

        // 是否已经触发上传
        public bool alreadyTriggerUpload;
        // 是否已下载
        public bool isDowload;
        // 上传信息
        public float upload = -1f;
        // 下载信息
        public float dowload = -1f;
        // 用户文件信息(云端创建)
        public UserMaterial userMaterial;
        /// <summary>
        /// Set by a failed UploadRespones and cleared by a successful one.
        /// </summary>
        public bool isUploadError;

        /// <summary>
        /// Filled by MaterialDetailRespones; once it is set, GetDetail answers without another
        /// request.
        /// </summary>
        public UserMaterialDetail materialDetail;

        public Texture2D ThumbMaterial { get => thumbMaterial; set => thumbMaterial = value; }

        public string GetShareName { get {
                return shareName;
            } }

        public Texture2D MasterMaterial { get => masterMaterial; set => masterMaterial = value; }

        /// <summary>
        /// Cloud first: material_id if a record exists, else the local file name, else an empty
        /// string. A local IMG_1.jpg reads "IMG_1.jpg" until a successful upload attaches a record,
        /// then it reads the new material_id.
        /// </summary>
        public string code
        {
            get
            {
                if (userMaterial != null)
                {
                    return userMaterial.material_id;
                }
                if (fileInfo != null)
                {
                    return fileInfo.Name;
                }
                return "";
            }
        }

        /// <summary>
        /// Returns fileCurtendPos when non-empty, else the detail's location, else an empty string.
        /// </summary>
        public string GetCurtendPosition()
        {
            if (!string.IsNullOrEmpty(fileCurtendPos))
            {
                return fileCurtendPos;
            }
            if (materialDetail != null)
            {
                return materialDetail.location;
            }
            return "";
        }

        /// <summary>
        /// The cloud time wins: the Unix epoch is converted to local time and created_time is added
        /// as milliseconds, so 90000 gives 90 seconds past the local epoch. Without a record the
        /// file's creation time is used, and with neither the result is DateTime's default value.
        /// </summary>
        public DateTime GetCurtendTime()
        {
            if (userMaterial != null)
            {
                DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
                return dtStart.AddMilliseconds(userMaterial.created_time);
            }
            if (fileInfo != null)
            {
                return fileInfo.CreationTime;
            }
            return new DateTime();
        }

        /// <summary>
        /// True when a local file exists and is either marked uploaded or already paired with a
        /// cloud record; a cloud-only entry never passes.
        /// </summary>
        public bool IsSync
        {
            get
            {
                if (fileInfo != null && isUpload)
                {
                    return true;
                }
                if (fileInfo != null && userMaterial != null)
                {
                    return true;
                }
                return false;
            }
        }

        // 目录下播放
        public string PlayPath
        {
            get
            {
                string pp = "";
                if (DllMain.curPlatform != 4)
                {
                    pp = "file://";
                }
                if (fileInfo != null)
                {
                    pp += fileInfo.FullName;
                }
                else if (userMaterial != null)
                {
                    pp = userMaterial.play_url;
                }
                return pp;
            }
        }

        // 是否等待上传
        public bool IsWaitUpload
        {
            get
            {
                // upload starts at -1, so a fresh local entry is waiting; CloudFileMapping sets it
                // to 0.01 and so takes the entry out of this state.
                if (isUpload == false && upload < 0f)
                {
                    return true;
                }
                return false;
            }
        }

        // 是否正在上传
        public bool IsUploading
        {
            get
            {
                // Needs isUpload set and progress strictly between 0 and 0.99; a value from 0.99
                // to 0.999 matches neither this nor IsUploadingOver.
                if (isUpload && upload > 0f && upload < 0.99f)
                {
                    return true;
                }
                return false;
            }
        }

        // 上传是否已完成
        public bool IsUploadingOver
        {
            get
            {
                // The 1f written on success or by the cloud constructors passes this threshold.
                if (isUpload && upload > 0.999f)
                {
                    return true;
                }
                return false;
            }
        }

        // 是否正在下载
        public bool IsDowloading
        {
            get
            {
                // LocalFileMapping sets 0.01 for cloud entries, which counts as downloading until
                // dowload reaches 1 or isDowload is set.
                if (!isDowload && dowload > 0f && dowload < 1f)
                {
                    return true;
                }
                return false;
            }
        }

        // 状态
        public PhotoItemStatus Status
        {
            get
            {
                // The first match wins: uploading, upload over, upload error, sync over, none. An
                // entry built from a local file plus a cloud record has upload 1 and isUpload
                // true, so it reports UploadOver before the SyncOver test is reached.
                if (IsUploading)
                {
                    return PhotoItemStatus.Uploading;
                }
                if (IsUploadingOver)
                {
                    return PhotoItemStatus.UploadOver;
                }
                if (isUploadError)
                {
                    return PhotoItemStatus.UploadError;
                }
                if (isDowload == true && isUpload == true)
                {
                    return PhotoItemStatus.SyncOver;
                }
                return PhotoItemStatus.None;
            }
        }

        /// <summary>
        /// Used by Clone; leaves both progress values at -1 and every reference null.
        /// </summary>
        public PhotoFileCache()
        {
        }

        // 本地文件
        public PhotoFileCache(FileInfo fileInfo)
        {
            // A local entry counts as fully downloaded while upload stays -1, so it is waiting to
            // upload; the media type comes from the file extension.
            this.fileInfo = fileInfo;
            this.type = PhotoDefine.Check(fileInfo.Extension);
            this.isDowload = true;
            this.dowload = 1f;
        }

        public PhotoFileCache(FileInfo fileInfo, MaterialType type)
        {
            this.fileInfo = fileInfo;
            this.type = type;
            this.isDowload = true;
            this.dowload = 1f;
        }

        public PhotoFileCache(FileInfo fileInfo, MaterialType type, Texture2D thumbMaterial)
        {
            this.fileInfo = fileInfo;
            this.type = type;
            this.isDowload = true;
            this.dowload = 1f;
            this.thumbMaterial = thumbMaterial;
        }


        // 云端树
        public PhotoFileCache(UserMaterial material)
        {
            // A cloud entry counts as fully uploaded but not downloaded, and its media type is
            // cast from the record's numeric material_type.
            this.userMaterial = material;
            this.type = (MaterialType)material.material_type;
            this.isDowload = false;
            this.isUpload = true;
            this.upload = 1f;
            this.duration = material.duration;
        }

        // 活动分享
        public PhotoFileCache(UserMaterial material, MaterialType type, string code)
        {
            this.userMaterial = material;
            // The type comes from the argument instead of the record, and duration is left at 0.
            this.type = type;
            this.isDowload = false;
            this.isUpload = true;
            this.upload = 1f;
        }

        // 拍照
        public PhotoFileCache(FileInfo fileInfo, MaterialType type, System.Object data)
        {
            this.fileInfo = fileInfo;
            this.type = type;
            this.isDowload = true;
            this.isUpload = false;
            this.dowload = 1f;
            // data must be a Texture2D or null, or the cast throws; as the master texture it lets
            // SetThumbImg and GetArtwork answer at once.
            this.masterMaterial = (Texture2D)data;
        }

        // 本地文件+云端文件
        public PhotoFileCache(FileInfo fileInfo, UserMaterial material)
        {
            this.fileInfo = fileInfo;
            this.userMaterial = material;
            this.isDowload = true;
            this.isUpload = true;
            this.upload = 1f;
            this.dowload = 1f;
            // The type is read from the record, so material must not be null here.
            this.type = (MaterialType)material.material_type;
        }

        // 上传中
        public void UploadIng(float progress)
        {
            // Stored as given with no clamping; IsUploading and IsUploadingOver compare this value
            // with their fixed thresholds.
            this.upload = progress;
        }

        private bool isShare;
        private string shareName;
        public Texture2D thumbMaterial;
        public Texture2D masterMaterial;
        /// <summary>
        /// Parked callbacks: uploadcallback waits for UploadCallBack, sharePathback for a
        /// successful UploadRespones, localSharePathback for DownloadRespones; each is cleared
        /// after it fires.
        /// </summary>
        Action<Texture2D> uploadcallback;
        Action<string> sharePathback;
        Action<string> localSharePathback;
        /// <summary>
        /// Not cleared after firing; the next GetDetail on a cloud-only entry overwrites it.
        /// </summary>
        private Action<PhotoFileCache> photoDetailback;

        // 上传后的回调
        public void UploadRespones(int code, System.Object o)
        {
            Debug.Log("[Zion][PhotoDefine][UploadRespones]code:" + code);
            // Code 0 means success, and the object must then be a UserMaterial or the casts below
            // throw.
            if (code == 0)
            {
                // The entry leaves the local store before the cloud record is attached.
                PhotoAlbumLocalStore.shared.Remove(this);
                // Only the id, list image URL and play URL are copied; thumb_img_url and the other
                // fields stay unset until UploadCallBack swaps in the full record from the
                // material list.
                UserMaterial temp = new UserMaterial();
                temp.material_id = ((UserMaterial)o).material_id;
                temp.list_img_url = ((UserMaterial)o).list_img_url;
                temp.play_url = ((UserMaterial)o).play_url;
                this.userMaterial = temp;
                upload = 1f;
                isUpload = true;
                Debug.Log("[Zion][PhotoFileCache][UploadRespones]上传成功 ");
                Debug.Log("上传完成 : list_img_url " + temp.list_img_url);
                isUploadError = false;
                // A tile waiting on a local video's thumbnail gets it from the synced record.
                if (uploadcallback != null) PhotoDefine.GetMaterialList(type, 1, 0, UploadCallBack);
                // Fires after the new record is in place, so ShareDowloadPath now yields the list
                // image URL for photos or play_url for videos.
                if (sharePathback != null)
                {
                    sharePathback(ShareDowloadPath);
                    sharePathback = null;
                }
            }
            else
            {
                // On failure the cloud record and pending callbacks are kept. Status reports
                // UploadError unless an upload state applies.
                isUploadError = true;
                Debug.Log("[Zion][PhotoFileCache][UploadRespones]文件上传失败!code:" + code);
            }
        }


        /// <summary>
        /// 手动同步
        /// </summary>
        void UploadCallBack(int code, System.Object data)
        {
            // Finds the entry's material_id in the returned list, replaces the partial record with
            // the full one and hands the parked thumbnail callback to SetThumbImg, which now takes
            // the cloud branch. A cast failure or a null record is caught and logged, and the
            // callback stays parked.
            try
            {
                UserMaterialListResponse response = (UserMaterialListResponse)data;
                UserMaterialList list = response.data;
                if (list != null && list.list != null)
                {
                    foreach (UserMaterial iter in list.list)
                    {
                        if (iter.material_id == userMaterial.material_id)
                        {
                            SetUserMaterial(iter);
                            upload = 1f;
                            isUpload = true;
                            if (uploadcallback != null)
                            {
                                // download
                                SetThumbImg(uploadcallback);
                                uploadcallback = null;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(" UploadCallBack Error , Message :" + e);
            }
        }

        public void DownloadRespones()
        {
            // Fires the parked local-path callback only if fileInfo is set by the time this runs;
            // otherwise the callback stays parked.
            if (fileInfo != null)
            {
                if (localSharePathback != null)
                {
                    localSharePathback(fileInfo.FullName);
                    localSharePathback = null;
                }
            }
        }


        public void SetUserMaterial(UserMaterial material)
        {
            // Replaces the record reference only; progress values and flags are left as they are.
            this.userMaterial = material;
        }

        // 下载ThumbMaterial
        public void SetThumbImg(Action<Texture2D> callback)
        {
            Debug.Log("[Zion][PhotoFileCache][SetThumbImg]start");
            // Asks for an upload when there is no record and none was triggered; CloudFileMapping
            // still also requires a local file that is waiting to upload.
            if (userMaterial == null && this.alreadyTriggerUpload == false)
            {
                CloudFileMapping();
            }
            // Cached textures answer at once, the master one preferred and copied into
            // thumbMaterial. Unity's Object truth test treats a destroyed texture as absent.
            if (masterMaterial)
            {
                thumbMaterial = masterMaterial;
                callback(masterMaterial);
                Debug.Log("[Zion][PhotoFileCache][SetThumbImg]masterMaterial");
                return;
            }
            else if (thumbMaterial)
            {
                callback(thumbMaterial);
                Debug.Log("[Zion][PhotoFileCache][SetThumbImg]thumbMaterial");
                return;
            }
            string path = "";
            // 云端文件
            if (userMaterial != null)
            {
                // Both branches prefer thumb_img_url and fall back to list_img_url; if both are
                // empty the task is still queued with an empty path.
                if (type == MaterialType.VIDEO)
                {//列表视频
                    if (!string.IsNullOrEmpty(userMaterial.thumb_img_url))
                    {
                        path = userMaterial.thumb_img_url;
                    }
                    else if (!string.IsNullOrEmpty(userMaterial.list_img_url))
                    {
                        path = userMaterial.list_img_url;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(userMaterial.thumb_img_url))
                    {
                        path = userMaterial.thumb_img_url;
                    }
                    else if (!string.IsNullOrEmpty(userMaterial.list_img_url))
                    {
                        path = userMaterial.list_img_url;
                    }
                }
                var tasks = PhotoDefine.DownLoadThumbMaterial(path, this, callback);

                CoroutineTaskQueue.Instance.Add(tasks);

            }
            // 本地文件
            else if (fileInfo != null)
            {
                // A local video's callback is parked and an upload starts. path stays empty, so no
                // task is queued, and the thumbnail arrives through UploadRespones,
                // GetMaterialList, UploadCallBack and a second SetThumbImg on the cloud branch.
                if (type == MaterialType.VIDEO)
                {
                    uploadcallback = callback;
                    if (!isShare)
                    {
                        PhotoDefine.PhotoFileCacheUpload(this);
                    }
                }
                else
                {
                    // A local photo is loaded straight from its file path.
                    path = fileInfo.FullName;
                }
                if (!string.IsNullOrEmpty(path))
                {
                    CoroutineTaskQueue.Instance.Add(PhotoDefine.DownLoadThumbMaterial(path, this, callback));
                }
            }
        }

        // 原始文件
        public string SharePath
        {
            get
            {
                return ShareDowloadPath;
            }
        }

        // 分享下载路径
        public string ShareDowloadPath
        {
            get
            {
                string sharePath = "";
                // Photos share the list image URL and videos the play URL; without a record, or
                // for other types, the path is empty.
                if (type == MaterialType.PHOTO)
                {
                    if (this.userMaterial != null)
                    {
                        sharePath = this.userMaterial.list_img_url;
                    }
                }
                else if (type == MaterialType.VIDEO)
                {
                    //视频要下载完整视频用于分享
                    if (this.userMaterial != null)
                    {
                        sharePath = this.userMaterial.play_url;
                    }
                }
                return sharePath;
            }
        }

        /// <summary>
        /// 获取本地的地址
        /// </summary>
        /// <param name="callback"></param>
        public void GetLocalSharePath(Action<string> callback)
        {
            // The callback runs at once with the local path. Without a local file it is stored in
            // localSharePathback, so the finished download reports the local path.
            if (fileInfo != null)
            {
                callback(fileInfo.FullName);
            }
            else
            {
                this.localSharePathback = callback;
            }
            // Runs in both cases with saveToAlbum false, starting the head-picture download from
            // the local file or the cloud URL.
            this.LocalFileMapping(false);
        }

        public void GetSharePath(Action<string> callback)
        {
            // With a cloud record, a photo answers with list_img_url and a video with play_url.
            // Otherwise, if not yet uploaded, the callback is parked for UploadRespones and an
            // upload is requested; if an upload is already under way, CloudFileMapping does
            // nothing and the callback waits on that upload. With no record but isUpload set, the
            // callback is not called here.
            if (type == MaterialType.PHOTO)
            {
                if (this.userMaterial != null)
                {
                    callback(this.userMaterial.list_img_url);
                }
                else if (!this.isUpload)
                {
                    // 图片未上传 -> 先上传
                    this.sharePathback = callback;
                    CloudFileMapping();
                }
            }
            else if (type == MaterialType.VIDEO)
            {
                if (this.userMaterial != null)
                {
                    //视频要下载完整视频用于分享
                    callback(this.userMaterial.play_url);
                }
                else if (!this.isUpload)
                {
                    // 视频未上传 -> 先上传
                    this.sharePathback = callback;
                    CloudFileMapping();
                }
            }
        }
        /// <summary>
        /// 获取原画
        /// </summary>
        /// <param name="callback"></param>
        public void GetArtwork(Action<Texture2D> callback)
        {
            Debug.Log("[Zion][PhotoFileCache][GetArtwork]start");
            if (masterMaterial)
            {
                thumbMaterial = masterMaterial;
                callback(masterMaterial);
                Debug.Log("[Zion][PhotoFileCache][GetArtwork]masterMaterial");
                return;
            }
            else if (thumbMaterial)
            {
                callback(thumbMaterial);
                Debug.Log("[Zion][PhotoFileCache][GetArtwork]thumbMaterial");
                return;
            }
            // 云端文件
            if (userMaterial != null)
            {
                string path = "";
                // Photos take list_img_url, falling back to shared_img_url; for other types path
                // stays empty and the task is still queued.
                if (type == MaterialType.PHOTO)
                {
                    // 小图片
                    if (!string.IsNullOrEmpty(userMaterial.list_img_url))
                    {
                        path = userMaterial.list_img_url;
                    }
                    else if (!string.IsNullOrEmpty(userMaterial.shared_img_url))
                    {
                        path = userMaterial.shared_img_url;
                    }
                }
                else
                {
                    Debug.Log("非Photo类型没有原图");
                }
                CoroutineTaskQueue.Instance.Add(PhotoDefine.DownLoadMasterMaterial(path, this, callback));
            }
            // 本地文件
            else if (fileInfo != null)
            {
                string path = "";
                // As in SetThumbImg, a local video's callback goes into uploadcallback, so after
                // the upload it receives what SetThumbImg delivers rather than a master image.
                if (type == MaterialType.VIDEO)
                {
                    uploadcallback = callback;
                    if (!isShare)
                    {
                        PhotoDefine.PhotoFileCacheUpload(this);
                    }
                }
                else
                {
                    path = fileInfo.FullName;
                }
                if (!string.IsNullOrEmpty(path))
                {
                    CoroutineTaskQueue.Instance.Add(PhotoDefine.DownLoadMasterMaterial(path, this, callback));
                }
            }
        }

        // 本地文件
        public void LocalFileMapping(bool saveToAlbum = true)
        {
            if (fileInfo != null)
            {
                string path = fileInfo.FullName;
                if (!path.Contains("file://"))
                {
                    path = "file://" + path;
                }
                // saveToAlbum is honoured only on Android and iOS; other platforms always pass
                // false.
                if (
                    DllMain.curPlatform == PlatformPath.ANDROID
                    ||
                    DllMain.curPlatform == PlatformPath.IOS
                )
                {
                    Singleton2<CoroutineZion>.Instance.StartCoroutine(
                        PhotoDefine.DownLoadHeadPicture(this, path, saveToAlbum));
                }
                else
                {
                    Singleton2<CoroutineZion>.Instance.StartCoroutine(
                        PhotoDefine.DownLoadHeadPicture(this, path, false));
                }
            }
            else if (userMaterial != null)
            {
                // Marks the download as started so IsDowloading reports true; this is set even
                // when the URL below is null and nothing starts.
                dowload = 0.01f;
                if (type == MaterialType.PHOTO)
                {
                    if (userMaterial.list_img_url != null)
                    {
                        if (
                            DllMain.curPlatform == PlatformPath.ANDROID
                            ||
                            DllMain.curPlatform == PlatformPath.IOS
                        )
                        {
                            Singleton2<CoroutineZion>.Instance.StartCoroutine(
                                PhotoDefine.DownLoadHeadPicture(this, userMaterial.list_img_url, saveToAlbum));
                        }
                        else
                        {
                            Singleton2<CoroutineZion>.Instance.StartCoroutine(
                                PhotoDefine.DownLoadHeadPicture(this, userMaterial.list_img_url, false));
                        }
                    }
                }
                else if (type == MaterialType.VIDEO)
                {
                    if (userMaterial.play_url != null)
                    {
                        if (
                            DllMain.curPlatform == PlatformPath.ANDROID
                            ||
                            DllMain.curPlatform == PlatformPath.IOS
                        )
                        {
                            Singleton2<CoroutineZion>.Instance.StartCoroutine(
                                PhotoDefine.DownLoadHeadPicture(this, userMaterial.play_url, saveToAlbum));
                        }
                        else
                        {
                            Singleton2<CoroutineZion>.Instance.StartCoroutine(
                                PhotoDefine.DownLoadHeadPicture(this, userMaterial.play_url, false));
                        }
                    }
                }
            }
        }

        public void CloudFileMapping()
        {
            Debug.Log("[Zion][PhotoDefine][CloudFileMapping]");
            // Only a local entry with no cloud record that is still waiting starts an upload.
            if (fileInfo != null && userMaterial == null && IsWaitUpload)
            {
                // Setting 0.01 before starting makes IsWaitUpload false, so a second call before
                // the response arrives does nothing.
                this.upload = 0.01f;
                Singleton2<CoroutineZion>.Instance.StartCoroutine(PhotoDefine.PhotoFileCacheUploadSync(this));
            }
        }

        public PhotoFileCache Clone()
        {
            // Copies only the listed fields, with FileInfo, UserMaterial and textures shared by
            // reference. duration, materialDetail, the error and trigger flags, the location text
            // and every parked callback are not carried over.
            return new PhotoFileCache()
            {
                syncName = this.syncName,
                fileInfo = this.fileInfo,
                type = this.type,
                isUpload = this.isUpload,
                upload = this.upload,
                isDowload = this.isDowload,
                dowload = this.dowload,
                userMaterial = this.userMaterial,
                thumbMaterial = this.thumbMaterial,
                masterMaterial = this.masterMaterial,
            };
        }

        public void GetDetail(Action<PhotoFileCache> action)
        {
            // Answers at once when detail is cached or the entry is local; a cloud-only entry
            // parks the action and requests detail by material_id. With neither, the action is
            // never called.
            if (materialDetail != null)
            {
                action(this);
            }
            else if (fileInfo != null)
            {
                action(this);
            }
            else if (userMaterial != null)
            {
                photoDetailback = action;
                PhotoDefine.GetMaterialDetail(userMaterial.material_id, MaterialDetailRespones);
            }
        }

        private void MaterialDetailRespones(int code, object o)
        {
            // On failure only a log line is written, and the parked action is not called.
            if (code == 0)
            {
                materialDetail = (UserMaterialDetail)o;
                photoDetailback?.Invoke(this);
            }
            else
            {
                Debug.LogError(this.code + " upload error ,message ");
            }
        }
    }

    /// <summary>
    /// Cache of local-to-cloud folder pairs with an update time; both lists stay null until
    /// assigned.
    /// </summary>
    public class PhotoAssociatedList
    {
        // 缓存下本地文件夹和云端文件夹的关系
        public string updateTime;
        public List<PhotoAssociated> photoAssociateds;
        public List<PhotoAssociated> shareAssociateds;

        public PhotoAssociatedList()
        {

        }
    }

    public class PhotoAssociated
    {
        // 本地Floder , 云端Floder
        public string localFlodePath;
        public UserMaterial userMaterial;

        public PhotoAssociated()
        {

        }
    }
}
