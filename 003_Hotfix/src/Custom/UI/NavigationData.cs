/*
 * Converts world waypoints to map coordinates by subtracting the space center, scaling by mapScale
 * and sending x,z to x,y at z -1. One static list is cleared and refilled on each call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Hotfix.Custom.UI
{
    class NavigationData
    {
        public static List<Vector3> NavPosList = new List<Vector3>();

        //绘制导航路线
        public static List<Vector3> DrawNavigationData(Vector3 spaceCenetr, float mapScale, List<Vector3> PosList)
        {
            NavPosList.Clear();
            for (int i = 0; i < PosList.Count; i++)
            {
                var pos2 = (Vector3)(PosList[i] - spaceCenetr) * mapScale;
                // For example, (110,0,30) with center (100,0,20) and scale 2 gives (20,20,-1).
                NavPosList.Add(new Vector3(pos2.x, pos2.z, -1));
            }
            return NavPosList;
        }
    }
}
