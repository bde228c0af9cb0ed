/*
 * Holds static taxi state that other code reads and writes: audio, station and continue flags, the
 * current and target stations, a rotation value, and a list of points. getLuoBoPath returns a path
 * name for a station and also sets targetVector3, so code that reads targetVector3 must call it
 * first. getPositionData stores a reversed copy of the points it is given in targetCarArray.
 */
using UnityEngine;

namespace Hotfix.Standard.Taxi
{
    public class StationData
    {
        /// <summary>
        /// 是否允许播放语音
        /// </summary>
        public static bool playAudioBool = false;

        /// <summary>
        /// 车辆站台
        /// </summary>
        public static bool stationBool = false;

        /// <summary>
        /// 是否可以继续行驶
        /// </summary>
        public static bool GoToNext = false;

        /// <summary>
        /// 当前的名称
        /// </summary>
        public static Station stationName = Station.Null;

        /// <summary>
        /// 目标检站
        /// </summary>
        public static Station targetName = Station.Null;


        public static UnityEngine.Vector3 targetVector3;

        /// <summary>
        /// 点位列表
        /// </summary>
        public static Vector3[] targetCarArray = null;


        /// <summary>
        /// Only the four listed stations return a path and overwrite targetVector3. Any other
        /// value, including Station.Null, returns null and leaves targetVector3 as it was.
        /// </summary>
        public static string getLuoBoPath(Station _station)
        {
            string path = null;
            switch (_station)
            {
                case Station.TechnologyCenter:
                    path = "DRAVOFENPath01";
                    targetVector3 = new Vector3(0f, -90f, 0f);
                    break;
                case Station.HomeOfCreators :
                    path = "DRAVOFENPath02";
                    targetVector3 = new Vector3(0f, 60f, 0f);
                    break;
                case Station.DigitalIPStreet :
                    path = "DRAVOFENPath03";
                    targetVector3 = new Vector3(0f, 140f, 0f);
                    break;
                case Station.LiteraryWorld :
                    path = "DRAVOFENPath04";
                    targetVector3 = new Vector3(0f, 90f, 0f);
                    break;
            }
            return path;
        }
        
        public static void getPositionData(UnityEngine.Vector3[] array)
        {
            targetCarArray = null;

            // Each call allocates a new array, so older references keep the old points. For
            // example, [A, B, C] is stored as [C, B, A], and an empty input gives an empty array.
            targetCarArray = new Vector3[array.Length];

            for (int i = 0; i < array.Length; i++)
            {
                targetCarArray[i] = array[array.Length -1 -i];
            }
        }
    }
}
