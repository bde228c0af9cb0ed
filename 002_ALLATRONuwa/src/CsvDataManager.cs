/*
 * Loads a comma-separated text file when a singleton subclass is constructed and can write the
 * file back in the same layout. ReadFileData stores the name and skip count, ReadStream clears all
 * state and opens the file, and ReadData sorts each line by its index: the first m_Interval lines
 * are kept verbatim, the next is the header, and the rest become rows. SaveData writes the skipped
 * lines, the header and the rows back in that order. Because the constructor calls ReadFileData, a
 * subclass override of ReadData runs before the subclass's own constructor body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

//======================================================================
//Csv文件读取类，随机访问
//======================================================================
namespace ALLATRO.Nuwa
{
    public abstract class CsvDataManager<T> : InnerClassSingleton<T> where T : CsvDataManager<T>
    {
        ///列名
        protected string[] m_TitleArr;
        // 读取的时候指定从哪一行开始读取,默认从第0行读取
        protected int m_Interval = 0;
        /// <summary>
        /// -1 means nothing has been read yet. After a read it holds every line consumed, including
        /// skipped lines and the header; e.g. interval 2, a header and 3 rows give 6.
        /// </summary>
        protected int m_Count = -1;
        // 文件名字
        protected string m_ExlceFileName = "";
        // 列名-序号 映射
        protected Dictionary<string, int> m_TitleName = new Dictionary<string, int>();
        // 数据 一行 存储到一个 string[]
        protected List<string[]> m_DataListArr = new List<string[]>();
        // 读取时跳过的行，保存时原样写回
        private List<string> m_SkipLineList = new List<string>();

        //受保护的构造函数
        protected CsvDataManager(string filename, int interval = 0)
        {
            //立即加载表
            ReadFileData(filename, interval);
        }

        /// <summary>
        /// 获取长度
        /// </summary>
        public int Count { get { return m_Count; } }

        // 读取csv文件 返回 行
        protected StreamReader ReadStream()
        {
            // State is cleared before the name check, so an empty name leaves an empty table with
            // Count 0.
            m_Count = 0;
            m_TitleName.Clear();
            m_DataListArr.Clear();
            m_SkipLineList.Clear();
            m_TitleArr = null;
            if (string.IsNullOrEmpty(m_ExlceFileName))
                return null;
            string path = GetFilePath(m_ExlceFileName);
            // FileMode.Open throws FileNotFoundException if the file is missing, and
            // FileShare.None makes other opens of the file fail while this reader is open.
            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None);
            StreamReader sr = new StreamReader(fs, Encoding.UTF8);
            return sr;
        }

        protected virtual void ReadData(StreamReader sr)
        {
            if (sr == null) return;

            string readStr = "";
            while ((readStr = sr.ReadLine()) != null)
            {
                if (m_Interval > m_Count) { m_SkipLineList.Add(readStr); /*普通模式 跳过 interval 行*/ }
                else if (m_Interval == m_Count)
                {
                    //导入列名
                    m_TitleArr = readStr.Split(',');
                    // Cells are split at every comma; if a column name appears twice, the later
                    // column index wins in m_TitleName.
                    for (int i = 0; i < m_TitleArr.Length; i++)
                    {
                        m_TitleName[m_TitleArr[i]] = i;
                    }
                }
                else
                {
                    // 分割后第一列的索引为0，一直有效
                    m_DataListArr.Add(readStr.Split(','));
                }

                // Data rows are stored as split, so a row may have more or fewer cells than the
                // header.
                m_Count++;
            }
            // Closing the reader also closes the FileStream under it.
            sr.Close();
        }
        // 读取CSV数据文件的文本文件
        protected void ReadFileData(string filename, int interval = 0)
        {
            m_ExlceFileName = filename;
            m_Interval = interval;

            ReadData(ReadStream());
        }

        /// <summary>
        /// 获取文件的完整路径
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static string GetFilePath(string filename)
        {
            string path = filename;
            // Desktop editors, the Windows player and Android use streamingAssetsPath, and the iOS
            // and macOS players use persistentDataPath; on any other platform the file name is
            // returned as given.
            if (Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.OSXEditor ||
                Application.platform == RuntimePlatform.WindowsPlayer)
            {
                path = Application.streamingAssetsPath + "/" + path;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                path = Application.persistentDataPath + "/" + path;
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                path = Application.streamingAssetsPath + "/" + path;
            }

            return path;
        }

        /// <summary>
        /// Does nothing unless a read reached the header line. The file is deleted first, so
        /// append mode starts empty. Cells are separated by commas, and
        /// each row ends with CRLF. Lines skipped by m_Interval are written back first.
        /// </summary>
        public virtual void SaveData()
        {
            if (string.IsNullOrEmpty(m_ExlceFileName) || m_TitleArr == null) return;
            string path = GetFilePath(m_ExlceFileName);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            var s = new StreamWriter(path, true, Encoding.UTF8);
            for (int k = 0; k < m_SkipLineList.Count; k++)
            {
                s.Write(m_SkipLineList[k] + "\r\n");
            }
            for (int i = 0; i < m_TitleArr.Length; i++)
            {
                s.Write((i > 0 ? "," : "") + m_TitleArr[i]);
            }
            s.Write("\r\n");
            // Each row is written with its own cell count, not padded to the header width.
            for (int r = 0; r < m_DataListArr.Count; r++)
            {
                for (int c = 0; c < m_DataListArr[r].Length; c++)
                {
                    s.Write((c > 0 ? "," : "") + m_DataListArr[r][c]);
                }
                s.Write("\r\n");
            }
            s.Flush();
            s.Close();
        }
    }
}
