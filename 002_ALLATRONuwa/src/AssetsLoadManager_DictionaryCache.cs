/*
 * Caches one loaded result per file name so that loading the same FileName again skips the base
 * load. Each Load overload ends up in the parameterless Load, which calls base.Load only when
 * m_resultDic has no entry for FileName. The path overloads set FileName first, and the callback
 * overloads read the cached result for FileName once loading ends.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

//管理资源加载[Dictionary缓存],重复加载不会重复消耗资源；可继承该类，添加相关方法或属性即可
namespace ALLATRO.Nuwa
{
    /// <summary>
    ///资源加载管理基类
    /// </summary>
    public abstract class AssetsLoadManager_DictionaryCache<R> : BaseAssetsLoadManager
    {
        protected AssetsLoadManager_DictionaryCache(string foldername, NetworkVersion version = NetworkVersion.New) : base(foldername, version)
        {
            m_resultDic = new Dictionary<string, R>();
        }

        /// <summary>
        /// 索引值
        /// </summary>
        protected Dictionary<string, R> m_resultDic = null;

        /// <summary>
        /// 获取某节点指定数据
        /// </summary>
        public virtual R Get(string key)
        {
            // A missing key gives default(R), which is null when R is a reference type.
            if (m_resultDic.ContainsKey(key))
            {
                return m_resultDic[key];
            }
            return default(R);
        }

        /// <summary>
        /// 加载
        /// </summary>
        public override IEnumerator Load()
        {
            // If FileName is already a key, the coroutine ends at once and nothing is loaded
            // again.
            if (!m_resultDic.ContainsKey(FileName))
            {
                yield return base.Load();
            }
        }
        /// <summary>
        /// 加载
        /// </summary>
        public virtual IEnumerator Load(UnityAction<R> action)
        {
            if (IsHaveFileName())
            {
                yield return Load();
                // The dictionary indexer throws KeyNotFoundException unless an entry for FileName
                // was stored during loading.
                action?.Invoke(m_resultDic[FileName]);
            }
        }

        public virtual IEnumerator Load(string path)
        {
            // FileName is set before the check, so IsHaveFileName and Load both work on the new
            // path.
            FileName = path;
            if (IsHaveFileName())
                yield return Load();
        }
        public virtual IEnumerator Load(string path, UnityAction<R> action)
        {
            FileName = path;
            yield return Load(action);
        }
    }
}
