/*
 * Holds a shared static list of GameObjects that AddEventSystemGUI adds and removes. Duplicates
 * stay, Remove drops one match, and an empty list reads back as null rather than an empty array.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Baidu.VR
{
	static public class EventSystemGUIProvider {

		static List<GameObject> EventGUIs = new List<GameObject>();

		static public void AddEventGUI(GameObject go)
		{
			EventGUIs.Add(go);
		}

		static public void RemoveEventGUI(GameObject go)
		{
			EventGUIs.Remove(go);
		}

		static public GameObject[] GetEventGUIs()
		{
			if (EventGUIs.Count == 0)
			{
				return null;
			}
			return EventGUIs.ToArray();
		}
	}
}
