namespace ALLATRO.Nuwa
{
	/// <summary>定义了路径加载后添加的函数</summary>
	public interface IPathLoad
	{
		/// <summary>成功加载路径后添加路径</summary>
		/// <param name="str">用于添加的字符串</param>
		/// <returns>添加是否成功</returns>
		bool LoadAndAdd(string str);
	}
}
