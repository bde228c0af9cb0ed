/*
 * Keeps a list of photo cache entries and persists it as photoCache.json in the user cache folder.
 * The shared instance reads the file when the class is first used. Add and Remove change the
 * in-memory list and then rewrite the whole file. Reading turns each stored record of path,
 * position and duration into a PhotoFileCache, and saving does the reverse, skipping null entries.
 * Callers see the list only as a copy through PhotoCaches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CommonModel;
using Newtonsoft.Json;
using UnityEngine;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;

namespace Hotfix.Standard
{
    public class PhotoAlbumLocalStore
    {
        private List<PhotoFileCache> photoCaches = new List<PhotoFileCache>();
        /// <summary>
        /// Returns a new list on each call, so adding to or removing from the result leaves the
        /// store unchanged; changes must go through Add and Remove.
        /// </summary>
        public List<PhotoFileCache> PhotoCaches
        {
            get
            {
                List<PhotoFileCache> list = new List<PhotoFileCache>();
                for (int i = 0; i < photoCaches.Count; i++)
                {
                    list.Add(photoCaches[i]);
                }

                return list;
            }
        }

        /// <summary>
        /// The static initializer runs the private constructor, so the file is read once, on first
        /// use of the class.
        /// </summary>
        public static PhotoAlbumLocalStore shared = new PhotoAlbumLocalStore();

        PhotoAlbumLocalStore()
        {
            Debug.Log("[Zion][PhotoAlbumLocalStore][PhotoAlbumLocalStore]");
            RefreshList();
        }
        /// <summary>
        /// 根据本地配置刷新本地列表
        /// </summary>
        public void RefreshList()
        {
           // Replaces the list outright; since Add and Remove save at once, rereading loses
           // nothing held in memory.
           photoCaches = ReadPhotoListFromConfig();
            Debug.Log("[Zion][PhotoAlbumLocalStore][RefreshList]count:" + photoCaches.Count);
        }
        /// <summary>
        /// 添加
        /// </summary>
        public void Add(PhotoFileCache item)
        {
            Debug.Log("[Zion][PhotoAlbumLocalStore][Add]");
           // No duplicate check: adding the same path twice stores two records.
           photoCaches.Add(item);
           Save();
        }
        /// <summary>
        /// 删除
        /// </summary>
        public void Remove(PhotoFileCache item)
        {
            Debug.Log("[Zion][PhotoAlbumLocalStore][Remove]");
            for (int i = 0; i < photoCaches.Count; i++)
            {
                // Entries match by full path, and a null fileInfo on either side never matches.
                // Only the first match is removed, and nothing is written when none matches.
                if (photoCaches[i].fileInfo != null && item.fileInfo != null && photoCaches[i].fileInfo.FullName == item.fileInfo.FullName)
                {
                    photoCaches.RemoveAt(i);
                    Save();
                    break;
                }
            }
        }
        /// <summary>
        /// 写入文件
        /// </summary>
        void Save()
        {
            // Exceptions here, such as a missing cache folder, are not caught and reach the caller
            // of Add or Remove.
            string path = string.Format("{0}/{1}.json", PathUtils.UserCacheFloderPath, "photoCache");
            if (!File.Exists(path))
            {
                File.Create(path).Dispose();
            }
            FileInfo fileInfo = new FileInfo(path);
            // CreateText truncates the file, so each save replaces the previous contents with the
            // full list.
            StreamWriter sw = fileInfo.CreateText();
            sw.WriteLine(GetPhotoCachesJson());
            sw.Close();
            sw.Dispose();
        }
        /// <summary>
        /// 从本地配置和本地文件获取图片缓存
        /// </summary>
        List<PhotoFileCache> ReadPhotoListFromConfig()
        {
            List<PhotoFileCache> list = new List<PhotoFileCache>();
            string path = string.Format("{0}/{1}.json", PathUtils.UserCacheFloderPath, "photoCache");
            Debug.Log("[Zion][PhotoAlbumLocalStore][ReadPhotoListFromConfig]path:" + path);
            try
            {
                string json = ReadFile(path);
                // A missing file comes back from ReadFile as an empty string, giving an empty
                // list.
                if (string.IsNullOrEmpty(json))
                {
                    Debug.Log("[Zion][PhotoAlbumLocalStore][ReadPhotoListFromConfig]read empty:");
                    return list;
                }
                // A parse failure, or a null arr from a file holding null, is caught below;
                // records added before a failure in the loop stay in the returned list.
                List<PhotoAlbumLocalModelValue> arr = JsonConvert.DeserializeObject<List<PhotoAlbumLocalModelValue>>(json);
                for (int i = 0; i < arr.Count; i++)
                {
                    // The path is not checked for existence, so records for deleted files still
                    // load.
                    PhotoFileCache fileCache = new PhotoFileCache(new FileInfo(arr[i].path));
                    fileCache.fileCurtendPos = arr[i].curtendPosition;
                    fileCache.duration = arr[i].duration;
                    list.Add(fileCache);
                    Debug.Log("[Zion][PhotoAlbumLocalStore][ReadPhotoListFromConfig]add:" + arr[i].path);
                }

            }
            catch (Exception e)
            {
                Debug.LogError("[Zion][PhotoAlbumLocalStore][ReadPhotoListFromConfig]Error" + e);
            }
            return list;
        }
        /// <summary>
        /// 从本地文件读取内容
        /// </summary>
        private string ReadFile(string path)
        {
            string json = "";

            FileInfo fileInfo = new FileInfo(path);
            if (fileInfo.Exists)
            {
                Debug.Log("[Zion][PhotoAlbumLocalStore][ReadFile]Exists");
                StreamReader sr = fileInfo.OpenText();
                json = sr.ReadToEnd();
                sr.Close();
            }
            return json;
        }

        string GetPhotoCachesJson()
        {
            List<PhotoAlbumLocalModelValue> list = new List<PhotoAlbumLocalModelValue>();
            for (int i = 0; i < photoCaches.Count; i++)
            {
                if (photoCaches[i] != null)
                {
                    PhotoAlbumLocalModelValue modelValue = new PhotoAlbumLocalModelValue();
                    modelValue.path = photoCaches[i].fileInfo.FullName;
                    // The saved position comes from GetCurtendPosition(), not from the
                    // fileCurtendPos field set when reading.
                    modelValue.curtendPosition = photoCaches[i].GetCurtendPosition();
                    modelValue.duration = photoCaches[i].duration;
                    list.Add(modelValue);
                }
            }
            // If serialization throws, this fallback is saved, which reads back as an empty list.
            string s = "[]";
            try
            {
                s = JsonConvert.SerializeObject(list);
            }
            catch (Exception e)
            {
                Debug.LogError("[Zion][PhotoAlbumLocalStore][ReadPhotoListFromConfig]Error" + e);
            }
           
            return s;
        }
    }
}
