namespace ALLATRO.Nuwa
{
	/// <summary>定义了函数OnExit</summary>
	public interface IOnStateExit
	{
		/// <summary>用于状态切换结束前, 由Engine中的状态切换函数来调用</summary>
		void OnExit();
	}
}
