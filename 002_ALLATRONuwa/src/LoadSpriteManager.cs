/*
 * Singleton that turns downloaded textures into sprites and keeps them in a result dictionary,
 * keyed by the current FileName or by a path the caller gives. Failed downloads store null, and
 * the two AddOnlineSprite overloads insert sprites that were loaded elsewhere.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ALLATRO.Nuwa
{

    public class LoadSpriteManager : LoadTexture2DManager
    {
        /// <summary>
        /// 获取单件实例，注意为了保单件唯一性，不要new LoadSpriteManager
        /// </summary>
        public static LoadSpriteManager GetInstance()
        {
            if (m_instance == null)
                m_instance = new LoadSpriteManager();
            return m_instance;
        }

        private static LoadSpriteManager m_instance = null;

        private LoadSpriteManager() : base("Icon", NetworkVersion.New)
        {

        }

        protected override IEnumerator AssetsLoad_UnityWebRequest(Uri uri)
        {
            // Nesting the base coroutine runs it to completion before m_isError and the texture
            // are read.
            yield return base.AssetsLoad_UnityWebRequest(uri);
            if (!m_isError)
            {
                // The rect covers the whole texture and Vector2.zero puts the pivot at the
                // bottom-left, so a 64x32 texture gives Rect(0,0,64,32).
                m_resultDic[FileName] = Sprite.Create(m_texture2Ds[FileName], new Rect(0, 0, m_texture2Ds[FileName].width, m_texture2Ds[FileName].height), Vector2.zero);
            }
            else
            {
                m_resultDic[FileName] = null;
            }
        }

        /// <summary>
        /// 将远程下载的Sprite加入当前资源管理器
        /// </summary>
        /// <param name="path">远程下载地址去除结尾的文件名</param>
        /// <param name="sprite">加载远程下载地址得到的sprite</param>
        public void AddOnlineSprite(string path, Sprite sprite)
        {
            // The first sprite stored under a path wins, and later adds for that key are ignored.
            if (!m_resultDic.ContainsKey(path))
            {
                m_resultDic[path] = sprite;
            }
        }

        /// <summary>
        /// 将远程下载的Texture2D加入当前资源管理器
        /// </summary>
        /// <param name="path">远程下载地址去除结尾的文件名</param>
        /// <param name="texture2D">加载远程下载地址得到的Texture2D</param>
        public void AddOnlineSprite(string path, Texture2D texture2D)
        {
            AddOnlineSprite(path, Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), Vector2.zero));
        }
    }
}
