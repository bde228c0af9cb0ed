/*
 * Pages through a user's own photo and video materials and through materials friends have shared,
 * by dispatching request messages through MessageDispatcher and turning each response into
 * PhotoFileCache entries that are handed to the static update delegates. Each of the two lists
 * keeps its own loading flag, has-more flag and server offset. A refresh sets the loading flag,
 * and the matching callback clears it after the data has been handed on. A first-page refresh has
 * to succeed before any "more" call can fetch anything. The same class also uploads, downloads,
 * saves and deletes material files, sends share and delete messages, and writes the share cache to
 * JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using com.ootii.Messages;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Zion.Internal.Message;
using Hotfix.Standard.UI.VoiceCall;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using Baidu.VR.Internal.DataAnalysis;

namespace Hotfix.Standard
{
    public static class PhotoDefine
    {
        /// <summary>
        /// Page size sent with every list request, both first pages and follow-up pages.
        /// </summary>
        private static int photoPageCount = 20;
        /// <summary>
        /// Starts false, so RefreshPhotoInfoMore only answers with an empty list until a response
        /// has reported has_next.
        /// </summary>
        private static bool hasMorePhoto = false;
        /// <summary>
        /// Taken as-is from the server's offset field and sent back with the next page request; it
        /// is never computed locally.
        /// </summary>
        private static int photoPageOffset = 0;
        /// <summary>
        /// Set just before a request for the user's own photos is dispatched and cleared in the
        /// callback, so refresh calls made while a request is pending return without sending
        /// anything.
        /// </summary>
        private static bool isLoadingPhoto = false;

        /// <summary>
        /// Friend-share counterpart of hasMorePhoto, updated only by the two friend-share data
        /// handlers.
        /// </summary>
        private static bool hasMoreFriendSharePhoto = false;
        /// <summary>
        /// Server offset for the next friend-share page, copied from the last response that carried
        /// data.
        /// </summary>
        private static int friendSharePhotoPageOffset = 0;
        /// <summary>
        /// Loading guard for friend-share requests, checked by RefreshFriendShareInfo and
        /// RefreshFriendSharePhotoInfoMore.
        /// </summary>
        private static bool isLoadingFriendSharePhoto = false;

        /// <summary>
        /// Source list for GetShareCacheJson; null entries in it are skipped when serialising.
        /// </summary>
        public static List<PhotoFileCache> PhotoShareCaches = new List<PhotoFileCache>();
        /// <summary>
        /// Receives the full own-photo list after a first-page load: the local store's items plus
        /// the fetched page.
        /// </summary>
        public static System.Action<List<PhotoFileCache>> OnPhotoDataUpdateCallback;
        /// <summary>
        /// Receives only the newly fetched page, or an empty list when there is no next page or the
        /// request failed.
        /// </summary>
        public static System.Action<List<PhotoFileCache>> OnPhotoMoreDataUpdateCallback;
        /// <summary>
        /// Receives only the remote first page of friend-shared items, or an empty list when the
        /// request failed.
        /// </summary>
        public static System.Action<List<PhotoFileCache>> OnFriendSharePhotoDataUpdateCallback;
        /// <summary>
        /// Receives one further friend-share page, or an empty list when there is nothing more or
        /// an error occurred.
        /// </summary>
        public static System.Action<List<PhotoFileCache>> OnFriendSharePhotoMoreDataUpdateCallback;

        #region 上传

        /// <summary>
        /// Requests page one (offset 0) of the user's materials; the result flows through
        /// PhotoInfoCallback into PhotoDataInit and then to OnPhotoDataUpdateCallback.
        /// </summary>
        public static void RefreshPhotoInfo()
        {
            Debug.Log("[Zion][PhotoDefine][RefreshPhotoInfo]开始加载照片数据");
            if (isLoadingPhoto)
            {
                Debug.Log("[Zion][PhotoDefine][RefreshPhotoInfo]isloading");
                return;
            }

            // Set before dispatching so that a second call made while waiting returns early.
            isLoadingPhoto = true;
            // default(MaterialType) is the enum's zero value; it is passed as the type filter for
            // every list request in this class.
            GetMaterialList(default(MaterialType), photoPageCount, 0, PhotoInfoCallback);
        }

        /// <summary>
        /// Requests page one of friend-shared materials; the result flows through
        /// FriendSharePhotoDataCallback into FriendSharePhotoDataInit.
        /// </summary>
        public static void RefreshFriendShareInfo()
        {
            Debug.Log("[Zion][PhotoDefine][RefreshFriendShareInfo]开始好友分享数据");
            if (isLoadingFriendSharePhoto)
            {
                Debug.Log("[Zion][PhotoDefine][RefreshFriendShareInfo]isloading");
                return;
            }

            isLoadingFriendSharePhoto = true;
            GetMaterialShareList(default(MaterialType), photoPageCount, 0, FriendSharePhotoDataCallback);
        }

        /// <summary>
        /// Sends the same first-page friend-share request as RefreshFriendShareInfo but neither
        /// checks nor sets isLoadingFriendSharePhoto, so it goes out even while another
        /// friend-share request is pending; its callback still clears the flag.
        /// </summary>
        public static void RefreshShareInfo()
        {
            Debug.Log("[Zion][PhotoDefine][RefreshShareInfo]开始好友分享数据");
            GetMaterialShareList(default(MaterialType), photoPageCount, 0, FriendSharePhotoDataCallback);
        }


        /// <summary>
        /// Fetches the next page of the user's own materials from the stored offset, provided a
        /// first page reported has_next.
        /// </summary>
        public static void RefreshPhotoInfoMore()
        {
            Debug.Log("[Zion][PhotoDefine][RefreshPhotoInfoMore]准备更多");
            if (isLoadingPhoto)
            {
                Debug.Log("[Zion][PhotoDefine][RefreshPhotoInfoMore]isloading");
                return;
            }

            // With no next page, listeners still get a reply right away, an empty list, so every
            // more-request is answered.
            if (hasMorePhoto)
            {
                Debug.Log("[Zion][PhotoDefine][RefreshPhotoInfoMore]加载更多照片");
                isLoadingPhoto = true;
                // photoPageOffset is the value the previous response returned, not the previous
                // offset plus the page size.
                GetMaterialList(default(MaterialType), photoPageCount, photoPageOffset, MorePhotoInfoCallback);
            }
            else
            {
                OnPhotoMoreDataUpdateCallback?.Invoke(new List<PhotoFileCache>());
            }
        }

        /// <summary>
        /// Friend-share version of RefreshPhotoInfoMore, using friendSharePhotoPageOffset and its
        /// own flags.
        /// </summary>
        public static void RefreshFriendSharePhotoInfoMore()
        {
            Debug.Log("[Zion][PhotoDefine][RefreshFriendSharePhotoInfoMore]准备更多");
            if (isLoadingFriendSharePhoto)
            {
                Debug.Log("[Zion][PhotoDefine][RefreshFriendSharePhotoInfoMore]isloading");
                return;
            }

            // hasMoreFriendSharePhoto is only true after a friend-share response with has_next
            // set.
            if (hasMoreFriendSharePhoto)
            {
                Debug.Log("[Zion][PhotoDefine][RefreshFriendSharePhotoInfoMore]加载更多照片");
                isLoadingFriendSharePhoto = true;
                GetMaterialShareList(default(MaterialType), photoPageCount, friendSharePhotoPageOffset, MoreFriendSharePhotoDataCallback);
            }
            else
            {
                // An empty list tells listeners that the end of the friend-share list has been
                // reached.
                OnFriendSharePhotoMoreDataUpdateCallback?.Invoke(new List<PhotoFileCache>());
            }
        }

        //图片
        static void PhotoInfoCallback(int code, object data)
        {
            // The data handler, and with it OnPhotoDataUpdateCallback, runs before the flag is
            // cleared, so a refresh started from inside that delegate is ignored as still loading.
            PhotoDataInit(code, data);
            isLoadingPhoto = false;
        }


        //图片
        static void MorePhotoInfoCallback(int code, object data)
        {
            // The flag is cleared only after OnPhotoMoreDataUpdateCallback has returned, so a
            // RefreshPhotoInfoMore called from within that delegate does nothing.
            PhotoMoreData(code, data);
            isLoadingPhoto = false;
        }


        static void FriendSharePhotoDataCallback(int code, object data)
        {
            // Same ordering as the own-photo callbacks: the handler's delegate runs while the
            // friend-share flag is still set.
            FriendSharePhotoDataInit(code, data);
            isLoadingFriendSharePhoto = false;
        }

        static void MoreFriendSharePhotoDataCallback(int code, object data)
        {
            // Clears the friend-share guard after the more-page delegate has run.
            FriendSharePhotoMoreData(code, data);
            isLoadingFriendSharePhoto = false;
        }

        /// <summary>
        /// Adds each remote item, wrapped in a new PhotoFileCache, to the list returned by
        /// PhotoAlbumLocalStore.shared.PhotoCaches and passes that list on, so listeners see local
        /// items followed by the fetched page.
        /// </summary>
        static void PhotoDataInit(int code, object data)
        {
            List<PhotoFileCache> downloadCache = PhotoAlbumLocalStore.shared.PhotoCaches;

            Debug.Log("[Zion][PhotoDefine][PhotoDataInit]Local count:" + downloadCache.Count);

            // Zero means success. On any other code the paging state stays as it was and the
            // delegate still fires with the local items alone.
            if (code == 0)
            {
                // The cast throws if data is not a UserMaterialListResponse, and a null data
                // throws at response.data.
                UserMaterialListResponse response = (UserMaterialListResponse) data;
                UserMaterialList remote = response.data;                
                // A missing data block counts as "no more pages", so later more-calls answer with
                // empty lists.
                hasMorePhoto = remote != null && remote.has_next;
                // The offset is only overwritten when the response has a data block; otherwise the
                // old value stays.
                if (remote != null)
                    photoPageOffset = remote.offset;

                if (remote != null && remote.list != null)
                {
                    Debug.Log("[Zion][PhotoDefine][PhotoDataInit]Remote count:" + remote.list.Length);

                    for (int i = 0; i < remote.list.Length; i++)
                    {
                        downloadCache.Add(new PhotoFileCache(remote.list[i]));
                    }
                }
            }

            Debug.Log("[Zion][PhotoDefine][PhotoDataInit]Final count:" + downloadCache.Count);
            OnPhotoDataUpdateCallback?.Invoke(downloadCache);
        }

        /// <summary>
        /// Builds a fresh list holding only the newly fetched page, so listeners append it
        /// themselves; every path invokes OnPhotoMoreDataUpdateCallback once.
        /// </summary>
        static void PhotoMoreData(int code, object data)
        {
            List<PhotoFileCache> downloadCache = new List<PhotoFileCache>();
            // On an error code neither hasMorePhoto nor the offset changes, so a later more-call
            // retries the same offset.
            if (code != 0)
            {
                Debug.Log("[Zion][PhotoDefine][PhotoMoreData]Remote Error code:" + code);
                OnPhotoMoreDataUpdateCallback?.Invoke(downloadCache);
                return;
            }

            UserMaterialListResponse response = (UserMaterialListResponse) data;
            UserMaterialList remote = response.data;
            // Updated before the list check, so a response with has_next but no list still
            // advances the paging state.
            hasMorePhoto = remote != null && remote.has_next;
            if (remote != null)
                photoPageOffset = remote.offset;

            // A null data block or null list still produces an empty-list callback rather than no
            // callback.
            if (remote == null || remote.list == null)
            {
                OnPhotoMoreDataUpdateCallback?.Invoke(downloadCache);
                return;
            }

            Debug.Log("[Zion][PhotoDefine][PhotoMoreData]Remote count:" + remote.list.Length);

            for (int i = 0; i < remote.list.Length; i++)
            {
                PhotoFileCache photoFileCache = new PhotoFileCache(remote.list[i]);
                downloadCache.Add(photoFileCache);
            }

            OnPhotoMoreDataUpdateCallback?.Invoke(downloadCache);
        }

        /// <summary>
        /// Unlike PhotoDataInit, this starts from an empty list with no local items, so listeners
        /// receive only server-side friend shares.
        /// </summary>
        static void FriendSharePhotoDataInit(int code, object data)
        {
            List<PhotoFileCache> downloadCache = new List<PhotoFileCache>();
            // On failure listeners get an empty list, and the friend-share paging state keeps its
            // earlier values.
            if (code != 0)
            {
                Debug.Log("[Zion][PhotoDefine][FriendSharePhotoDataInit]Remote Error code:" + code);
                OnFriendSharePhotoDataUpdateCallback?.Invoke(downloadCache);
                return;
            }

            UserMaterialListResponse response = (UserMaterialListResponse) data;
            UserMaterialList remote = response.data;
            // Recomputed on every first-page response, so a refresh resets the end-of-list state
            // from the server's answer.
            hasMoreFriendSharePhoto = remote != null && remote.has_next;
            if (remote != null)
                friendSharePhotoPageOffset = remote.offset;

            if (remote == null || remote.list == null)
            {
                OnFriendSharePhotoDataUpdateCallback?.Invoke(downloadCache);
                return;
            }

            Debug.Log("[Zion][PhotoDefine][FriendSharePhotoDataInit]Remote count:" + remote.list.Length);

            for (int i = 0; i < remote.list.Length; i++)
            {
                downloadCache.Add(new PhotoFileCache(remote.list[i]));
            }

            Debug.Log("[Zion][PhotoDefine][FriendSharePhotoDataInit]Final count:" + downloadCache.Count);
            OnFriendSharePhotoDataUpdateCallback?.Invoke(downloadCache);
        }

        /// <summary>
        /// Handles a follow-up friend-share page the same way PhotoMoreData does, with its own
        /// flags and delegate.
        /// </summary>
        static void FriendSharePhotoMoreData(int code, object data)
        {
            List<PhotoFileCache> downloadCache = new List<PhotoFileCache>();
            if (code != 0)
            {
                Debug.Log("[Zion][PhotoDefine][FriendSharePhotoMoreData]Remote Error code:" + code);
                OnFriendSharePhotoMoreDataUpdateCallback?.Invoke(downloadCache);
                return;
            }

            UserMaterialListResponse response = (UserMaterialListResponse) data;
            UserMaterialList remote = response.data;
            // The offset moves only when the server sent a data block, so the next call starts
            // where this page ended.
            hasMoreFriendSharePhoto = remote != null && remote.has_next;
            if (remote != null)
                friendSharePhotoPageOffset = remote.offset;

            if (remote == null || remote.list == null)
            {
                OnFriendSharePhotoMoreDataUpdateCallback?.Invoke(downloadCache);
                return;
            }

            Debug.Log("[Zion][PhotoDefine][FriendSharePhotoMoreData]Remote count:" + remote.list.Length);

            for (int i = 0; i < remote.list.Length; i++)
            {
                PhotoFileCache photoFileCache = new PhotoFileCache(remote.list[i]);
                downloadCache.Add(photoFileCache);
            }

            OnFriendSharePhotoMoreDataUpdateCallback?.Invoke(downloadCache);
        }
        

        #endregion




        /// <summary>
        /// Removes the item from the local store at once and leaves file and server deletion to a
        /// coroutine. A null item is ignored. isFriendShare selects which server delete message is
        /// sent.
        /// </summary>
        public static void DeletePhotoFileCache(PhotoFileCache cache, bool isFriendShare = false)
        {
            if (cache == null)
                return;
            // Unity runs a started coroutine up to its first yield immediately, so the local file
            // is deleted before the store entry is removed.
            CoroutineZion.Instance.StartCoroutine(DeletePhotoFileCacheSync(cache, isFriendShare));
            PhotoAlbumLocalStore.shared.Remove(cache);
        }

        static IEnumerator DeletePhotoFileCacheSync(PhotoFileCache cache, bool isFriendShare = false)
        {
            // Items without a local file skip straight to the server step.
            if (cache.fileInfo != null)
                cache.fileInfo.Delete();

            // Waits one frame before sending the server delete request.
            yield return 1;

            // Only items with a userMaterial get a server delete request; purely local items end
            // here.
            if (cache.userMaterial != null)
            {
                if (isFriendShare)
                {
                    // A failure is only logged; the item has already been dropped from the local
                    // store and its file deleted.
                    SendShareMaterialDelete(cache.userMaterial.material_id, (code, message) =>
                    {
                        if (code != 0)
                        {
                            Debug.LogError("[Zion][DeletePhotoFileCacheSync]Delete Friend Cloud Error , Message " +
                                           message);
                            return;
                        }
                    });
                }
                else
                {
                    SendMaterialDelete(cache.userMaterial.material_id, (code, message) =>
                    {
                        if (code != 0)
                        {
                            Debug.LogError("[Zion][DeletePhotoFileCacheSync]Delete Cloud Error , Message " +
                                           message);
                            return;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Matches by material_id alone. A cache without userMaterial never matches, and a null
        /// material throws once cache.userMaterial is set.
        /// </summary>
        public static bool CheckFit(UserMaterial material, PhotoFileCache cache)
        {
            if (cache.userMaterial != null && cache.userMaterial.material_id == material.material_id)
                return true;
            return false;
        }

        /// <summary>
        /// Wraps the file at path in a PhotoFileCache with type, duration, optional master texture
        /// and the current space name, calls CloudFileMapping, registers it in the local store and
        /// returns it. The FileInfo constructor does not require the file to exist, but it throws
        /// on a null or empty path.
        /// </summary>
        public static PhotoFileCache UploadFile(MaterialType materialType, byte[] data, string path,
            Texture2D masterTexture = null, long duration = 0)
        {
            Debug.Log("[Zion][PhotoDefine][UploadFile]path：" + path);
            FileInfo fileInfo = new FileInfo(path);
            if (fileInfo != null)
            {
                PhotoFileCache cache = new PhotoFileCache(fileInfo, materialType);
                cache.duration = duration;
                if (masterTexture != null)
                    cache.MasterMaterial = masterTexture;
                // Records the name of the space the user is in when the item is created.
                cache.fileCurtendPos = CommonInfo.currentSpace.name;
                cache.CloudFileMapping();
                PhotoAlbumLocalStore.shared.Add(cache);
                return cache;
            }

            return null;
        }

        /// <summary>
        /// Marks the item as upload-triggered before CloudFileMapping runs; a null item is ignored.
        /// </summary>
        public static void PhotoFileCacheUpload(PhotoFileCache cache)
        {
            if (cache == null)
                return;
            cache.alreadyTriggerUpload = true;
            cache.CloudFileMapping();
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        public static IEnumerator PhotoFileCacheUploadSync(PhotoFileCache cache)
        {
            // Reads the local file through UnityWebRequest, copying read progress into
            // cache.dowload each frame, then passes the bytes to SendMaterialUpload with the
            // cache's own UploadIng progress delegate and UploadRespones response delegate.
            string filePath = cache.fileInfo.FullName;
            filePath = CheckPlatformPath(filePath);
            cache.alreadyTriggerUpload = true;
            Debug.Log("[Zion][PhotoDefine][PhotoFileCacheUploadSync]filePath:" + filePath);
            UnityWebRequest request = new UnityWebRequest(filePath);
            DownloadHandlerBuffer Download = new DownloadHandlerBuffer();
            request.downloadHandler = Download;
            request.SendWebRequest();
            // Yields once per frame until the request finishes.
            while (!request.isDone)
            {
                cache.dowload = request.downloadProgress;
                yield return 1;
            }

            if (request.isDone)
            {
                Debug.Log("[Zion][PhotoDefine][PhotoFileCacheUploadSync]上传了" + Download.data.Length + " 的byte数据");
                // Only the file name, not the full path, goes into the upload message's path
                // field.
                SendMaterialUpload(cache.type, Download.data, cache.fileInfo.Name,
                    cache.UploadIng, cache.duration, cache.UploadRespones);
            }
        }

        public static string CheckPlatformPath(string localpath)
        {
            if (localpath.Contains("http"))
                return localpath;
            if (DllMain.curPlatform == PlatformPath.ANDROID)
            {
                if (!localpath.Contains("file:"))
                    return string.Format("file://{0}", localpath);
                else
                    return localpath;
            }
            else if (DllMain.curPlatform == PlatformPath.VR)
            {
                if (!localpath.Contains("file:"))
                    return string.Format("file://{0}", localpath);
                else
                    return localpath;
            }
            else if (DllMain.curPlatform == PlatformPath.IOS)
            {
                if (!localpath.Contains("file:"))
                    return string.Format("file://{0}", localpath);
                else
                    return localpath;
            }
            else if (DllMain.curPlatform == PlatformPath.WINDOWS)
            {
                if (!localpath.Contains("file:"))
                    return string.Format("file://{0}", localpath);
                else
                    return localpath;
            }
            else if (DllMain.curPlatform == PlatformPath.OSX)
            {
                return localpath;
            }

            return localpath;
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        public static IEnumerator DownLoadThumbMaterial(string path, PhotoFileCache cache,
            System.Action<Texture2D> action)
        {
            // Converts the path before the empty check. Download progress is mirrored into
            // cache.dowload, and the texture is stored as ThumbMaterial before action is invoked.
            path = CheckPlatformPath(path);
            Debug.Log("[Zion][PhotoFileCache][DownLoadThumbMaterial]path:" + path);
            if (string.IsNullOrEmpty(path))
                yield break;
            Debug.Log("[Zion][PhotoFileCache][DownLoadThumbMaterial][Load] " + path);
            // GetTexture attaches a DownloadHandlerTexture, which GetContent below reads.
            UnityWebRequest request = UnityWebRequestTexture.GetTexture(path);
            request.SendWebRequest();
            while (!request.isDone)
            {
                cache.dowload = request.downloadProgress;
                yield return 1;
            }

            if (request.isDone)
            {
                Debug.Log("[Zion][PhotoFileCache][DownLoadThumbMaterial]request finished path:" + path);
                Texture2D tex = DownloadHandlerTexture.GetContent(request);
                cache.ThumbMaterial = tex;
                action.Invoke(tex);
            }

            // Disposes the request here, after the texture has been taken out of it and the
            // callback has run.
            request.Dispose();
        }

        /// <summary>
        /// Like DownLoadThumbMaterial, but it checks for empty before conversion, reports no
        /// progress, and stores the result in the masterMaterial field.
        /// </summary>
        public static IEnumerator DownLoadMasterMaterial(string path, PhotoFileCache cache,
            System.Action<Texture2D> action)
        {
            if (string.IsNullOrEmpty(path))
                yield break;
            path = CheckPlatformPath(path);
            Debug.Log("[Load] " + path);
            UnityWebRequest request = UnityWebRequestTexture.GetTexture(path);
            request.SendWebRequest();
            while (!request.isDone)
            {
                yield return 1;
            }

            if (request.isDone)
            {
                Texture2D tex = DownloadHandlerTexture.GetContent(request);
                cache.masterMaterial = tex;
                action.Invoke(tex);
            }

            request.Dispose();
        }

        /// <summary>
        /// Downloads url into memory. Photos are decoded, saved as PNG named after the cache's code
        /// and set as master texture; videos are saved as MP4 named by the current time. Both then
        /// call DownloadRespones, and on mobile they can also go to the device gallery. Other types
        /// and failed requests only dispose the request.
        /// </summary>
        public static IEnumerator DownLoadHeadPicture(PhotoFileCache photoFileCache, string url,
            bool saveToAlbum = false)
        {
            Debug.LogError("[Zion][PhotoDefine][DownLoadHeadPicture]Download HeadPicture,url: " + url);
            if (string.IsNullOrEmpty(url))
                yield break;
            UnityWebRequest request = new UnityWebRequest(url);
            DownloadHandlerBuffer download = new DownloadHandlerBuffer();
            request.downloadHandler = download;
            request.SendWebRequest();
            while (!request.isDone)
            {
                photoFileCache.dowload = request.downloadProgress;
                yield return 1;
            }

            // An error is logged and no file is written; the request is still disposed at the end.
            if (request.isHttpError || request.isNetworkError)
            {
                Debug.LogError("[Zion][PhotoDefine][DownLoadHeadPicture]Download HeadPicture Error. ErrorMessage: " +
                               request.error);
            }
            else if (photoFileCache.type == MaterialType.PHOTO)
            {
                // LoadImage resizes the texture to the decoded image, so the 1920x1080 size is
                // only a starting value.
                Texture2D tex = new Texture2D(1920, 1080);
                tex.LoadImage(download.data);
                // SavePng appends ".png" when the code lacks it and returns the full saved path.
                FileInfo fileInfo = new FileInfo(PhotoDefine.SavePng(PathUtils.TexturesFolderPath,
                    photoFileCache.code, tex));
                photoFileCache.fileInfo = fileInfo;
                photoFileCache.masterMaterial = tex;
                // Progress is set to 1 before DownloadRespones so listeners see a finished
                // download.
                photoFileCache.dowload = 1;
                photoFileCache.DownloadRespones();
                // Gallery export only happens on Android or iOS, and only when saveToAlbum is
                // true.
                if (DllMain.curPlatform == PlatformPath.ANDROID || DllMain.curPlatform == PlatformPath.IOS)
                {
                    if (saveToAlbum)
                    {
                        Debug.Log("[Zion][PhotoDefine][DownLoadHeadPicture]SaveImageToGallery");
                        var checkPermission = NativeGallery.SaveImageToGallery(tex, "希壤",
                            fileInfo.Name);
                        Debug.Log("[Zion][PhotoDefine][DownLoadHeadPicture]Permission result: " + checkPermission);
                        VoiceCallManager.ShowMiddleTips("保存成功");
                    }
                }
            }
            else if (photoFileCache.type == MaterialType.VIDEO)
            {
                // The name is a 14-digit local timestamp from year to second, to which SaveMp4
                // adds ".mp4".
                FileInfo fileInfo = new FileInfo(PhotoDefine.SaveMp4(PathUtils.TexturesFolderPath,
                    DateTime.Now.ToString("yyyyMMddHHmmss"), download.data));
                photoFileCache.fileInfo = fileInfo;
                photoFileCache.dowload = 1;
                photoFileCache.DownloadRespones();
                if (DllMain.curPlatform == PlatformPath.ANDROID || DllMain.curPlatform == PlatformPath.IOS)
                {
                    if (saveToAlbum)
                    {
                        Debug.Log("[Zion][PhotoDefine][DownLoadHeadPicture]SaveVideoToGallery");
                        var checkPermission = NativeGallery.SaveVideoToGallery(download.data,
                            "希壤", fileInfo.Name);
                        VoiceCallManager.ShowMiddleTips("保存成功");
                        Debug.Log("[Zion][PhotoDefine][DownLoadHeadPicture]Permission result: " + checkPermission);
                    }
                }
            }

            request.Dispose();
        }

        /// <summary>
        /// Encodes the texture to PNG and writes it to folder + "/" + name, adding ".png" unless
        /// the name already ends with it. The check is case-sensitive, so "a.PNG" becomes
        /// "a.PNG.png". File.Create replaces an existing file, and the full path is returned.
        /// </summary>
        public static string SavePng(string pathFloder, string fileName, Texture2D texture)
        {
            byte[] pngData = texture.EncodeToPNG();
            string realFile = pathFloder + "/" + fileName;
            if (!fileName.EndsWith(".png"))
            {
                realFile += ".png";
            }

            FileStream fileStream = File.Create(realFile);
            Debug.Log("Savepng>>" + realFile);
            fileStream.Write(pngData, 0, pngData.Length);
            fileStream.Close();
            return realFile;
        }

        /// <summary>
        /// Writes raw bytes to folder + "/" + name, adding ".mp4" unless present, and replaces any
        /// existing file of that name.
        /// </summary>
        public static string SaveMp4(string pathFloder, string fileName, byte[] data)
        {
            string realFile = pathFloder + "/" + fileName;
            if (!fileName.EndsWith(".mp4"))
            {
                realFile += ".mp4";
            }

            FileStream fileStream = File.Create(realFile);
            Debug.Log("Savemp4>>" + realFile);
            fileStream.Write(data, 0, data.Length);
            fileStream.Close();
            return realFile;
        }

        /// <summary>
        /// Opens the file read-only and reads it into an array sized to the stream length with a
        /// single Read call. A missing file throws from the FileStream constructor, outside the
        /// try.
        /// </summary>
        public static byte[] FileContent(string fileName)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Open, System.IO.FileAccess.Read))
            {
                try
                {
                    Byte[] read = new Byte[stream.Length];
                    stream.Read(read, 0, (int) stream.Length);
                    return read;
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive with the leading dot: ".png" gives PHOTO, ".mp4"
        /// and ".m3u8" give VIDEO, and anything else, ".PNG" or ".jpg" included, falls back to
        /// PHOTO.
        /// </summary>
        public static MaterialType Check(string extension)
        {
            switch (extension)
            {
                case ".png":
                    return MaterialType.PHOTO;
                case ".mp4":
                    return MaterialType.VIDEO;
                case ".m3u8":
                    return MaterialType.VIDEO;
                default:
                    return MaterialType.PHOTO;
            }
        }

        /// <summary>
        /// Packs the arguments into a MaterialUpload message; the handler reports back through the
        /// progress and response delegates. A dispatch exception is logged and swallowed, so
        /// response then never fires from here.
        /// </summary>
        public static void SendMaterialUpload(MaterialType materialType, byte[] data, string path,
            System.Action<float> progress, long duration, System.Action<int, object> response)
        {
            Debug.Log(">>>" + path);
            try
            {
                MaterialUpload materialUpload = new MaterialUpload()
                {
                    type = materialType, bytes = data, path = path,
                    progress = progress, response = response, duration = duration
                };
                // The message name is the enum member's name string, which handlers subscribe to.
                MessageDispatcher.SendMessageData(Baidu.VR.Zion.Internal.Message.Type.MATERIAL_UPLOAD.ToString(),
                    materialUpload);
            }
            catch (Exception e)
            {
                Debug.LogError("SendMaterialUpload send Info error ,info :" + e);
            }
        }

        /// <summary>
        /// Records one analytics entry per recipient id, then sends a single MATERIAL_SHARE message
        /// carrying all recipient ids and material ids. Both steps share one try, so an exception
        /// while recording also stops the share request.
        /// </summary>
        public static void SendMaterialShareInside(List<ulong> ids, List<string> mids, MaterialType type,
            System.Action<int, string> response)
        {
            try
            {
                //埋点
                for (int i = 0; i < ids.Count; i++)
                {
                    Hashtable data = new Hashtable();
                    // The enum's integer value is recorded as a string under this key.
                    data.Add("006001", ((int) type).ToString());
                    data.Add("006002", "1");
                    data.Add("006003", ids[i].ToString());
                    Baidu.VR.Internal.DataAnalysis.DataAnalysis.Get().Record<Hashtable>(data,
                        Baidu.VR.Internal.DataAnalysis.DataSource.ZION_DACLOUD_2021);
                }
                //请求
                MaterialShare materialShare = new MaterialShare()
                    {userIds = ids, materialIds = mids, response = response};
                MessageDispatcher.SendMessageData(Baidu.VR.Zion.Internal.Message.Type.MATERIAL_SHARE.ToString(),
                    materialShare);
            }
            catch (Exception e)
            {
                Debug.LogError("SendMaterialShareInside send Info error ,info :" + e);
            }
        }

        /// <summary>
        /// Records one analytics entry with "2" under "006002", where the inside share uses "1",
        /// plus the platform string under its own key.
        /// </summary>
        public static void SendMaterialShareOutside(string platform, MaterialType type,
            System.Action<int, string> response)
        {
            try
            {
                //埋点
                Hashtable data = new Hashtable();
                data.Add("006001", ((int) type).ToString());
                data.Add("006002", "2");
                data.Add("006004", platform);
                Baidu.VR.Internal.DataAnalysis.DataAnalysis.Get().Record<Hashtable>(data,
                    Baidu.VR.Internal.DataAnalysis.DataSource.ZION_DACLOUD_2021);
            }
            catch (Exception e)
            {
                Debug.LogError("SendMaterialShareOutside send Info error ,info :" + e);
            }
        }

        /// <summary>
        /// Sends MATERIAL_DELETE for the user's own material; the outcome arrives through response
        /// as a code and a message.
        /// </summary>
        public static void SendMaterialDelete(string materialId, System.Action<int, string> response)
        {
            try
            {
                MaterialDelete materialDelete = new MaterialDelete() {materialId = materialId, response = response};
                MessageDispatcher.SendMessageData(Baidu.VR.Zion.Internal.Message.Type.MATERIAL_DELETE.ToString(),
                    materialDelete);
            }
            catch (Exception e)
            {
                Debug.LogError("SendMaterialDelete send Info error ,info :" + e);
            }
        }

        /// <summary>
        /// Uses the same MaterialDelete payload as SendMaterialDelete but the SHARE_MATERIAL_DELETE
        /// message, which is the path DeletePhotoFileCache takes for friend shares.
        /// </summary>
        public static void SendShareMaterialDelete(string materialId, System.Action<int, string> response)
        {
            try
            {
                MaterialDelete materialDelete = new MaterialDelete() {materialId = materialId, response = response};
                MessageDispatcher.SendMessageData(
                    Baidu.VR.Zion.Internal.Message.Type.SHARE_MATERIAL_DELETE.ToString(), materialDelete);
            }
            catch (Exception e)
            {
                Debug.LogError("SendMaterialDelete send Info error ,info :" + e);
            }
        }


        /// <summary>
        /// Dispatches GET_MATERIAL_DETAIL; response receives a code and an untyped result object.
        /// </summary>
        public static void GetMaterialDetail(string materialId, System.Action<int, object> response)
        {
            try
            {
                GetMaterialDetail materialDelete = new GetMaterialDetail()
                    {materialId = materialId, response = response};
                MessageDispatcher.SendMessageData(
                    Baidu.VR.Zion.Internal.Message.Type.GET_MATERIAL_DETAIL.ToString(), materialDelete);
            }
            catch (Exception e)
            {
                Debug.LogError("GetMaterialDetail send Info error ,info :" + e);
            }
        }

        /// <summary>
        /// Dispatches GET_MATERIAL_LIST. Refresh passes offset 0, and later pages pass the offset
        /// the server returned; the callbacks above cast the result to UserMaterialListResponse.
        /// </summary>
        public static void GetMaterialList(MaterialType materialType, int perPage, long offset,
            System.Action<int, object> response)
        {
            try
            {
                GetMaterialList materialDelete = new GetMaterialList()
                    {type = materialType, per_page = perPage, offset = offset, response = response};
                MessageDispatcher.SendMessageData(
                    Baidu.VR.Zion.Internal.Message.Type.GET_MATERIAL_LIST.ToString(), materialDelete);
            }
            catch (Exception e)
            {
                Debug.LogError("GetMaterialList send Info error ,info :" + e);
            }
        }

        /// <summary>
        /// Friend-share counterpart of GetMaterialList, with the same paging fields and result
        /// type.
        /// </summary>
        public static void GetMaterialShareList(MaterialType materialType, int perPage, long offset,
            System.Action<int, object> response)
        {
            try
            {
                GetMaterialShareList materialDelete = new GetMaterialShareList()
                    {type = materialType, per_page = perPage, offset = offset, response = response};
                MessageDispatcher.SendMessageData(
                    Baidu.VR.Zion.Internal.Message.Type.GET_MATERIAL_SHARE_LIST.ToString(), materialDelete);
            }
            catch (Exception e)
            {
                Debug.LogError("GetMaterialShareList send Info error ,info :" + e);
            }
        }

        /// <summary>
        /// Writes the JSON from GetShareCacheJson to shareCache.json in the user cache folder.
        /// CreateText truncates the file, so each call replaces the earlier content.
        /// </summary>
        public static void SaveShareConfig()
        {
            string path = Path.Combine(PathUtils.UserCacheFloderPath, "shareCache.json");
            Debug.Log("ShareJson>>" + path);
            if (!File.Exists(path))
            {
                // Creates the file when it is missing and releases the handle at once, before
                // CreateText opens it again.
                File.Create(path).Dispose();
            }

            FileInfo fileInfo = new FileInfo(path);
            StreamWriter sw = fileInfo.CreateText();
            sw.WriteLine(GetShareCacheJson());
            sw.Close();
            sw.Dispose();
        }

        /// <summary>
        /// Builds the key as full path, "&amp;", then current position, for example
        /// "/c/a.png&amp;Hall". An item with no local file gets an empty key.
        /// </summary>
        static string GetLocalCacheKeyJson(PhotoFileCache cache)
        {
            if (cache.fileInfo == null)
                return "";
            return string.Format("{0}&{1}", cache.fileInfo.FullName, cache.GetCurtendPosition());
        }

        /// <summary>
        /// Serialises PhotoShareCaches as a JSON array of Key/Value objects, one per non-null item.
        /// A list is used rather than a dictionary, so several items can share the empty key, and
        /// an item without userMaterial gets a null Value.
        /// </summary>
        public static string GetShareCacheJson()
        {
            List<KeyValuePair<string, UserMaterial>> cacheMethods =
                new List<KeyValuePair<string, UserMaterial>>();
            for (int i = 0; i < PhotoShareCaches.Count; i++)
            {
                if (PhotoShareCaches[i] != null)
                {
                    KeyValuePair<string, UserMaterial> value = new KeyValuePair<string, UserMaterial>(
                        GetLocalCacheKeyJson(PhotoShareCaches[i]),
                        PhotoShareCaches[i].userMaterial != null ? PhotoShareCaches[i].userMaterial : null);
                    cacheMethods.Add(value);
                }
            }

            string jsonStr = JsonConvert.SerializeObject(cacheMethods);
            cacheMethods = null;
            return jsonStr;
        }

        public static string GetDuration(string pt)
        {
            return "";
        }

        /// <summary>
        /// Pads values below 10 with a leading zero, so 7 gives "07" and 12 gives "12"; -5 gives
        /// "0-5".
        /// </summary>
        static string Timeransform(int i)
        {
            if (i >= 10)
                return i + "";
            else if (i < 10)
                return "0" + i;
            return null;
        }
    }
}
