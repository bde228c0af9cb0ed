/*
 * Holds all facial control points of one figure, reachable by node name or by a 0-based index
 * derived from each node's id. The constructor creates one point per NodeInfoData through Create.
 * Create decides from the node's path whether the point drives one centre bone or a left/right
 * pair. SetAllBone and SetPartBone then push BonePointData values into the points.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ALLATRO.Nuwa
{
    /// <summary>
    /// 用于管理所有节点
    /// </summary>
     public class FigurePoint
    {
         protected readonly string[] m_bonePointName = null;  

        public FigurePoint(NodeInfoData[] datas, FigureObject.BoneNodes bone)
        {
            BonePointDic = new Dictionary<string, FigureBonePoint>();
            m_bonePointName = new string[datas.Length];

            for (int i = 0; i < datas.Length; i++)
            {
                FigureBonePoint tip = Create(datas[i], bone);
                BonePointDic.Add(tip.NodeName, tip);

                // Ids must be 1-based and lie within 1..datas.Length: id 1 fills slot 0. A
                // repeated NodeName throws on Add.
                m_bonePointName[datas[i].m_id - 1] = tip.NodeName;
            }
        }

        public Dictionary<string, FigureBonePoint> BonePointDic { get; protected set; }

        public FigureBonePoint this[string name]
        {
            get
            {
                if (BonePointDic.ContainsKey(name))
                    return BonePointDic[name];
                Debug.Log(name + "点不在脸部骨骼范围之内。");
                return null;
            }
        }
        public FigureBonePoint this[int index]
        {
            get
            {
                // An out-of-range index logs a message and returns null instead of throwing.
                if (m_bonePointName.Length > index && 0 <= index)
                    return this[m_bonePointName[index]];

                Debug.Log(index + "索引不在脸部骨骼范围之内。");
                return null;
            }
        }

        public bool Exists(string pointname)
        {
            return Array.Exists(m_bonePointName, element => element == pointname);
        }

        public void SetAllBone(BonePointData data)
        {
            for (int i = 0; i < m_bonePointName.Length; i++)
            {
                AxisValueData[] axes = data.GetFaceNodeData(m_bonePointName[i]);

                // Walks every slot in id order.
                BonePointDic[m_bonePointName[i]].SetPointData(axes);
            }
        }

        public void SetPartBone(BonePointData data)
        {
            for (int i = 0; i < data.m_name.Count; i++)
            {
                AxisValueData[] axes = data.GetFaceNodeData(data.m_name[i]);

                // Only the names listed in data are updated. Each must be a known node, because
                // the dictionary indexer throws for any other name.
                BonePointDic[data.m_name[i]].SetPointData(axes);
            }
        }

        public static FigureBonePoint Create(NodeInfoData data, FigureObject.BoneNodes bones)
        {
            // Each ';'-separated entry is cut to its last path segment. For example,
            // "Root/Head/L_Eye;Root/Head/R_Eye" gives two names, so a left/right point is built.
            string[] c = data.m_path.Split(new char[] { ';' });
            for (int i = 0; i < c.Length; i++)
            {
                c[i] = c[i].Substring(c[i].LastIndexOf('/') + 1);
            }

            switch (c.Length)
            {
                case 1:
                    var point = new BonePointMethodsB.FigureBonePoint_Centre(data, bones.GetBoneObject(c[0]), bones);
                    // Companion bones are looked up from the first name only.
                    point.SetAttach(bones.GetCorrelationBoneObject(c[0]));
                    return point;
                case 2:
                    var method = new BonePointMethodsB.FigureBonePoint_LR(data, bones.GetBoneObject(c[0]), bones.GetBoneObject(c[1]));
                    method.SetAttach(bones.GetCorrelationBoneObject(c[0]));
                    return method;
                default:
                    // Any other number of entries logs the path and returns null.
                    Debug.LogWarning("格式有问题：" + data.m_path);
                    return null;
            }
        }
    }
}
