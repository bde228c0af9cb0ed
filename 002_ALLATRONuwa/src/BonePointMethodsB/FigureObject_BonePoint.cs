/*
 * Applies single-axis pose values to bone transforms, either for one centre bone or for a mirrored
 * left/right pair. NodeTransform maps an AxisType to a transform's local position, Euler angles or
 * scale. BonePoint wraps one such node, records its start vectors, and copies each component write
 * onto every attached transform. ParameterSingleBP carries an axis, a component and a value; the +
 * and - operators on BonePoint set that component to the start value plus or minus the value. The
 * two FigureBonePoint classes route the base class's R and A calls into these operators and
 * indexers, each reusing one ParameterSingleBP instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BonePointMethodsB
{
	/// <summary>
	/// Mutable carrier for one axis, one component and one value. The figure points keep a single
	/// instance and refill it before each operator call, so a caller must not hold on to it
	/// expecting the values to stay.
	/// </summary>
	public class ParameterSingleBP
	{
		public ALLATRO.Nuwa.AxisType Axis { get; set; }
		public ALLATRO.Nuwa.AxisXYZType XYZ { get; set; }
		public float Value { get; set; }
		/// <summary>
		/// This getter has side effects: it overwrites all three properties and returns the same
		/// instance. That lets a call site fill the carrier and pass it to an operator in one
		/// expression.
		/// </summary>
		public ParameterSingleBP this[ALLATRO.Nuwa.AxisType axis, ALLATRO.Nuwa.AxisXYZType xyz, float value] 
		{
			get 
			{
				this.Axis = axis;
				this.XYZ = xyz;
				this.Value = value;
				return this;
			}
		}
		public void Set(ALLATRO.Nuwa.AxisType axis, ALLATRO.Nuwa.AxisXYZType xyz, float value) 
		{
			this.Axis = axis;
			this.XYZ = xyz;
			this.Value = value;
		}
	}

	/// <summary>
	/// Gives index access to a transform's local position, Euler angles and scale by AxisType,
	/// which lets BonePoint handle all three with the same code.
	/// </summary>
	public class NodeTransform
	{
		public NodeTransform(Transform transform)
		{
			this.Target = transform;
		}
		public Transform Target { get; protected set; }

		/// <summary>
		/// For an AxisType outside the three cases, get returns Vector3.negativeInfinity and set
		/// does nothing.
		/// </summary>
		public Vector3 this[ALLATRO.Nuwa.AxisType axis]
		{
			get
			{
				switch(axis)
				{
					case ALLATRO.Nuwa.AxisType.Position : return this.Target.localPosition; 
					case ALLATRO.Nuwa.AxisType.Rotation : return this.Target.localEulerAngles; 
					case ALLATRO.Nuwa.AxisType.Scale : return this.Target.localScale; 
				}
				return Vector3.negativeInfinity;
			}
			set
			{
				switch(axis)
				{
					case ALLATRO.Nuwa.AxisType.Position : this.Target.localPosition = value; break;
					case ALLATRO.Nuwa.AxisType.Rotation : this.Target.localEulerAngles = value; break;
					case ALLATRO.Nuwa.AxisType.Scale : this.Target.localScale = value; break;
				}
			}
		}
	}

	public class BonePoint
	{
		/// <summary>
		/// Scratch vector shared by the indexer setter. It holds the node's current vector while
		/// one component is replaced.
		/// </summary>
		protected Vector3 m_target;
		protected readonly NodeTransform m_nodeObject = null;
		/// <summary>
		/// Three start vectors captured at construction and indexed by (int)AxisType. The
		/// constructor casts 0, 1 and 2 to AxisType, so the enum's integer values decide which slot
		/// holds position, rotation and scale.
		/// </summary>
		protected readonly Vector3[] m_startLocal = null;
		/// <summary>
		/// Followers keyed by transform name. Dictionary.Add throws on a repeated key, so two
		/// attachments with the same name cannot both be added.
		/// </summary>
		protected readonly Dictionary<string, NodeTransform> m_attach = null;

		public BonePoint(Transform nodeObject)
		{
			this.m_nodeObject = new NodeTransform(nodeObject);

			this.m_startLocal = new Vector3[3];
			for(int i = 0; i < 3; i ++) this.m_startLocal[i] = this.m_nodeObject[(ALLATRO.Nuwa.AxisType)i];

			this.m_attach = new Dictionary<string, NodeTransform>();

			this.m_target = new Vector3();
		}

		/// <summary>
		/// Set-only indexer. It reads the node's current vector, replaces component (int)xyz (0, 1
		/// or 2 for x, y or z, because Vector3's indexer throws for any other value), writes the
		/// vector back, then writes the same full vector to every attached transform. Attached
		/// transforms therefore take on the node's other two components as well.
		/// </summary>
		public float this[ALLATRO.Nuwa.AxisType axis, ALLATRO.Nuwa.AxisXYZType xyz]
		{
			set
			{
				this.m_target = this.m_nodeObject[axis];
				this.m_target[(int)xyz] = value;
				this.m_nodeObject[axis] = this.m_target;

				foreach(NodeTransform one in this.m_attach.Values) one[axis] = this.m_target;
			}
		}

		public NodeTransform NodeObject
		{
			get
			{
				return this.m_nodeObject;
			}
		}

		/// <summary>
		/// Null entries are skipped. Calling this again with a transform already attached, or with
		/// another transform of the same name, throws from Dictionary.Add.
		/// </summary>
		public void AddAttach(params Transform[] nodes)
		{
			for(int i = 0; i < nodes.Length; i ++) 
			{
				if(null != nodes[i])
				{
					this.m_attach.Add(nodes[i].name, new NodeTransform(nodes[i]));
				}
			}
		}

		public float GetStartLocal(ALLATRO.Nuwa.AxisType axis, ALLATRO.Nuwa.AxisXYZType xyz) 
		{
			return this.m_startLocal[(int)axis][(int)xyz];
		}

		/// <summary>
		/// Sets the component to start plus value, not current plus value, and returns the same
		/// instance. So `bp += p` reassigns the same object: with a start of 0.1 and a value of 0.2
		/// the component becomes 0.3, and repeating the call leaves it at 0.3.
		/// </summary>
		public static BonePoint operator +(BonePoint bp, ParameterSingleBP singleBP) 
		{
			bp[singleBP.Axis, singleBP.XYZ] = bp.GetStartLocal(singleBP.Axis, singleBP.XYZ) + singleBP.Value;
			return bp;
		}
		/// <summary>
		/// Mirror of operator +: the component becomes start minus value, so a start of 0.1 and a
		/// value of 0.2 give -0.1.
		/// </summary>
		public static BonePoint operator -(BonePoint bp, ParameterSingleBP singleBP) 
		{
			bp[singleBP.Axis, singleBP.XYZ] = bp.GetStartLocal(singleBP.Axis, singleBP.XYZ) - singleBP.Value;
			return bp;
		}

	}

	/// <summary>
	/// Single-bone figure point that delegates all transform writes to one BonePoint, so attached
	/// transforms follow every change.
	/// </summary>
	public class FigureBonePoint_Centre : ALLATRO.Nuwa.FigureBonePoint
	{
		protected BonePoint m_bonePoint = null;
		protected readonly ParameterSingleBP m_singleBP = null;

		/// <summary>
		/// nodeObject must be non-null. Its name becomes NodeName, and its pose at this moment
		/// becomes the BonePoint's start pose.
		/// </summary>
		public FigureBonePoint_Centre(ALLATRO.Nuwa.NodeInfoData data, Transform nodeObject, ALLATRO.Nuwa.FigureObject.BoneNodes bones) : base(data)
		{
			this.m_bonePoint = new BonePoint(nodeObject);
			this.m_singleBP = new ParameterSingleBP();

			this.NodeName = nodeObject.name;
		}

		public override void Enter()
		{
		}

		public override void Exit()
		{
		}

		public override void ChangeForm_1(float value)
		{
			base.ChangeForm_1(value);
		}

		public override void ChangeForm_2(float value)
		{
			base.ChangeForm_2(value);
		}

		public override void ChangeForm_3(float value)
		{
			base.ChangeForm_3(value);
		}

		public override void ChangeForm(int index, float value)
		{
			base.ChangeForm(index, value);
		}

		/// <summary>
		/// Forwards to BonePoint.AddAttach, so null nodes are skipped and duplicate names throw.
		/// </summary>
		public override void SetAttach(params Transform[] nodes)
		{
			this.m_bonePoint.AddAttach(nodes);
		}

		/// <summary>
		/// Every branch returns the value minus the matching start component. For example, a start
		/// rotation x of 15 and a value of 40 give 25.
		/// </summary>
		public override double GetPointValue(ALLATRO.Nuwa.AxisType aType, ALLATRO.Nuwa.AxisXYZType xyz, double value)
		{
			switch(aType)
			{
				case ALLATRO.Nuwa.AxisType.Position : 
				{
					if(ALLATRO.Nuwa.AxisXYZType.X == xyz) 
					{
						return value - this.m_bonePoint.GetStartLocal(aType, xyz);
					}
					else if(ALLATRO.Nuwa.AxisXYZType.Y == xyz) 
					{
						return value - this.m_bonePoint.GetStartLocal(aType, xyz);
					}
					else 
					{
						return value - this.m_bonePoint.GetStartLocal(aType, xyz);
					}
				} 
				case ALLATRO.Nuwa.AxisType.Rotation : 
				{
					if(ALLATRO.Nuwa.AxisXYZType.X == xyz) 
					{
						return value - this.m_bonePoint.GetStartLocal(aType, xyz);
					}
					else if(ALLATRO.Nuwa.AxisXYZType.Y == xyz) 
					{
						return value - this.m_bonePoint.GetStartLocal(aType, xyz);
					}
					else 
					{
						return value - this.m_bonePoint.GetStartLocal(aType, xyz);
					}
				} 
			}

			if(ALLATRO.Nuwa.AxisXYZType.X == xyz) 
			{
				return value - this.m_bonePoint.GetStartLocal(aType, xyz);
			}
			else if(ALLATRO.Nuwa.AxisXYZType.Y == xyz) 
			{
				return value - this.m_bonePoint.GetStartLocal(aType, xyz);
			}
			else 
			{
				return value - this.m_bonePoint.GetStartLocal(aType, xyz);
			}
		}

		/// <summary>
		/// Position X and rotation Y and Z subtract the start component, while every other case
		/// adds it. For example, with a start position y of 0.5, a value of 0.2 gives 0.7, while
		/// with a start position x of 0.5 the same value gives -0.3.
		/// </summary>
		public override double GetFormValue(ALLATRO.Nuwa.AxisType aType, ALLATRO.Nuwa.AxisXYZType xyz, double value)
		{
			switch(aType)
			{
				case ALLATRO.Nuwa.AxisType.Position : 
				{
					if(ALLATRO.Nuwa.AxisXYZType.X == xyz) 
					{
						return value - this.m_bonePoint.GetStartLocal(aType, xyz);
					}
					else if(ALLATRO.Nuwa.AxisXYZType.Y == xyz) 
					{
						return value + this.m_bonePoint.GetStartLocal(aType, xyz);
					}
					else 
					{
						return value + this.m_bonePoint.GetStartLocal(aType, xyz);
					}
				} 
				case ALLATRO.Nuwa.AxisType.Rotation : 
				{
					if(ALLATRO.Nuwa.AxisXYZType.X == xyz) 
					{
						return value + this.m_bonePoint.GetStartLocal(aType, xyz);
					}
					else if(ALLATRO.Nuwa.AxisXYZType.Y == xyz) 
					{
						return value - this.m_bonePoint.GetStartLocal(aType, xyz);
					}
					else 
					{
						return value - this.m_bonePoint.GetStartLocal(aType, xyz);
					}
				} 
			}

			if(ALLATRO.Nuwa.AxisXYZType.X == xyz) 
			{
				return value + this.m_bonePoint.GetStartLocal(aType, xyz);
			}
			else if(ALLATRO.Nuwa.AxisXYZType.Y == xyz) 
			{
				return value + this.m_bonePoint.GetStartLocal(aType, xyz);
			}
			else 
			{
				return value + this.m_bonePoint.GetStartLocal(aType, xyz);
			}
		}

        /// <summary>
        /// The indexer fills the shared carrier, and += sets local x to the start x plus single,
        /// then copies the vector to attached transforms. All nine R methods follow this pattern
        /// for their own axis and component.
        /// </summary>
        public override void RChangePositionX(float single)
        {
			this.m_bonePoint += this.m_singleBP[ALLATRO.Nuwa.AxisType.Position, ALLATRO.Nuwa.AxisXYZType.X, single];
        }

        public override void RChangePositionY(float single)
        {
			this.m_bonePoint += this.m_singleBP[ALLATRO.Nuwa.AxisType.Position, ALLATRO.Nuwa.AxisXYZType.Y, single];
        }

        public override void RChangePositionZ(float single)
        {
			this.m_bonePoint += this.m_singleBP[ALLATRO.Nuwa.AxisType.Position, ALLATRO.Nuwa.AxisXYZType.Z, single];
        }

        public override void RChangeRotationX(float single)
        {
			this.m_bonePoint += this.m_singleBP[ALLATRO.Nuwa.AxisType.Rotation, ALLATRO.Nuwa.AxisXYZType.X, single];
        }

        public override void RChangeRotationY(float single)
        {
			this.m_bonePoint += this.m_singleBP[ALLATRO.Nuwa.AxisType.Rotation, ALLATRO.Nuwa.AxisXYZType.Y, single];
        }

        public override void RChangeRotationZ(float single)
        {
			this.m_bonePoint += this.m_singleBP[ALLATRO.Nuwa.AxisType.Rotation, ALLATRO.Nuwa.AxisXYZType.Z, single];
        }

        public override void RChangeScaleX(float single)
        {
			this.m_bonePoint += this.m_singleBP[ALLATRO.Nuwa.AxisType.Scale, ALLATRO.Nuwa.AxisXYZType.X, single];
        }

        public override void RChangeScaleY(float single)
        {
			this.m_bonePoint += this.m_singleBP[ALLATRO.Nuwa.AxisType.Scale, ALLATRO.Nuwa.AxisXYZType.Y, single];
        }

        public override void RChangeScaleZ(float single)
        {
			this.m_bonePoint += this.m_singleBP[ALLATRO.Nuwa.AxisType.Scale, ALLATRO.Nuwa.AxisXYZType.Z, single];
        }

        /// <summary>
        /// Writes an absolute value with the sign flipped, so 0.4 becomes a local x of -0.4.
        /// Position Y and Z keep the sign.
        /// </summary>
        public override void AChangePositionX(float single)
        {
			if(single == float.NaN) return;
			this.m_bonePoint[ALLATRO.Nuwa.AxisType.Position, ALLATRO.Nuwa.AxisXYZType.X] = -single;
        }

        public override void AChangePositionY(float single)
        {
			if(single == float.NaN) return;
			this.m_bonePoint[ALLATRO.Nuwa.AxisType.Position, ALLATRO.Nuwa.AxisXYZType.Y] = single;
        }

        public override void AChangePositionZ(float single)
        {
			if(single == float.NaN) return;
			this.m_bonePoint[ALLATRO.Nuwa.AxisType.Position, ALLATRO.Nuwa.AxisXYZType.Z] = single;
        }

        public override void AChangeRotationX(float single)
        {
			if(single == float.NaN) return;
			this.m_bonePoint[ALLATRO.Nuwa.AxisType.Rotation, ALLATRO.Nuwa.AxisXYZType.X] = single;
        }

        /// <summary>
        /// Rotation Y is also stored negated, while rotation X and Z and all scale components take
        /// the value as given.
        /// </summary>
        public override void AChangeRotationY(float single)
        {
			if(single == float.NaN) return;
			this.m_bonePoint[ALLATRO.Nuwa.AxisType.Rotation, ALLATRO.Nuwa.AxisXYZType.Y] = -single;
        }

        public override void AChangeRotationZ(float single)
        {
			if(single == float.NaN) return;
			this.m_bonePoint[ALLATRO.Nuwa.AxisType.Rotation, ALLATRO.Nuwa.AxisXYZType.Z] = single;
        }

        public override void AChangeScaleX(float single)
        {
			if(single == float.NaN) return;
			this.m_bonePoint[ALLATRO.Nuwa.AxisType.Scale, ALLATRO.Nuwa.AxisXYZType.X] = single;
        }

        public override void AChangeScaleY(float single)
        {
			if(single == float.NaN) return;
			this.m_bonePoint[ALLATRO.Nuwa.AxisType.Scale, ALLATRO.Nuwa.AxisXYZType.Y] = single;
        }

        public override void AChangeScaleZ(float single)
        {
			if(single == float.NaN) return;
			this.m_bonePoint[ALLATRO.Nuwa.AxisType.Scale, ALLATRO.Nuwa.AxisXYZType.Z] = single;
        }
	}

	/// <summary>
	/// Figure point for a left/right pair of bones, each wrapped in its own BonePoint. Position X
	/// and rotation Y and Z are mirrored between the two sides, while the other components move
	/// both sides the same way.
	/// </summary>
	public class FigureBonePoint_LR : ALLATRO.Nuwa.FigureBonePoint
	{
		protected BonePoint m_leftBonePoint = null; 
		protected BonePoint m_rightBonePoint = null;
		protected readonly ParameterSingleBP m_singleBP = null;

		/// <summary>
		/// NodeName is the left bone's name up to its last underscore, followed by "_L". For
		/// example, "Brow_Left" gives "Brow_L". A name with no underscore makes LastIndexOf return
		/// -1, and Substring(0, -1) then throws.
		/// </summary>
		public FigureBonePoint_LR(ALLATRO.Nuwa.NodeInfoData data, Transform left, Transform right) : base(data)
		{
			this.m_leftBonePoint = new BonePoint(left);
			this.m_rightBonePoint = new BonePoint(right);
			this.m_singleBP = new ParameterSingleBP();

			this.NodeName = left.name.Substring(0, left.name.LastIndexOf('_')) + "_L";
		}

		public override void Enter()
		{
			
		}

		public override void Exit()
		{
			
		}

		public override void ChangeForm_1(float value)
		{
			base.ChangeForm_1(value);
		}

		public override void ChangeForm_2(float value)
		{
			base.ChangeForm_2(value);
		}

		public override void ChangeForm_3(float value)
		{
			base.ChangeForm_3(value);
		}

		public override void ChangeForm(int index, float value)
		{
			base.ChangeForm(index, value);
		}

		/// <summary>
		/// Left followers are the given nodes. Each right follower is the sibling under the same
		/// parent whose name has the part after the last underscore replaced by "_R". A null node,
		/// or a sibling that Find does not locate, leaves a null slot that AddAttach skips. A
		/// non-null node without a parent throws, because Find is then called on null.
		/// </summary>
		public override void SetAttach(params Transform[] nodes)
		{
			this.m_leftBonePoint.AddAttach(nodes);
			Transform[] _rights = new Transform[nodes.Length];
			for(int i = 0; i < nodes.Length; i ++) 
			{
				if(null != nodes[i])
				{
					_rights[i] = nodes[i].parent.Find(nodes[i].name.Substring(0, nodes[i].name.LastIndexOf('_')) + "_R");
				}
			}
			this.m_rightBonePoint.AddAttach(_rights);
		}

		/// <summary>
		/// Every branch subtracts the left bone's start component; the right bone's start values
		/// are not used here.
		/// </summary>
		public override double GetPointValue(ALLATRO.Nuwa.AxisType aType, ALLATRO.Nuwa.AxisXYZType xyz, double value)
		{
			switch(aType)
			{
				case ALLATRO.Nuwa.AxisType.Position : 
				{
					if(ALLATRO.Nuwa.AxisXYZType.X == xyz) 
					{
						return value - this.m_leftBonePoint.GetStartLocal(aType, xyz);
					}
					else if(ALLATRO.Nuwa.AxisXYZType.Y == xyz) 
					{
						return value - this.m_leftBonePoint.GetStartLocal(aType, xyz);
					}
					else 
					{
						return value - this.m_leftBonePoint.GetStartLocal(aType, xyz);
					}
				} 
				case ALLATRO.Nuwa.AxisType.Rotation : 
				{
					if(ALLATRO.Nuwa.AxisXYZType.X == xyz) 
					{
						return value - this.m_leftBonePoint.GetStartLocal(aType, xyz);
					}
					else if(ALLATRO.Nuwa.AxisXYZType.Y == xyz) 
					{
						return value - this.m_leftBonePoint.GetStartLocal(aType, xyz);
					}
					else 
					{
						return value - this.m_leftBonePoint.GetStartLocal(aType, xyz);
					}
				} 
			}

			if(ALLATRO.Nuwa.AxisXYZType.X == xyz) 
			{
				return value - this.m_leftBonePoint.GetStartLocal(aType, xyz);
			}
			else if(ALLATRO.Nuwa.AxisXYZType.Y == xyz) 
			{
				return value - this.m_leftBonePoint.GetStartLocal(aType, xyz);
			}
			else 
			{
				return value - this.m_leftBonePoint.GetStartLocal(aType, xyz);
			}
		}

		/// <summary>
		/// Position X and rotation Z negate the value and subtract the left start component.
		/// Rotation Y negates the value and adds the start component, and all other cases add it.
		/// For example, with a left start position x of 0.3, a value of 0.1 gives -0.4.
		/// </summary>
		public override double GetFormValue(ALLATRO.Nuwa.AxisType aType, ALLATRO.Nuwa.AxisXYZType xyz, double value)
		{
			switch(aType)
			{
				case ALLATRO.Nuwa.AxisType.Position : 
				{
					if(ALLATRO.Nuwa.AxisXYZType.X == xyz) 
					{
						return -value - this.m_leftBonePoint.GetStartLocal(aType, xyz);
					}
					else if(ALLATRO.Nuwa.AxisXYZType.Y == xyz) 
					{
						return value + this.m_leftBonePoint.GetStartLocal(aType, xyz);
					}
					else 
					{
						return value + this.m_leftBonePoint.GetStartLocal(aType, xyz);
					}
				} 
				case ALLATRO.Nuwa.AxisType.Rotation : 
				{
					if(ALLATRO.Nuwa.AxisXYZType.X == xyz) 
					{
						return value + this.m_leftBonePoint.GetStartLocal(aType, xyz);
					}
					else if(ALLATRO.Nuwa.AxisXYZType.Y == xyz) 
					{
						return -value + this.m_leftBonePoint.GetStartLocal(aType, xyz);
					}
					else 
					{
						return -value - this.m_leftBonePoint.GetStartLocal(aType, xyz);
					}
				} 
			}

			if(ALLATRO.Nuwa.AxisXYZType.X == xyz) 
			{
				return value + this.m_leftBonePoint.GetStartLocal(aType, xyz);
			}
			else if(ALLATRO.Nuwa.AxisXYZType.Y == xyz) 
			{
				return value + this.m_leftBonePoint.GetStartLocal(aType, xyz);
			}
			else 
			{
				return value + this.m_leftBonePoint.GetStartLocal(aType, xyz);
			}
		}

        /// <summary>
        /// The left side gets start plus single and the right side gets start minus single,
        /// mirroring the pair across x. With start x values of 0.3 and -0.3 and a single of 0.1,
        /// left becomes 0.4 and right becomes -0.4.
        /// </summary>
        public override void RChangePositionX(float single)
        {
			this.m_singleBP.Set(ALLATRO.Nuwa.AxisType.Position, ALLATRO.Nuwa.AxisXYZType.X, single);
			this.m_leftBonePoint += this.m_singleBP;
			this.m_rightBonePoint -= this.m_singleBP;
        }

        /// <summary>
        /// Position Y and Z, rotation X and all scale components add the same offset to both sides.
        /// </summary>
        public override void RChangePositionY(float single)
        {
			this.m_singleBP.Set(ALLATRO.Nuwa.AxisType.Position, ALLATRO.Nuwa.AxisXYZType.Y, single);
			this.m_leftBonePoint += this.m_singleBP;
			this.m_rightBonePoint += this.m_singleBP;
        }

        public override void RChangePositionZ(float single)
        {
			this.m_singleBP.Set(ALLATRO.Nuwa.AxisType.Position, ALLATRO.Nuwa.AxisXYZType.Z, single);
			this.m_leftBonePoint += this.m_singleBP;
			this.m_rightBonePoint += this.m_singleBP;
        }

        public override void RChangeRotationX(float single)
        {
			this.m_singleBP.Set(ALLATRO.Nuwa.AxisType.Rotation, ALLATRO.Nuwa.AxisXYZType.X, single);
			this.m_leftBonePoint += this.m_singleBP;
			this.m_rightBonePoint += this.m_singleBP;
        }

        /// <summary>
        /// Rotation Y and Z are mirrored like position X: left adds the offset and right subtracts
        /// it, each from its own start value.
        /// </summary>
        public override void RChangeRotationY(float single)
        {
			this.m_singleBP.Set(ALLATRO.Nuwa.AxisType.Rotation, ALLATRO.Nuwa.AxisXYZType.Y, single);
			this.m_leftBonePoint += this.m_singleBP;
			this.m_rightBonePoint -= this.m_singleBP;
        }

        public override void RChangeRotationZ(float single)
        {
			this.m_singleBP.Set(ALLATRO.Nuwa.AxisType.Rotation, ALLATRO.Nuwa.AxisXYZType.Z, single);
			this.m_leftBonePoint += this.m_singleBP;
			this.m_rightBonePoint -= this.m_singleBP;
        }

        public override void RChangeScaleX(float single)
        {
			this.m_singleBP.Set(ALLATRO.Nuwa.AxisType.Scale, ALLATRO.Nuwa.AxisXYZType.X, single);
			this.m_leftBonePoint += this.m_singleBP;
			this.m_rightBonePoint += this.m_singleBP;
        }

        public override void RChangeScaleY(float single)
        {
			this.m_singleBP.Set(ALLATRO.Nuwa.AxisType.Scale, ALLATRO.Nuwa.AxisXYZType.Y, single);
			this.m_leftBonePoint += this.m_singleBP;
			this.m_rightBonePoint += this.m_singleBP;
        }

        public override void RChangeScaleZ(float single)
        {
			this.m_singleBP.Set(ALLATRO.Nuwa.AxisType.Scale, ALLATRO.Nuwa.AxisXYZType.Z, single);
			this.m_leftBonePoint += this.m_singleBP;
			this.m_rightBonePoint += this.m_singleBP;
        }

        /// <summary>
        /// Absolute write that mirrors the pair: the left side gets -single and the right side gets
        /// single, so 0.2 gives left -0.2 and right 0.2.
        /// </summary>
        public override void AChangePositionX(float single)
        {
			if(single == float.NaN) return;
			this.m_leftBonePoint[ALLATRO.Nuwa.AxisType.Position, ALLATRO.Nuwa.AxisXYZType.X] = -single;
			this.m_rightBonePoint[ALLATRO.Nuwa.AxisType.Position, ALLATRO.Nuwa.AxisXYZType.X] = single;
        }

        public override void AChangePositionY(float single)
        {
			if(single == float.NaN) return;
			this.m_leftBonePoint[ALLATRO.Nuwa.AxisType.Position, ALLATRO.Nuwa.AxisXYZType.Y] = single;
			this.m_rightBonePoint[ALLATRO.Nuwa.AxisType.Position, ALLATRO.Nuwa.AxisXYZType.Y] = single;
        }

        public override void AChangePositionZ(float single)
        {
			if(single == float.NaN) return;
			this.m_leftBonePoint[ALLATRO.Nuwa.AxisType.Position, ALLATRO.Nuwa.AxisXYZType.Z] = single;
			this.m_rightBonePoint[ALLATRO.Nuwa.AxisType.Position, ALLATRO.Nuwa.AxisXYZType.Z] = single;
        }

        public override void AChangeRotationX(float single)
        {
			if(single == float.NaN) return;
			this.m_leftBonePoint[ALLATRO.Nuwa.AxisType.Rotation, ALLATRO.Nuwa.AxisXYZType.X] = single;
			this.m_rightBonePoint[ALLATRO.Nuwa.AxisType.Rotation, ALLATRO.Nuwa.AxisXYZType.X] = single;
        }

        /// <summary>
        /// Rotation Y is mirrored the same way as position X. Rotation Z and all scale components
        /// below write the same value to both sides.
        /// </summary>
        public override void AChangeRotationY(float single)
        {
			if(single == float.NaN) return;
			this.m_leftBonePoint[ALLATRO.Nuwa.AxisType.Rotation, ALLATRO.Nuwa.AxisXYZType.Y] = -single;
			this.m_rightBonePoint[ALLATRO.Nuwa.AxisType.Rotation, ALLATRO.Nuwa.AxisXYZType.Y] = single;
        }

        public override void AChangeRotationZ(float single)
        {
			if(single == float.NaN) return;
			this.m_leftBonePoint[ALLATRO.Nuwa.AxisType.Rotation, ALLATRO.Nuwa.AxisXYZType.Z] = single;
			this.m_rightBonePoint[ALLATRO.Nuwa.AxisType.Rotation, ALLATRO.Nuwa.AxisXYZType.Z] = single;
        }

        public override void AChangeScaleX(float single)
        {
			if(single == float.NaN) return;
			this.m_leftBonePoint[ALLATRO.Nuwa.AxisType.Scale, ALLATRO.Nuwa.AxisXYZType.X] = single;
			this.m_rightBonePoint[ALLATRO.Nuwa.AxisType.Scale, ALLATRO.Nuwa.AxisXYZType.X] = single;
        }

        public override void AChangeScaleY(float single)
        {
			if(single == float.NaN) return;
			this.m_leftBonePoint[ALLATRO.Nuwa.AxisType.Scale, ALLATRO.Nuwa.AxisXYZType.Y] = single;
			this.m_rightBonePoint[ALLATRO.Nuwa.AxisType.Scale, ALLATRO.Nuwa.AxisXYZType.Y] = single;
        }

        public override void AChangeScaleZ(float single)
        {
			if(single == float.NaN) return;
			this.m_leftBonePoint[ALLATRO.Nuwa.AxisType.Scale, ALLATRO.Nuwa.AxisXYZType.Z] = single;
			this.m_rightBonePoint[ALLATRO.Nuwa.AxisType.Scale, ALLATRO.Nuwa.AxisXYZType.Z] = single;
        }
	}
}
