/*
 * Drives one bone transform's local position, rotation and scale from single-axis values, and
 * copies every write onto an optional companion bone found by name. The constructor records the
 * bone's starting local position, Euler angles and scale. The R methods set one component to that
 * start plus an offset, while the A methods set a component outright. GetPointValue and
 * GetFormValue convert between offsets and stored values, using the same start values with
 * opposite signs. Every setter reads and writes the shared m_target scratch vector.
 */
using UnityEngine;

namespace BonePointMethodsA
{
	public class FigureBonePoint_Centre : ALLATRO.Nuwa.FigureBonePoint
	{
		/// <summary>
		/// Baseline captured once in the constructor and never changed afterwards. Every R method
		/// offsets from these rather than from the current value, and both conversion methods add
		/// or subtract them.
		/// </summary>
		protected readonly Vector3 m_startLocalPosition;
		protected readonly Vector3 m_startLocalEulerAngles;
		protected readonly Vector3 m_startLocalScale;
		/// <summary>
		/// Scratch vector reused by every setter. It takes the node's current vector, has one
		/// component replaced, and the whole vector is then written to the node and the companion.
		/// </summary>
		protected Vector3 m_target;
		protected readonly Transform m_nodeObject = null;
		/// <summary>
		/// Companion bone named "Hair_" plus this node's name. It is null when the lookup finds
		/// nothing, and then setters update only the node.
		/// </summary>
		protected readonly Transform m_viceObject = null;

		/// <summary>
		/// nodeObject must be non-null, because its name and local transform are read at once. The
		/// start values reflect whatever pose the node has when this runs.
		/// </summary>
		public FigureBonePoint_Centre(ALLATRO.Nuwa.NodeInfoData data, Transform nodeObject, ALLATRO.Nuwa.FigureObject.BoneNodes bones) : base(data)
		{
			this.m_nodeObject = nodeObject;
			this.m_startLocalPosition = this.m_nodeObject.localPosition;
			this.m_startLocalEulerAngles = this.m_nodeObject.localEulerAngles;
			this.m_startLocalScale = this.m_nodeObject.localScale;

			this.NodeName = this.m_nodeObject.name;

			this.m_viceObject = bones.GetBoneObject("Hair_" + this.NodeName);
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
		/// Attachments are ignored here; the companion found in the constructor is the only bone
		/// that follows this node.
		/// </summary>
		public override void SetAttach(params Transform[] nodes)
		{
		}

		/// <summary>
		/// Turns a stored value into an offset from the start pose, with a sign that depends on the
		/// axis. Position X adds the start, while position Y and Z subtract it. Rotation X
		/// subtracts the start, while rotation Y and Z add it. For example, a start position y of
		/// 0.5 and a value of 1.5 give 1.0.
		/// </summary>
		public override double GetPointValue(ALLATRO.Nuwa.AxisType aType, ALLATRO.Nuwa.AxisXYZType xyz, double value)
		{
			switch(aType)
			{
				case ALLATRO.Nuwa.AxisType.Position : 
				{
					if(ALLATRO.Nuwa.AxisXYZType.X == xyz) 
					{
						return value + this.m_startLocalPosition.x;
					}
					else if(ALLATRO.Nuwa.AxisXYZType.Y == xyz) 
					{
						return value - this.m_startLocalPosition.y;
					}
					else 
					{
						return value - this.m_startLocalPosition.z;
					}
				} 
				case ALLATRO.Nuwa.AxisType.Rotation : 
				{
					if(ALLATRO.Nuwa.AxisXYZType.X == xyz) 
					{
						return value - this.m_startLocalEulerAngles.x;
					}
					else if(ALLATRO.Nuwa.AxisXYZType.Y == xyz) 
					{
						return value + this.m_startLocalEulerAngles.y;
					}
					else 
					{
						return value + this.m_startLocalEulerAngles.z;
					}
				} 
			}

			// Any aType other than Position or Rotation reaches here and is treated as scale, so
			// the start scale component is subtracted.
			if(ALLATRO.Nuwa.AxisXYZType.X == xyz) 
			{
				return value - this.m_startLocalScale.x;
			}
			else if(ALLATRO.Nuwa.AxisXYZType.Y == xyz) 
			{
				return value - this.m_startLocalScale.y;
			}
			else 
			{
				return value - this.m_startLocalScale.z;
			}
		}

		/// <summary>
		/// Each branch uses the opposite sign to the matching branch of GetPointValue, so passing
		/// one method's result into the other returns the original input. For example, with a start
		/// position y of 0.5, a value of 1.0 gives 1.5 here, and GetPointValue turns 1.5 back into
		/// 1.0.
		/// </summary>
		public override double GetFormValue(ALLATRO.Nuwa.AxisType aType, ALLATRO.Nuwa.AxisXYZType xyz, double value)
		{
			switch(aType)
			{
				case ALLATRO.Nuwa.AxisType.Position : 
				{
					if(ALLATRO.Nuwa.AxisXYZType.X == xyz) 
					{
						return value - this.m_startLocalPosition.x;
					}
					else if(ALLATRO.Nuwa.AxisXYZType.Y == xyz) 
					{
						return value + this.m_startLocalPosition.y;
					}
					else 
					{
						return value + this.m_startLocalPosition.z;
					}
				} 
				case ALLATRO.Nuwa.AxisType.Rotation : 
				{
					if(ALLATRO.Nuwa.AxisXYZType.X == xyz) 
					{
						return value + this.m_startLocalEulerAngles.x;
					}
					else if(ALLATRO.Nuwa.AxisXYZType.Y == xyz) 
					{
						return value - this.m_startLocalEulerAngles.y;
					}
					else 
					{
						return value - this.m_startLocalEulerAngles.z;
					}
				} 
			}

			if(ALLATRO.Nuwa.AxisXYZType.X == xyz) 
			{
				return value + this.m_startLocalScale.x;
			}
			else if(ALLATRO.Nuwa.AxisXYZType.Y == xyz) 
			{
				return value + this.m_startLocalScale.y;
			}
			else 
			{
				return value + this.m_startLocalScale.z;
			}
		}

        /// <summary>
        /// Sets local x to the start x plus the offset and keeps y and z at their current values.
        /// Because the base is the start rather than the current position, repeated calls do not
        /// accumulate: a start x of 0.2 and an offset of 0.3 give x = 0.5 on every call.
        /// </summary>
        public override void RChangePositionX(float single)
        {
			this.m_target = this.m_nodeObject.localPosition;
			this.m_target.x = (this.m_startLocalPosition + Vector3.right * single).x;
			this.m_nodeObject.localPosition = this.m_target;
			// The companion receives the node's full vector, so its own other two components are
			// overwritten with the node's rather than kept.
			if(null != this.m_viceObject) this.m_viceObject.localPosition = this.m_target;
        }

        public override void RChangePositionY(float single)
        {
			this.m_target = this.m_nodeObject.localPosition;
			this.m_target.y = (this.m_startLocalPosition + Vector3.up * single).y;
			this.m_nodeObject.localPosition = this.m_target;
			if(null != this.m_viceObject) this.m_viceObject.localPosition = this.m_target;
        }

        public override void RChangePositionZ(float single)
        {
			this.m_target = this.m_nodeObject.localPosition;
			this.m_target.z = (this.m_startLocalPosition + Vector3.forward * single).z;
			this.m_nodeObject.localPosition = this.m_target;
			if(null != this.m_viceObject) this.m_viceObject.localPosition = this.m_target;
        }

        /// <summary>
        /// Works on localEulerAngles, which Unity reads back in the 0 to 360 range. The untouched
        /// components copied from the current angles can therefore differ in form from values
        /// written earlier.
        /// </summary>
        public override void RChangeRotationX(float single)
        {
			this.m_target = this.m_nodeObject.localEulerAngles;
			this.m_target.x = (this.m_startLocalEulerAngles + Vector3.right * single).x;
			this.m_nodeObject.localEulerAngles = this.m_target;
			if(null != this.m_viceObject) this.m_viceObject.localEulerAngles = this.m_target;
        }

        public override void RChangeRotationY(float single)
        {
			this.m_target = this.m_nodeObject.localEulerAngles;
			this.m_target.y = (this.m_startLocalEulerAngles + Vector3.up * single).y;
			this.m_nodeObject.localEulerAngles = this.m_target;
			if(null != this.m_viceObject) this.m_viceObject.localEulerAngles = this.m_target;
        }

        public override void RChangeRotationZ(float single)
        {
			this.m_target = this.m_nodeObject.localEulerAngles;
			this.m_target.z = (this.m_startLocalEulerAngles + Vector3.forward * single).z;
			this.m_nodeObject.localEulerAngles = this.m_target;
			if(null != this.m_viceObject) this.m_viceObject.localEulerAngles = this.m_target;
        }

        /// <summary>
        /// Scale offsets are added to the start scale, so an offset equal to minus the start
        /// component gives zero scale on that axis.
        /// </summary>
        public override void RChangeScaleX(float single)
        {
			this.m_target = this.m_nodeObject.localScale;
			this.m_target.x = (this.m_startLocalScale + Vector3.right * single).x;
			this.m_nodeObject.localScale = this.m_target;
			if(null != this.m_viceObject) this.m_viceObject.localScale = this.m_target;
        }

        public override void RChangeScaleY(float single)
        {
			this.m_target = this.m_nodeObject.localScale;
			this.m_target.y = (this.m_startLocalScale + Vector3.up * single).y;
			this.m_nodeObject.localScale = this.m_target;
			if(null != this.m_viceObject) this.m_viceObject.localScale = this.m_target;
        }

        public override void RChangeScaleZ(float single)
        {
			this.m_target = this.m_nodeObject.localScale;
			this.m_target.z = (this.m_startLocalScale + Vector3.forward * single).z;
			this.m_nodeObject.localScale = this.m_target;
			if(null != this.m_viceObject) this.m_viceObject.localScale = this.m_target;
        }

        /// <summary>
        /// Writes the value itself rather than an offset, and stores x with its sign flipped: 0.4
        /// becomes a local x of -0.4. The Y and Z position setters below keep the sign.
        /// </summary>
        public override void AChangePositionX(float single)
        {
			if(single == float.NaN) return;
			this.m_target = this.m_nodeObject.localPosition;
			this.m_target.x = -single;
			this.m_nodeObject.localPosition = this.m_target;
			if(null != this.m_viceObject) this.m_viceObject.localPosition = this.m_target;
        }

        public override void AChangePositionY(float single)
        {
			if(single == float.NaN) return;
			this.m_target = this.m_nodeObject.localPosition;
			this.m_target.y = single;
			this.m_nodeObject.localPosition = this.m_target;
			if(null != this.m_viceObject) this.m_viceObject.localPosition = this.m_target;
        }

        public override void AChangePositionZ(float single)
        {
			if(single == float.NaN) return;
			this.m_target = this.m_nodeObject.localPosition;
			this.m_target.z = single;
			this.m_nodeObject.localPosition = this.m_target;
			if(null != this.m_viceObject) this.m_viceObject.localPosition = this.m_target;
        }

        public override void AChangeRotationX(float single)
        {
			if(single == float.NaN) return;
			this.m_target = this.m_nodeObject.localEulerAngles;
			this.m_target.x = single;
			this.m_nodeObject.localEulerAngles = this.m_target;
			if(null != this.m_viceObject) this.m_viceObject.localEulerAngles = this.m_target;
        }

        /// <summary>
        /// Like position X, rotation Y is stored negated, while rotation X and Z take the value as
        /// given.
        /// </summary>
        public override void AChangeRotationY(float single)
        {
			if(single == float.NaN) return;
			this.m_target = this.m_nodeObject.localEulerAngles;
			this.m_target.y = -single;
			this.m_nodeObject.localEulerAngles = this.m_target;
			if(null != this.m_viceObject) this.m_viceObject.localEulerAngles = this.m_target;
        }

        public override void AChangeRotationZ(float single)
        {
			if(single == float.NaN) return;
			this.m_target = this.m_nodeObject.localEulerAngles;
			this.m_target.z = single;
			this.m_nodeObject.localEulerAngles = this.m_target;
			if(null != this.m_viceObject) this.m_viceObject.localEulerAngles = this.m_target;
        }

        /// <summary>
        /// Scale values are written as absolute local scale components, with no reference to the
        /// start scale.
        /// </summary>
        public override void AChangeScaleX(float single)
        {
			if(single == float.NaN) return;
			this.m_target = this.m_nodeObject.localScale;
			this.m_target.x = single;
			this.m_nodeObject.localScale = this.m_target;
			if(null != this.m_viceObject) this.m_viceObject.localScale = this.m_target;
        }

        public override void AChangeScaleY(float single)
        {
			if(single == float.NaN) return;
			this.m_target = this.m_nodeObject.localScale;
			this.m_target.y = single;
			this.m_nodeObject.localScale = this.m_target;
			if(null != this.m_viceObject) this.m_viceObject.localScale = this.m_target;
        }

        public override void AChangeScaleZ(float single)
        {
			if(single == float.NaN) return;
			this.m_target = this.m_nodeObject.localScale;
			this.m_target.z = single;
			this.m_nodeObject.localScale = this.m_target;
			if(null != this.m_viceObject) this.m_viceObject.localScale = this.m_target;
        }
	}
}
