/*
 * Loads one file per FileName as a coroutine, through UnityWebRequest or WWW as chosen at
 * construction. Setting FileName builds m_uri from the platform prefix, the optional folder and
 * the name. Load then reads that URI, except on Android and iOS, where a file missing at the URI's
 * path is fetched from streaming assets and written to that path. A subclass must create m_request
 * or m_wwwObj before the matching load step runs, and it reads the results from m_bytes and
 * m_isError afterwards.
 */
using System.Collections;
using System;
using UnityEngine;
using System.IO;
using UnityEngine.Networking;

namespace ALLATRO.Nuwa
{
    public abstract class BaseAssetsLoadManager : BaseLoadManager
    {
        public enum NetworkVersion
        {
            Old,        //使用WWW
            New         //使用UnityWebRequest
        }

        protected readonly NetworkVersion m_version;
        protected readonly string m_folder;//文件夹

        /// <summary>
        /// Absolute file URI of the current file. It stays null until a non-empty FileName is set,
        /// and Load only logs a warning while it is null.
        /// </summary>
        protected Uri m_uri = null;
        /// <summary>
        /// Filled only when the loaded URI differs from m_uri, which happens during the
        /// streaming-assets copy in Load.
        /// </summary>
        protected byte[] m_bytes = null;
        /// <summary>
        /// Only the UnityWebRequest path sets this flag, so after a WWW load it keeps the value
        /// left by the previous request.
        /// </summary>
        protected bool m_isError = false;

        /// <summary>
        /// 使用WWW加载
        /// </summary>
        protected WWW m_wwwObj = null;
        /// <summary>
        /// 使用UnityWebRequest进行加载
        /// </summary>
        protected UnityWebRequest m_request = null;

        protected BaseAssetsLoadManager(string foldername,
            NetworkVersion version = NetworkVersion.New)
        {
            m_folder = foldername;
            // The base constructor has already chosen m_prefixPath, so the folder is appended to
            // it: prefix "/data" and folder "Face" give "/data/Face".
            if (!string.IsNullOrEmpty(m_folder)) m_prefixPath += "/" + m_folder;
            m_version = version;
        }

        public override string FileName { 
            get => base.FileName;
            set
            {
                base.FileName = value;
                // An empty name is rejected by IsHaveFileName and leaves the previous m_uri in
                // place.
                if (IsHaveFileName()) m_uri = new Uri(Path.Combine(m_prefixPath, FileName));
            }
        }

        protected virtual IEnumerator AssetsLoad_WWW(Uri uri)
        {
            while (!m_wwwObj.isDone)
            {
                yield return null;
            }

            if (!uri.Equals(m_uri)) m_bytes = m_wwwObj.bytes;

            yield return null;
        }

        protected virtual IEnumerator AssetsLoad_UnityWebRequest(Uri uri)
        {
            m_isError = false;
            // A subclass must have assigned m_request before this runs. The flag is reset here so
            // that one manager can be reused for several files.
            yield return m_request.SendWebRequest();

            while (!m_request.isDone)
            {
                yield return null;
            }

            if (m_request.isNetworkError || m_request.isHttpError)
            {
                m_isError = true;

                Debug.LogWarning(m_request.error + " : " + uri.AbsolutePath);
                yield break;
            }

            //加载路径不与初始化的路径相同时
            if (!uri.Equals(m_uri))
            {
                m_bytes = m_request.downloadHandler.data;
            }

            yield return null;
        }

        protected virtual IEnumerator AssetsLoad(Uri uri)
        {
            if (m_version == NetworkVersion.New)
            {
                yield return AssetsLoad_UnityWebRequest(uri);
            }
            else
            {
                yield return AssetsLoad_WWW(uri);
            }
        }

        public virtual IEnumerator Load()
        {
            if (null != m_uri)
            {
                //平台是移动平台时
                if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    //如果在外部存储找不到文件则到流文件中寻找并将文件热更新到外部存储
                    if (!File.Exists(m_uri.AbsolutePath))
                    {
                        //获取文件输出文件夹
                        string outFileDirectory = m_uri.AbsolutePath.Remove(m_uri.AbsolutePath.LastIndexOf('/'));

                        //不存在输出文件夹时创建文件夹
				        if(!File.Exists(outFileDirectory))
				        {
                            Directory.CreateDirectory(outFileDirectory);
                        }

                        string path = Application.streamingAssetsPath;
                        if (!string.IsNullOrEmpty(m_folder)) path += "/" + m_folder;

                        // This fallback URI differs from m_uri, which makes the load step keep the
                        // bytes for the write below.
                        yield return AssetsLoad(new Uri(Path.Combine(path, FileName)));

                        // Written after the coroutine finishes; skipped when that load set
                        // m_isError or produced no bytes.
                        if (!m_isError && null != m_bytes) File.WriteAllBytes(m_uri.AbsolutePath, m_bytes);
                    }
                    else
                    {
                        yield return AssetsLoad(m_uri);
                    }
                }
                else
                {
                    yield return AssetsLoad(m_uri);
                }
            }
            else
            {
                Debug.LogWarning("路径为空！");
            }
        }
    }
}
