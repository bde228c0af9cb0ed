/*
 * Abstract point base that gives empty Enter and Exit and requires three per-axis form handlers,
 * plus an indexed ChangeForm they can route through.
 */
using UnityEngine;

namespace ALLATRO.Nuwa
{
    public abstract class FigurePointBase : FigureBase, FigurePointBase.IChangeForm
    {
        protected interface IChangeForm
        {
            void ChangeForm_1(float value);
            void ChangeForm_2(float value);
            void ChangeForm_3(float value);
        }

        public FigurePointBase()
        {
        }

        public override void Enter()
        {

        }

        public override void Exit()
        {

        }

        public abstract void ChangeForm_1(float value);
        public abstract void ChangeForm_2(float value);
        public abstract void ChangeForm_3(float value);
        public abstract void ChangeForm(int index, float value);
    }
}
