/*
 * Defines replaceable parts of a figure that belong to a FigureObject and know its gender.
 * FigurePartBase adds per-gender colour access through PartColorData. FigureBonePart links a set
 * of control points, chosen by 1-based id, to their SetPointData, so one BonePointData can drive
 * them together. FigureMeshPart swaps skinned meshes under a parent and rebinds their bones to the
 * owner's skeleton, attaching Follow components to bones it cannot map directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ALLATRO.Nuwa
{
    public abstract class FigurePart : FigureBase
    {
        public abstract override void Enter();

        public abstract override void Exit();
    }

    public abstract class FigurePartBase : FigurePart
    {
        protected readonly int m_gender = 0;

        public FigurePartBase(FigureObject owner, int type)
        {
            Owner = owner;
            Type = type;
            // The gender is read once here and serves as the index into the per-gender arrays of
            // ColorData.
            m_gender = (int)Owner.Gender;
        }

        public FigureObject Owner { get; protected set; }
        public int Type { get; protected set; }
        public PartColorData ColorData { get; set; }

        public virtual void SetColor(int index)
        {
            // Does nothing without ColorData. Otherwise the index picks one of the preset colours,
            // and the subclass's SetColor(Color) applies it.
            if (null != ColorData)
            {
                SetColor(ColorData.m_colors[index]);
            }
        }

        public virtual Color GetColor()
        {
            if(null != ColorData)
            {
                // Reads the colour property named for this gender from that gender's material.
                return ColorData.m_material[m_gender].GetColor(ColorData.m_materialsIndexName[m_gender]);
            }

            // Without ColorData the result is default(Color), with all channels zero.
            return default(Color);
        }

        public abstract override void Enter();
        public abstract override void Exit();
        public abstract void SetAction(bool action);
        public abstract void SetPartData<T>(T data);
        public abstract void SetColor(Color color);
    }

    public class FigureBonePart : FigurePartBase
    {
        /// <summary>
        /// Maps each node name to that node's SetPointData. It stays null when the part is built
        /// without ids.
        /// </summary>
        protected readonly Dictionary<string, UnityAction<AxisValueData[]>> m_pointAction = null;

        public FigureBonePart(FigureObject owner, int type, int[] ids)
            : base(owner, type)
        {
            if (null != ids)
            {
                m_pointAction = new Dictionary<string, UnityAction<AxisValueData[]>>();

                for (int i = 0; i < ids.Length; i++)
                {
                    // Ids are 1-based: id 3 selects Owner.Point[2]. A repeated node name makes
                    // Dictionary.Add throw.
                    FigureBonePoint tip = Owner.Point[ids[i] - 1];

                    m_pointAction.Add(tip.NodeName, tip.SetPointData);
                }
            }
        }

        public override void Enter()
        {
        }

        public override void Exit()
        {
        }

        public override void SetAction(bool action)
        {

        }

        public override void SetPartData<T>(T data)
        {

        }

        public override void SetColor(Color color)
        {

        }

        protected void SetPartBoneData(BonePointData data)
        {
            // Each linked node receives the entry stored under its name. SetPointData ignores a
            // null result.
            foreach (var item in m_pointAction)
            {
                AxisValueData[] axes = data.GetFaceNodeData(item.Key);
                item.Value(axes);
            }
        }
    }

    public class FigureMeshPart : FigurePartBase
    {
        /// <summary>
        /// Names of mesh roots already rebound, so each name is processed only once per part.
        /// </summary>
        protected readonly List<string> m_existed = null;

        protected Color m_currentColor;
        protected Transform m_currentMesh = null;
        protected Material m_currentMaterial = null;

        public FigureMeshPart(FigureObject owner, int type)
            : base(owner, type)
        {
            m_existed = new List<string>();
        }

        public Transform Parent { get; set; }

        public override void Enter()
        {

        }

        public override void Exit()
        {

        }

        public override void SetAction(bool action)
        {
            if (null != m_currentMesh) m_currentMesh.gameObject.SetActive(action);
        }

        public override void SetPartData<T>(T data)
        {

        }

        public override void SetColor(Color color)
        {

        }

        protected void SetMeshBones(Transform target)
        {
            // The check is by name, so a different object that shares a name with an earlier one
            // is skipped as well.
            if (m_existed.Contains(target.name)) return;
            m_existed.Add(target.name);

            SkinnedMeshRenderer[] renderers = target.GetComponentsInChildren<SkinnedMeshRenderer>();

            for (int i = 0; i < renderers.Length; i++)
            {
                if (null != renderers[i].rootBone)
                {
                    Transform rbone = Owner.Bones.GetBoneObject(renderers[i].rootBone.name);
                    if (null != rbone)
                    {
                        // Already bound to this skeleton, so this renderer is skipped.
                        if (renderers[i].rootBone == rbone)
                            continue;

                        renderers[i].rootBone = rbone;
                    }
                    else
                    {
                        // The renderer keeps its own root bone, which is tied to a skeleton bone
                        // through MonitorTheBone.
                        MonitorTheBone(renderers[i].rootBone);
                    }
                }

                
                // A new array is built and then assigned as a whole. Entries for null source bones
                // stay null.
                Transform[] bones = new Transform[renderers[i].bones.Length];
                for (int j = 0; j < renderers[i].bones.Length; j++)
                {
                    if (null == renderers[i].bones[j])
                    {
                        Debug.LogWarning("该对象" + renderers[i].name + "的第" + j + "号节点为空！");
                        continue;
                    }

                    Transform skbone = Owner.Bones.GetBoneObject(renderers[i].bones[j].name);
                    if (null != skbone)
                    {
                        bones[j] = skbone;
                    }
                    else
                    {
                        MonitorTheBone(bones[j] = renderers[i].bones[j]);
                    }
                }
                renderers[i].bones = bones;
            }
        }

        protected void MonitorTheBone(Transform bone)
        {
            // Drops the text up to the first '_': "Hair_Neck" becomes "Neck". Without a '_',
            // IndexOf gives -1 and the whole name is used.
            string name = bone.name.Substring(bone.name.IndexOf('_') + 1);

            Transform lastBone = Owner.Bones.GetBoneObject(name);

            if (null != lastBone)
            {
                // A Follow aimed at the skeleton bone is added only when the stripped name exists
                // in the skeleton; otherwise nothing is attached.
                bone.gameObject.AddComponent<Follow>().SetTarget(lastBone);
            }
        }

        /// <summary>
        /// 更换身体等等组件
        /// </summary>
        /// <param name="replace">替换的组件，为空时表示一个都不穿</param>
        protected virtual void SetPartMeshData(Transform replace)
        {
            if (null != m_currentMesh)
            {
                // The outgoing mesh is only hidden, not destroyed.
                m_currentMesh.gameObject.SetActive(false);
                m_currentMesh = null;
                m_currentMaterial = null;
            }

            if (null != replace)
            {
                m_currentMesh = replace;
                // Moves the mesh under Parent before rebinding its bones and showing it.
                m_currentMesh.parent = Parent;

                SetMeshBones(m_currentMesh);
                m_currentMesh.gameObject.SetActive(true);
            }
        }
    }
}
