/*
 * Singleton holding one multicast callback that runs whenever RunCallBack is called, so whoever
 * calls it sets the tick rate. Timers are callbacks that compare a deadline with Time.time on each
 * run.
 */
using UnityEngine;

namespace ALLATRO.Nuwa
{
    public class UpdateManager
    {
        /// <summary>
        /// 获取单件实例，注意为了保单件唯一性，不要new UpdateManager
        /// </summary>
        public static UpdateManager GetInstance()
        {
            if (m_instance == null)
                m_instance = new UpdateManager();
            return m_instance;
        }

        private static UpdateManager m_instance = null;

        protected event CallBack m_update = null;

        private UpdateManager()
        {
        }

        /// <summary>
        /// 添加回调
        /// </summary>
        /// <param name="callback"></param>
        public void AddCallBack(CallBack callback)
        {
            m_update += callback;
        }

        /// <summary>
        /// 执行回调
        /// </summary>
        public void RunCallBack()
        {
            if (m_update != null)
                m_update();
        }

        /// <summary>
        /// 移除回调
        /// </summary>
        /// <param name="callback"></param>
        public void RemoveCallBack(CallBack callback)
        {
            m_update -= callback;
        }

        /// <summary>
        /// 定时执行事件（执行次数1）
        /// </summary>
        /// <param name="timingtime">在time.time上增加的时间</param>
        /// <param name="events">执行的事件</param>
        public void AddTimerEndEvents(float timingtime, CallBack events)
        {
            // The delay becomes an absolute deadline: called at Time.time 10 with 2, it fires on
            // the first run at or after 12.
            timingtime += Time.time;
            // The lambda captures the variable events, so the += below makes it also run the
            // self-removal after the user's callback.
            CallBack newEvents = () =>
            {
                if (timingtime <= Time.time)
                    events();
            };

            events += () =>
            {
                m_update -= newEvents;
            };

            m_update += newEvents;
        }

        /// <summary>
        /// 定时执行事件（执行次数∞）
        /// </summary>
        /// <param name="timingtime">在time.time上增加的时间</param>
        /// <param name="events">执行的事件</param>
        /// <returns>执行的事件的附加事件，传入RemoveCallBack函数内来移除定时事件</returns>
        public CallBack AddTimerUpdateEvents(float timingtime, CallBack events)
        {
            float temp = Time.time + timingtime;
            CallBack newEvents = () =>
            {
                if (temp <= Time.time)
                    events();
            };

            events += () =>
            {
                // The next deadline counts from the actual firing time, so frame lateness adds up:
                // with interval 1, a firing at 6.02 next fires at or after 7.02.
                temp = Time.time + timingtime;
            };
            m_update += newEvents;
            // Pass this wrapper, not events, to RemoveCallBack.
            return newEvents;
        }
    }
}
