/*
 * Wraps a UI Toggle with an index and a callback. When the toggle changes, the callback runs, and
 * an on toggle is made non-interactable so it can't be clicked again while selected.
 * ToggleItemManager creates subclasses through the (Toggle, int, UnityAction<bool>) constructor.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

//according to Excel Modifer

//======================================================================
//Toggle|Button 预置类
//======================================================================
namespace ALLATRO.Nuwa
{
    public abstract class ToggleItem
    {
        protected readonly int m_index;
        public ToggleItem(
            Toggle toggle,
            int index, UnityAction<bool> action)
        {
            m_index = index;
            m_toggle = toggle;
            m_action = action;
            // A null toggle only skips the listener; IsOn and the other members still dereference
            // m_toggle.
            m_toggle?.onValueChanged.AddListener(this.OnValueChanged);
        }

        /// <summary>
        /// 当前的Toggle
        /// </summary>
        protected readonly Toggle m_toggle = null;
        protected readonly UnityAction<bool> m_action = null;

        public bool IsOn
        {
            get { return m_toggle.isOn; }
            set { m_toggle.isOn = value; }
        }

        public virtual void SetData<T>(T data)
        {
            m_toggle.interactable = true;
        }
        /// <summary>
        /// The value changes without firing onValueChanged, so m_action is not called;
        /// interactability is still set as OnValueChanged would set it.
        /// </summary>
        public void SetIsOnWithoutNotify(bool value)
        {
            m_toggle.SetIsOnWithoutNotify(value);
            m_toggle.interactable = !value;
        }

        /// <summary>
        /// 显隐
        /// </summary>
        public virtual void SetActive(bool value)
        {
            m_toggle.gameObject.SetActive(value);
        }

        protected virtual void OnValueChanged(bool value)
        {
            m_action?.Invoke(value);
            // Runs after the callback, so an on toggle is locked and an off one can be clicked
            // again.
            m_toggle.interactable = !value;
        }
    }
}
