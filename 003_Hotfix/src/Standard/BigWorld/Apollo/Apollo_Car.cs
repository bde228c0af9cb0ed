/*
 * Drives a car along a named path from ApolloPathData using iTween. It moves at the path's speed
 * with linear easing, faces along the path and uses the path's loop type. Start reads the path id
 * from OtherData and an optional start node from the name stored in ExtralDatas slot 0. It then
 * reorders the node array so the car begins at that node. Without a path id, or when no path data
 * is found, the car stays still.
 */
using UnityEngine;
using System.Collections;
using Baidu.VR.Zion.Global.Event;
using Baidu.VR;
using Baidu.VR.Zion.Global;

namespace Hotfix.Standard.BigWorld.Apollo
{
    public class Apollo_Car : ApolloBase
    {
        public ApolloPathItemData pathData { get; private set; }

        private int startIndex;

        public override void Start()
        {
            base.Start();

            string pathID = BaseMono.OtherData;
            if (string.IsNullOrEmpty(pathID))
            {
                Log(BaseMono.name + " 未获取到 pathId = " + pathID);
                return;
            }

            pathData = ApolloPathData.GetPathData(pathID);
            // The slot's paramaName, not its object, holds the start index. A value that is not a
            // number falls back to 0.
            if(int.TryParse(BaseMono.ExtralDatas[0].paramaName, out startIndex) == false)
            {
                startIndex = 0;
            }

            if (pathData != null)
            {
                Run();
            }
        }

        private void Run()
        {
            Vector3[] path = CalcPathNodes(pathData.nodes, startIndex);
            Hashtable pathhash = new Hashtable();
            pathhash.Add("path", path);
            pathhash.Add("easetype", iTween.EaseType.linear);
            pathhash.Add("speed", pathData.speed);
            pathhash.Add("orienttopath", true);
            pathhash.Add("looptype", pathData.loop);
            iTween.MoveTo(BaseMono.gameObject, pathhash);

            Debug.Log("[ApolloPark] 车辆 " + BaseMono.name + " 开始按路径 " + pathData.id + " 运行");
        }

        Vector3[] CalcPathNodes(Vector3[] nodes, int start)
        {
            // A start of 0, or an index past the last node, returns the array unchanged.
            if(start == 0 || start >= nodes.Length)
            {
                return nodes;
            }

            // With five nodes and start 2, the first loop puts n2, n3 and n4 in slots 0 to 2. The
            // second loop copies n1 and n2 into slots 3 and 4, giving n2, n3, n4, n1, n2, the same
            // length as the input.
            int realIndex = 0;
            Vector3[] newNodes = new Vector3[nodes.Length];
            for (int i = start; i < nodes.Length; ++i)
            {
                realIndex = i - start;
                newNodes[realIndex] = nodes[i];
            }
            for (int i = 1; i <= start; ++i)
            {
                realIndex ++;
                newNodes[realIndex] = nodes[i];
            }

            return newNodes;
        }
    }
}
