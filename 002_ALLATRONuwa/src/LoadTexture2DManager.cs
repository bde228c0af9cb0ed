/*
 * Downloads textures through UnityWebRequestTexture and keeps each decoded Texture2D in a
 * dictionary keyed by file name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace ALLATRO.Nuwa
{
    public abstract class LoadTexture2DManager : AssetsLoadManager_DictionaryCache<Sprite>
    {
        protected readonly Dictionary<string, Texture2D> m_texture2Ds = null;

        protected LoadTexture2DManager(string foldername,
            BaseAssetsLoadManager.NetworkVersion version = BaseAssetsLoadManager.NetworkVersion.New)
            : base(foldername, version)
        {
            m_texture2Ds = new Dictionary<string, Texture2D>();
        }

        protected override IEnumerator AssetsLoad_UnityWebRequest(Uri uri)
        {
            // Creates the texture request before the base coroutine sends it; the base only sends
            // m_request and checks it for errors.
            m_request = UnityWebRequestTexture.GetTexture(uri);

            yield return base.AssetsLoad_UnityWebRequest(uri);

            if (!m_isError)
            {
                Texture2D texture2D = DownloadHandlerTexture.GetContent(m_request);

                // Stored under FileName as read when the download ends. A failed request stores
                // nothing.
                m_texture2Ds[FileName] = texture2D;
            }
        }
    }
}
