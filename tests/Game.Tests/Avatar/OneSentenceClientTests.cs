/*
 * Runs NetworkManager_SCI's Request coroutine against a started AvatarService and steps the player
 * loop until each request ends. It then checks the gender, part asset ids and face node values
 * that come back parsed. The same singleton instance is used for every request, so whatever
 * SetContent is called with before a Request decides what that reply builds on.
 */
using System;
using System.Collections;
using ALLATRO.Nuwa;
using Baidu.VR.Zion.Server;
using UnityEngine;
using Xunit;

namespace Game.Tests.Avatar
{
    // The one-sentence client (001's XS NetworkManager_SCI through the concrete NetworkManager_SCI) against the
    // avatar service stand-in: the sentence goes out in the Base64 envelope, the reply comes back parsed.
    public class OneSentenceClientTests
    {
        /// <summary>
        /// An empty component whose only use is to give a GameObject something to run
        /// StartCoroutine on.
        /// </summary>
        class Runner : MonoBehaviour { }

        static void Request(NetworkManager_SCI sci)
        {
            bool done = false;
            // The flag flips only after the wrapped request coroutine has run to its end. RunUntil
            // must see it within its limit of 10, or the assert fails.
            new GameObject("runner").AddComponent<Runner>().StartCoroutine(Then(sci.Request(), () => done = true));
            Assert.True(PlayerLoop.RunUntil(() => done, 10));
        }

        static IEnumerator Then(IEnumerator routine, Action end)
        {
            // Yielding the nested enumerator runs the whole request before the end callback runs.
            yield return routine;
            end();
        }

        [Fact]
        public void SentenceGivesGenderPartsAndFace_AnEditKeepsTheRest_AStoppedServiceIsAnError()
        {
            PlayerLoop.Reset();
            var service = AvatarService.Start();
            NetworkManager_SCI.Url = service.Url;
            var sci = InnerClassSingleton<NetworkManager_SCI>.GetInstance();

            sci.SetContent("u1", "我是男生，寸头，穿西装，大耳朵");
            Request(sci);
            Assert.Null(sci.Error);
            Assert.Equal("男", sci.Gender);
            Assert.Equal(11, sci.Description["hair"].asset_id);
            Assert.Equal(13, sci.Description["clothes"].asset_id);
            Assert.Equal(0.2, sci.SkeletonPoint.GetFaceNodeData("Ear_L")[2].y);

            // No id is passed here. The asserts show the reply keeps the earlier gender, hair and
            // ear, changes only the clothes (13 to 37), and adds the eye.
            sci.SetContent("小眼睛，换成卫衣");
            Request(sci);
            Assert.Equal("男", sci.Gender);
            Assert.Equal(11, sci.Description["hair"].asset_id);
            Assert.Equal(37, sci.Description["clothes"].asset_id);
            Assert.Equal(0.2, sci.SkeletonPoint.GetFaceNodeData("Ear_L")[2].y);
            Assert.Equal(-0.2, sci.SkeletonPoint.GetFaceNodeData("Eye_L")[2].y);

            sci.SetContent("u2", "今天天气不错");
            Request(sci);
            // A sentence the service does not understand gives the NotUnderstood answer and no
            // gender.
            Assert.Equal(AvatarService.NotUnderstood, sci.Answer);
            Assert.Null(sci.Gender);

            service.Dispose();
            sci.SetContent("u3", "我是女生");
            Request(sci);
            Assert.NotNull(sci.Error);
            // Once the service is disposed, the fourth request ends in an error, and only the
            // three earlier sentences are in the query list.
            Assert.Equal(new[] { "我是男生，寸头，穿西装，大耳朵", "小眼睛，换成卫衣", "今天天气不错" }, service.Queries);
        }
    }
}
