/*
 * Singleton that reports the touch for one selected finger, either from Input touches or, in
 * editor mode, from a touch simulated with the left mouse button. The finger ID is set by
 * SetTouchID and the mode by each Trigger call, and both persist as shared state, so each caller
 * must set them before reading. In editor mode the simulated touch advances at most once per
 * frame. Only finger 0 is served in editor mode.
 */
using UnityEngine;

namespace Baidu.VR
{
	/// <summary>
	/// 触控器模块
	/// </summary>
	public class TouchEventModule : Singleton<TouchEventModule>
    {
        /// <summary>
        /// 是否是Unity模式
        /// </summary>
        private bool unityEditorMode = false;

        /// <summary>
        /// 用于模拟的触摸
        /// </summary>
        private Touch simulatorTouch;
        /// <summary>
        /// 当前手指ID
        /// </summary>
        private int curFingerId = 0;
        /// <summary>
        /// 当前的触摸
        /// </summary>
        private Touch? currentTouch;

        /// <summary>
        /// 最后一次的更新帧
        /// </summary>
        private int lastUpdateFrame = 1;

        /// <summary>
        /// 设置触控ID
        /// </summary>
        /// <param name="fingerId"></param>
        public void SetTouchID(int fingerId)
        {
            // Persists for every later read until the next call.
            curFingerId = fingerId;
        }

        /// <summary>
        /// 当前的触控点
        /// </summary>
        public Touch? CurrentTouch
        {
            get
            {
                if (unityEditorMode)
                {
                    // unity模式只支持单只手柄
                    if (curFingerId != 0)
                    {
                        return null;
                    }

					// Advances once per frame, so repeated reads in the same frame return the same
					// value.
					if (lastUpdateFrame != Time.frameCount)
                    {
                        // 当前有触摸,检测触摸是否结束
                        if (currentTouch.HasValue)
                        {
                            // Example: press on frame N gives Began, holding on N+1 gives Moved,
                            // release on N+2 gives Ended, and N+3 gives Canceled, which is not
                            // stored, so the touch becomes null.
                            currentTouch = null;

                            if (Input.GetMouseButton(0))
                            {
                                simulatorTouch.phase = TouchPhase.Moved;
                                simulatorTouch.position = Input.mousePosition;
                            }
                            else if (simulatorTouch.phase != TouchPhase.Ended)
                            {
                                simulatorTouch.phase = TouchPhase.Ended;
                                simulatorTouch.position = Input.mousePosition;
                            }
                            else
                            {
                                simulatorTouch.phase = TouchPhase.Canceled;
                            }

                            if (simulatorTouch.phase != TouchPhase.Canceled)
                            {
                                currentTouch = simulatorTouch;
                            }
                        }

                        // 检测开始触摸
                        if (!currentTouch.HasValue)
                        {
                            // Holding also counts, so a touch cleared while the button is still
                            // down restarts as Began on the next frame.
                            if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
                            {
                                simulatorTouch.phase = TouchPhase.Began;
                                simulatorTouch.position = Input.mousePosition;
                                currentTouch = simulatorTouch;
                            }
                        }
                        lastUpdateFrame = Time.frameCount;
                    }
                }
                else
                {
                    // On device it is recomputed on every read with no frame caching, taking the
                    // first touch with a matching fingerId, or null if there is none.
                    currentTouch = default(Touch?);
                    // 遍历触摸记录，取第一个符合条件的
                    for (int i = 0; i < Input.touchCount; ++i)
                    {
                        Touch touch = Input.GetTouch(i); //unity 5以上版本才支持
                        if (touch.fingerId == curFingerId)
                        {
                            currentTouch = touch;
                            break;
                        }
                    }
                }

                return currentTouch;
            }
        }


        /// <summary>
        /// 触摸按下(编辑器也生效)
        /// </summary>
        /// <returns>按下返回true,没有按下返回false</returns>
        public bool TriggerPressDown(bool unityEditor)
        {
            unityEditorMode = unityEditor;
            // Reading CurrentTouch twice is consistent within a frame, because editor mode updates
            // once per frame and Input touches do not change mid-frame.
            return CurrentTouch.HasValue ? CurrentTouch.Value.phase == TouchPhase.Began : false;
        }

        /// <summary>
        /// 触摸按下中(编辑器也生效)
        /// </summary>
        /// <returns>按下返回true,没有按下返回false</returns>
        public bool TriggerPressing(bool unityEditor)
        {
            unityEditorMode = unityEditor;
            if (!CurrentTouch.HasValue)
            {
                return false;
            }
            // True for Began, Moved and Stationary.
            return !(CurrentTouch.Value.phase == TouchPhase.Ended || CurrentTouch.Value.phase == TouchPhase.Canceled);
        }

        /// <summary>
        /// 触摸按键松开(编辑器也生效)
        /// </summary>
        /// <returns>松开返回true,没有松开返回false</returns>
        public bool TriggerPressUp(bool unityEditor)
        {
            unityEditorMode = unityEditor;
            // In editor mode Ended lasts exactly one frame, so this is true only on the release
            // frame.
            return CurrentTouch.HasValue ? CurrentTouch.Value.phase == TouchPhase.Ended : false;
        }

		/// <summary>
		/// In editor mode, clearing mid-frame yields null for the rest of that frame, and if the
		/// button is still held the next frame starts a new Began.
		/// </summary>
		public void Clear()
		{
            currentTouch = null;
		}
	}
}
