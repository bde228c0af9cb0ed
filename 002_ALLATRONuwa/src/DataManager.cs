/*
 * Loads one JSON file from the app's streaming assets as text through UnityWebRequest, inside a
 * coroutine the caller must run. Setting the file name fixes a streaming assets URI and a local
 * path. On Android and iPhone the first run copies the file into the persistent data folder and
 * later runs read that copy; other platforms read streaming assets every time. The text lands in
 * m_content, and m_isLoadFinish turns true once the attempt ends, even when it failed. Below sit
 * the serializable per-node position, rotation and scale triples looked up by node name, plus
 * material and colour holders.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.IO;
using UnityEngine.Networking;

namespace ALLATRO.Nuwa
{
    /// <summary>
    /// T is the concrete subclass itself, as the where clause requires, and is passed on to
    /// InnerClassSingleton.
    /// </summary>
    public class DataManager<T> : InnerClassSingleton<T> where T : DataManager<T>
    {
        protected string m_JsonFileName;
        protected bool m_isLoadFinish;
        protected string m_path;
        protected string m_content;
        protected System.Uri m_uri = null;
        /// <summary>
        /// Shared by the read overloads and UnityWebRequestSend, so one instance must not run two
        /// reads at once.
        /// </summary>
        protected UnityWebRequest m_request = null;

        protected DataManager(string filename)
        {
            JsonFileName = filename;
            m_isLoadFinish = false;
        }

        protected string JsonFileName
        {
            set
            {
                m_JsonFileName = value;
                m_uri = new System.Uri(Path.Combine(Application.streamingAssetsPath, m_JsonFileName));
                // m_path is the streaming assets file in the Unity editor and the persistent data
                // file elsewhere; only the Android and iPhone branch of the load reads or writes
                // it.
                if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
                    m_path = Application.streamingAssetsPath + "/" + m_JsonFileName;
                else
                    m_path = Application.persistentDataPath + "/" + m_JsonFileName;
            }
        }

        /// <summary>
        /// 加载这个DataManager的Json文件是否完成
        /// </summary>
        public virtual bool IsLoadFinish { get { return m_isLoadFinish; } }

        /// <summary>
        /// On a network error it only logs a warning and leaves m_content as it was.
        /// </summary>
        protected IEnumerator UnityWebRequestSend()
        {
            yield return m_request.SendWebRequest();
            if (m_request.isNetworkError)
            {
                Debug.LogWarning(m_request.error);
                yield break;
            }
            m_content = m_request.downloadHandler.text;
        }

        protected IEnumerator UnityWebRequestReadLitJsonData(string uri)
        {
            m_request = UnityWebRequest.Get(uri);
            yield return UnityWebRequestSend();
        }

        protected IEnumerator UnityWebRequestReadLitJsonData(System.Uri uri)
        {
            m_request = UnityWebRequest.Get(uri);
            yield return UnityWebRequestSend();
        }

        /// <summary>
        /// Must be run as a coroutine, through StartCoroutine or yield return, for the request to
        /// complete.
        /// </summary>
        public virtual IEnumerator UnityWebRequestReadLitJsonData()
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if(!File.Exists(m_path))
                {
                    // Cuts off the file name: with JsonFileName Cfg/face.json the directory is
                    // persistentDataPath + /Cfg, created before the write below.
                    string outFileDirectory = m_path.Remove(m_path.LastIndexOf('/'));
                    if (!File.Exists(outFileDirectory))
                    {
                        Directory.CreateDirectory(outFileDirectory);
                    }
                    yield return UnityWebRequestReadLitJsonData(m_uri.AbsoluteUri);
                    // Written only when the read succeeded, so a failed read caches nothing.
                    if (!m_request.isNetworkError && !m_request.isHttpError) File.WriteAllBytes(m_path, m_request.downloadHandler.data);
                }
                else
                {
                    // Points m_uri at the cached persistent copy, so this instance keeps reading
                    // from there afterwards.
                    m_uri = new System.Uri(Path.Combine(Application.persistentDataPath, m_JsonFileName));
                    yield return UnityWebRequestReadLitJsonData(m_uri);
                }
            }
            else
            {
                yield return UnityWebRequestReadLitJsonData(m_uri.AbsoluteUri);
            }

            // Set on every path, failed reads included, so the flag marks the end of the attempt,
            // not its success.
            m_isLoadFinish = true;
            yield break;
        }
    }

    /// <summary>
    /// 每个节点的数据不仅包含位移，还有可能包括别的数据--旋转、缩放
    /// </summary>
    [System.Serializable]
    public class BonePointData
    {
        /// <summary>
        /// Parallel to m_faceNodeDatas: the name at index i owns the triples at index i.
        /// </summary>
        public System.Collections.Generic.List<string> m_name;
        public AxisValueData[][] m_faceNodeDatas;

        /// <summary>
        /// Matches the first equal name; an unknown name logs a warning and returns three zeroed
        /// entries, which SetPointData reads as position, rotation and scale.
        /// </summary>
        public AxisValueData[] GetFaceNodeData(string name)
        {
            if (m_name.Contains(name))
            {
                return m_faceNodeDatas[m_name.IndexOf(name)];
            }
            else
            {
                Debug.LogWarning("节点" + name + "不在数据中！");
                return new AxisValueData[] { new AxisValueData(), new AxisValueData(), new AxisValueData() };
            }
        }
    }
    /// <summary>
    /// 脸的数据 基类是节点的数据
    /// </summary>
    [System.Serializable]
    public class WebFaceData : BonePointData
    {
        public int m_id;
        public string m_type;
    }

    [System.Serializable]
    public class AxisValueData
    {
        public double x = 0;
        public double y = 0;
        public double z = 0;

        public AxisValueData() { }

        public AxisValueData(AxisValueData data)
        {
            x = data.x;
            y = data.y;
            z = data.z;
        }

        public AxisValueData(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// Any type other than X or Y falls through to z.
        /// </summary>
        public double this[AxisXYZType type]
        {
            get
            {
                if (type == AxisXYZType.X)
                    return x;
                else if (AxisXYZType.Y == type)
                    return y;
                else
                    return z;
            }
            set
            {
                if (type == AxisXYZType.X)
                    x = value;
                else if (AxisXYZType.Y == type)
                    y = value;
                else
                    z = value;
            }
        }

        public void Change(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    /// <summary>
    /// 脸的头发
    /// </summary>
    public class PartColorData
    {
        /// <summary>
        /// Both arrays have two slots that stay null until filled, as m_colors does.
        /// </summary>
        public Material[] m_material = new Material[2];
        public string[] m_materialsIndexName = new string[2];

        public Color[] m_colors = null;
    }
    /// <summary>
    /// 脸的眼睛
    /// </summary>
    public class PartColorData_LR : PartColorData
    {
        public Material[] m_material_LR = new Material[2];
    }
}
