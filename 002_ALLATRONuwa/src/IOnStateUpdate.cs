namespace ALLATRO.Nuwa
{
	/// <summary>定义了函数OnUpdate</summary>
	public interface IOnStateUpdate
	{
		/// <summary>用于Engine中驱动, 每帧调用</summary>
		void OnUpdate();
	}
}
