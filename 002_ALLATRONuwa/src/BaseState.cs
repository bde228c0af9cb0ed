using UnityEngine;

//======================================================================
//状态模式
//======================================================================
namespace ALLATRO.Nuwa
{
    /// <summary>
    /// 状态模式基类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class BaseState<T> : IOnStateEnter, IOnStateUpdate,IOnStateRepeat, IOnStateExit
       where T : struct
    {
        #region -------------- 字段 ----------------

        /// <summary>
        /// 状态类型
        /// </summary>
        protected T m_stateType;

        /// <summary>
        /// 当前状态关联的Object
        /// </summary>
        protected Object m_owner;

        #endregion

        #region ------------- 方法 ---------------

        /// <summary>
        /// 进入到本状态时运行
        /// </summary>
        public abstract void OnEnter();

        /// <summary>
        /// 状态在运行时循环执行
        /// </summary>
        public abstract void OnUpdate();

        /// <summary>
        /// 状态重新进入时执行
        /// </summary>
        public abstract void OnRepeat();

        /// <summary>
        /// 退出当前状态时运行
        /// </summary>
        public abstract void OnExit();

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="owner"></param>
        public BaseState(Object owner)
        {
            //记录当前状态关联的Object
            m_owner = owner;
        }

        #endregion

        #region  --------------- 属性 ----------------

        /// <summary>
        /// 获取状态类型
        /// </summary>
        public T StateType
        {
            // Holds default(T) until a derived state assigns m_stateType. T is limited to value
            // types such as an enum.
            get { return m_stateType; }
        }
        /// <summary>
        /// 获取当前状态关联的Object
        /// </summary>
        public Object Owner
        {
            // Object here is UnityEngine.Object, as passed to the constructor.
            get { return m_owner; }
        }

        #endregion
    }

}
