using Hotfix.Standard;
using UnityEngine;
using Xunit;

namespace Game.Tests.Onboarding
{
    // The tutorials' "Course" mark, in-process: a guide once seen is not shown again.
    public class GuideTests
    {
        [Fact]
        public void ACourseOnceFinishedSkipsTheGuides()
        {
            PlayerLoop.Reset();
            PlayerPrefs.SetInt("Course", 1);
            Assert.False(new CheckGuide1Complete().keepWaiting);
            Assert.False(new CheckGuide2Complete().keepWaiting);
            Assert.False(new CheckGuideXiaoduComplete().keepWaiting);
        }
    }
}
