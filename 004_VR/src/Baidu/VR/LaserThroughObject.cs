/*
 * Lets a GameObject list other objects that a laser may hit through it, and caches which
 * GameObject carries that component. The first lookup per host runs GetComponent and stores the
 * result, null included, so a component added to that host later is not found through the cache. A
 * component removes its own entry when destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Baidu.VR
{ 
/**
* class that can make the laser passing through this gameObject.
*/
public static class LaserThroughObjectDictionary
	{
        static Dictionary<GameObject, LaserThroughObject> mDict = new Dictionary<GameObject, LaserThroughObject>();

	    public static LaserThroughObject GetLaserThroughObject(this GameObject host)
	    {
	        if (host == null)
	        {
	            return null;
	        }

	        LaserThroughObject laserThroughObject;
	        if (!mDict.TryGetValue(host, out laserThroughObject))
	        {
	            laserThroughObject = host.GetComponent<LaserThroughObject>();
	            mDict[host] = laserThroughObject;
	        }

	        return laserThroughObject;
	    }

	    /// <summary>
	    /// Removes the entry only if it still maps to this exact instance, leaving entries for
	    /// other components untouched.
	    /// </summary>
	    public static void RemoveFromDictionary(this LaserThroughObject Obj)
	    {
	        if (Obj == null)
	        {
	            return;
	        }

	        LaserThroughObject laserThroughObject;
	        if (mDict.TryGetValue(Obj.gameObject, out laserThroughObject))
	        {
	            if (laserThroughObject == Obj)
	            {
	                mDict.Remove(Obj.gameObject);
	            }
	        }
	    }

	}

	public class LaserThroughObject : MonoBehaviour
	{
		[Tooltip("Drag gameObjects what you want the laser can pass through this gameObject and hitted them here.")]
		public GameObject[] m_canBeHittedObjects;

	    void OnDestroy()
	    {
	        this.RemoveFromDictionary();
	    }

		/// <summary>
		/// Null array gives false; otherwise it is a linear scan using Unity object equality.
		/// </summary>
		public bool isObjCanBeHittedThroughThis(GameObject obj)
		{
			if(m_canBeHittedObjects == null)
			{
				return false;
			}
			for(int i = 0; i < m_canBeHittedObjects.Length; ++i)
			{
				if(m_canBeHittedObjects[i] == obj)
				{
					return true;
				}
			}
			return false;
		}
	}
}
