namespace ALLATRO.Nuwa
{
	/// <summary>根据参数返回对象</summary>
	/// <typeparam name="T">返回的对象类型</typeparam>
	public interface IGetObject<T>
	{
		/// <summary>返回指定参数的对象</summary>
		/// <param name="str">参数字符串</param>
		/// <returns>返回的对象</returns>
		T Get(string str);
	}

}
