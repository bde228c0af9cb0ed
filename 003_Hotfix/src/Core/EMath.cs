using UnityEngine;

namespace Hotfix.Core
{
    public static class EMath
    {
        /// <summary>
        /// The point at t (0 to 1) of an arc from start to target that rises height above the straight
        /// line at its middle.
        /// </summary>
        public static Vector3 Parabola(Vector3 start, Transform target, float height, float t)
        {
            Vector3 point = Vector3.Lerp(start, target.position, t);
            point.y += 4 * height * t * (1 - t);
            return point;
        }
    }
}
