/*
 * Common base for figure elements: it requires Enter and Exit hooks and offers a helper that
 * resolves a slash-separated child path under a head transform.
 */
using UnityEngine;

namespace ALLATRO.Nuwa
{
    public abstract class FigureBase : FigureBase.IEnterAndExit
    {
        protected interface IEnterAndExit
        {
            /// <summary>
            /// 激活时
            /// </summary>
            void Enter();
            /// <summary>
            /// 禁用时
            /// </summary>
            void Exit();
        }

        public abstract void Enter();

        public abstract void Exit();

        public static Transform GetTarget(string path, Transform head)
        {
            string[] pathS = path.Split('/');

            Transform current = head;
            // Walks one level per segment: "Face/Nose" calls head.Find("Face"), then Find("Nose")
            // on that result, so every segment must exist.
            for(int i = 0; i < pathS.Length; i ++) 
            {
                current = current.Find(pathS[i]);
            }
            return current;
        }
    }
}
