/*
 * Chooses, per platform, the root folder that file paths start from, and holds the file name that
 * subclasses turn into a load path.
 */
using UnityEngine;

namespace ALLATRO.Nuwa
{
    public abstract class BaseLoadManager
    {
        protected string m_prefixPath;//文件前缀

        protected BaseLoadManager()
        {
            // The Windows player and editor and the macOS editor read streaming assets directly.
            // Android and iOS use the writable persistent data path. On any other platform the
            // prefix stays null.
            if (Application.platform == RuntimePlatform.WindowsPlayer
                || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
            {
                m_prefixPath = Application.streamingAssetsPath;
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                m_prefixPath = Application.persistentDataPath;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                m_prefixPath = Application.persistentDataPath;
            }
        }

        public virtual string FileName { get; set; }

        protected virtual bool IsHaveFileName()
        {
            if (string.IsNullOrEmpty(FileName))
            {
                Debug.LogWarning("没有设置文件名");
                return false;
            }
            return true;
        }
    }
}
