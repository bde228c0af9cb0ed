namespace ALLATRO.Nuwa
{
	/// <summary>定义了轴中XYZ的种类</summary>
	public enum AxisXYZType
	{
		/// <summary>X轴</summary>
		X,
		/// <summary>Y轴</summary>
		Y,
		/// <summary>Z轴</summary>
		Z,
	}

}
