/*
 * Plain data holder pairing an AnimCtrl with start and stop long values; the constructor leaves
 * isStart at its default of false.
 */
namespace Hotfix.Standard.NPC
{
    namespace Conference
    {
        public class PtsAnimCtrl
        {
            public AnimCtrl animCtrl;
            public long startPts;
            public long stopPts;
            public bool isStart;

            public PtsAnimCtrl(AnimCtrl animCtrl, long startPts, long stopPts)
            {
                this.animCtrl = animCtrl;
                this.startPts = startPts;
                this.stopPts = stopPts;
            }
        }
    }

}
