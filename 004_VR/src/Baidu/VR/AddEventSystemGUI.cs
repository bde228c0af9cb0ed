/*
 * Registers this object with EventSystemGUIProvider when it is enabled and has a Canvas, and
 * unregisters it on disable only if that registration happened.
 */
using UnityEngine;

namespace Baidu.VR
{
	public class AddEventSystemGUI : MonoBehaviour {

		bool added = false;
		void OnEnable()
		{
			if (gameObject.GetComponent(typeof(Canvas)) != null)
			{
				EventSystemGUIProvider.AddEventGUI(this.gameObject);
				added = true;
			}
		}

		void OnDisable()
		{
			if (added)
			{
				EventSystemGUIProvider.RemoveEventGUI(this.gameObject);
				added = false;
			}
		}
	}
}
