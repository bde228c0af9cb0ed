/*
 * Wraps a character model. ModelObject indexes every Transform under the root by name through
 * BoneNodes, then turns each NodeInfoData path into a bone point with ModelPoint.Create, keeping a
 * name array parallel to Points. Face data is applied by node name: each point gets its position,
 * rotation and scale triples through SetPointData, which hands them to the abstract
 * relative-change methods that concrete point types implement. GetPointValue turns an absolute
 * value into an offset from a point's starting local value.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace ALLATRO.Nuwa.Old
{
    /// <summary>
    /// 角色模型
    /// </summary>
    public class ModelObject
    {
        protected readonly Transform m_rootNode = null;
        protected readonly Transform m_headRootNode = null;
        protected readonly string[] m_nodeNames = null;

        /// <summary>
        /// Bones must be built before the head lookup and before ModelPoint.Create, which reads
        /// owner.Bones; male is cast directly to GenderType.
        /// </summary>
        public ModelObject(int male, Transform root, string head, NodeInfoData[] datas)
        {
            Gender = (GenderType)male;
            m_rootNode = root;
            Bones = new BoneNodes(m_rootNode);
            m_headRootNode = Bones.GetBoneObject(head);
            Points = new ModelBonePoint[datas.Length];
            m_nodeNames = new string[datas.Length];

            for (int i = 0; i < datas.Length; ++i)
            {
                Points[i] = ModelPoint.Create(this, datas[i], m_headRootNode);
                // Points and m_nodeNames share index i, which SetWholeFace, SetPartFace and
                // GetPoint rely on to map names to points.
                m_nodeNames[i] = Points[i].NodeName;
            }
        }

        /// <summary>
        /// 当前的性别
        /// </summary>
        public GenderType Gender { get; protected set; }
        public BoneNodes Bones { get; protected set; }
        public ModelBonePoint[] Points { get; protected set; }

        /// <summary>
        /// Walks every point in order and asks data for its node name; a name missing from data
        /// logs a warning and applies three zeroed triples instead of skipping the point.
        /// </summary>
        public void SetWholeFace(BonePointData data)
        {
            for (int i = 0; i < Points.Length; ++i)
            {
                AxisValueData[] Data = data.GetFaceNodeData(m_nodeNames[i]);
                Points[i].SetPointData(Data);
            }
        }

        /// <summary>
        /// Updates only the points named in data and leaves the rest as they are; each name must
        /// appear in m_nodeNames, because the index is used directly.
        /// </summary>
        public void SetPartFace(BonePointData data)
        {
            foreach (var Name in data.m_name)
            {
                int index = Array.IndexOf(m_nodeNames,Name);
                Points[index].SetPointData(data.GetFaceNodeData(Name));
            }
        }

        /// <summary>
        /// nodename must equal a point's NodeName exactly, since the Array.IndexOf result indexes
        /// Points directly.
        /// </summary>
        public ModelBonePoint GetPoint(string nodename)
        {
            return Points[Array.IndexOf(m_nodeNames, nodename)];
        }

        /// <summary>
        /// Every branch computes the same result: value minus the point's starting local component
        /// for aType and xyz. For example, value 1.5 against a start of 1.0 returns 0.5, the offset
        /// from the bone's start.
        /// </summary>
        public double GetPointValue(string nodename, AxisType aType, AxisXYZType xyz,double value)
        {
            ModelBonePoint p = GetPoint(nodename);
            switch (aType)
            {
                case AxisType.Position:
                    if (xyz == AxisXYZType.X)
                    {
                        return value - p.GetStartLocal(aType, xyz);
                    }
                    else if (AxisXYZType.Y == xyz)
                    {
                        return value - p.GetStartLocal(aType, xyz);
                    }
                    else
                    {
                        return value - p.GetStartLocal(aType, xyz);
                    }
                case AxisType.Rotation:
                    if (xyz == AxisXYZType.X)
                    {
                        return value - p.GetStartLocal(aType, xyz);
                    }
                    else if (AxisXYZType.Y == xyz)
                    {
                        return value - p.GetStartLocal(aType, xyz);
                    }
                    else
                    {
                        return value - p.GetStartLocal(aType, xyz);
                    }
                default:
                    if (xyz == AxisXYZType.X)
                    {
                        return value - p.GetStartLocal(aType, xyz);
                    }
                    else if (AxisXYZType.Y == xyz)
                    {
                        return value - p.GetStartLocal(aType, xyz);
                    }
                    else
                    {
                        return value - p.GetStartLocal(aType, xyz);
                    }
            }
        }

        /// <summary>
        /// 针对头骨骼的包装
        /// </summary>
        public class BoneNodes
        {
            protected readonly Transform m_rootBone = null;
            protected readonly Dictionary<string, Transform> m_allBones = null;
            protected readonly string[] m_prefixName = null; //关联的name

            /// <summary>
            /// GetComponentsInChildren also returns the root's own Transform and by default leaves
            /// out inactive children; when two bones share a name, the later one overwrites the
            /// earlier entry.
            /// </summary>
            public BoneNodes(Transform parent)
            {
                m_rootBone = parent;
                m_allBones = new Dictionary<string, Transform>();
                Transform[] tfs = m_rootBone.GetComponentsInChildren<Transform>();
                for (int i = 0; i < tfs.Length; ++i)
                {
                    m_allBones[tfs[i].name] = tfs[i];
                }

                // The only prefix in use; GetCorrelationBoneObject returns one slot per prefix.
                m_prefixName = new string[] { "Hair_" };
            }

            public Transform GetBoneObject(string name)
            {
                // Drops everything from the last space on, so Eye_L (1) is looked up as Eye_L; a
                // name without a space is kept whole.
                int idx = name.LastIndexOf(' ');
                if (0 <= idx) name = name.Remove(idx);

                if (m_allBones.ContainsKey(name))
                {
                    return m_allBones[name];
                }
                else
                {
                    // A missing name returns null; the error is logged only when no root was
                    // given.
                    if (null == m_rootBone)
                    {
                        Debug.LogError("还未设置根节点");
                    }
                    return null;
                }
            }

            /// <summary>
            /// With the single prefix, Brow yields a one-slot array holding the Hair_Brow bone, or
            /// null there when no such bone exists.
            /// </summary>
            public Transform[] GetCorrelationBoneObject(string name)
            {
                Transform[] result = new Transform[m_prefixName.Length];
                for (int i = 0; i < m_prefixName.Length; ++i)
                {
                    result[i] = GetBoneObject(m_prefixName[i] + name);
                }
                return result;
            }
        }
    }

    public class ModelPoint
    {
        /// <summary>
        /// Splits m_path on ';' and keeps the text after the last '/' of each part, so
        /// Head/Eye_L;Head/Eye_R gives Eye_L and Eye_R. One name makes a centre point and two make
        /// a left/right pair whose attachments come from the first name; any other count logs an
        /// error and returns null.
        /// </summary>
        public static ModelBonePoint Create(ModelObject owner, NodeInfoData data, Transform head)
        {
            string[] arr = data.m_path.Split(';');
            for (int i = 0; i < arr.Length; ++i)
            {
                arr[i] = arr[i].Substring(arr[i].LastIndexOf('/') + 1);
            }
            if (arr.Length == 1)
            {
                ModelBonePoint_Centre result = new ModelBonePoint_Centre(owner, owner.Bones.GetBoneObject(arr[0]));
                result.SetAttach(owner.Bones.GetCorrelationBoneObject(arr[0]));
                return result;
            }
            else if (arr.Length == 2)
            {
                ModelBonePoint_LR bp = new ModelBonePoint_LR(owner, owner.Bones.GetBoneObject(arr[0]), owner.Bones.GetBoneObject(arr[1]));
                bp.SetAttach(owner.Bones.GetCorrelationBoneObject(arr[0]));
                return bp;
            }
            else
            {
                Debug.LogError("格式有问题：" + data.m_path);
                return null;
            }
        }

        /// <summary>
        /// 临时处理目标点
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static Transform GetTarget(string path, Transform head)
        {
            // Treats each '/' segment as a direct child lookup from the previous node, so a/b
            // returns the child b of head's child a.
            string[] arr = path.Split('/');
            Transform n = head;
            for (int i = 0; i < arr.Length; ++i)
            {
                n = n.Find(arr[i]);
            }
            return n;
        }
    }

    /// <summary>
    /// 每个点的基类
    /// </summary>
    public abstract class ModelPointBase
    {
        protected readonly ModelObject m_owner;
        public ModelPointBase(ModelObject owner)
        {
            m_owner = owner;
        }
    }

    /// <summary>
    /// 骨骼操作相关
    /// </summary>
    public abstract class ModelBonePoint : ModelPointBase, ModelBonePoint.IChangeTransformRelative
    {
        /// <summary>
        /// Set by subclasses; ModelObject matches face data against it.
        /// </summary>
        public string NodeName { get; protected set; }
        public bool IsLR { get; protected set; }

        public abstract float GetStartLocal(AxisType axis, AxisXYZType xyz);
        public abstract void SetAttach(params Transform[] nodes);

        /// <summary>
        /// Nine relative setters, one per axis of position, rotation and scale, which SetPointData
        /// drives in that order.
        /// </summary>
        public interface IChangeTransformRelative
        {
            void RChangePositionX(float single);
            void RChangePositionY(float single);
            void RChangePositionZ(float single);
            void RChangeRotationX(float single);
            void RChangeRotationY(float single);
            void RChangeRotationZ(float single);
            void RChangeScaleX(float single);
            void RChangeScaleY(float single);
            void RChangeScaleZ(float single);
        }
        public abstract void RChangePositionX(float single);
        public abstract void RChangePositionY(float single);
        public abstract void RChangePositionZ(float single);
        public abstract void RChangeRotationX(float single);
        public abstract void RChangeRotationY(float single);
        public abstract void RChangeRotationZ(float single);
        public abstract void RChangeScaleX(float single);
        public abstract void RChangeScaleY(float single);
        public abstract void RChangeScaleZ(float single);

        public ModelBonePoint(ModelObject owner) : base(owner) { }

        /// <summary>
        /// axes must hold at least three entries, position then rotation then scale, each narrowed
        /// from double to float; null leaves the point unchanged.
        /// </summary>
        public void SetPointData(AxisValueData[] axes)
        {
            if (axes == null) return;
            RChangePositionX((float)axes[0].x);
            RChangePositionY((float)axes[0].y);
            RChangePositionZ((float)axes[0].z);
            RChangeRotationX((float)axes[1].x);
            RChangeRotationY((float)axes[1].y);
            RChangeRotationZ((float)axes[1].z);
            RChangeScaleX((float)axes[2].x);
            RChangeScaleY((float)axes[2].y);
            RChangeScaleZ((float)axes[2].z);
        }
    }
}
