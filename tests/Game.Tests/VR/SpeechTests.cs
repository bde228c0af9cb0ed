/*
 * Runs the speech client against a local SpeechService that each test instance starts for itself,
 * while a MainApp object and PlayerLoop stepping supply the frames. The constructor resets the
 * frame loop, adds MainApp and points WebSocketLink.Url at the service before building the client.
 * Dispose unhooks the client's heartbeat, stops the service and restores the saved URL. Requests
 * go out from a Caller's Update, and Until steps frames until a condition holds or ten real
 * seconds pass.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using ALLATRO.Avatariaw;
using ALLATRO.Nuwa;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Server;
using UnityEngine;
using Xunit;

namespace Game.Tests.VR
{
    // Virtual-human speech client (001 WebSocketOfVTA) against the local speech service stand-in,
    // with the main app's frame pump (MainApp) driving its heartbeat.
    public class SpeechTests : IDisposable
    {
        /// <summary>
        /// As a field initializer this runs before the constructor, and xUnit builds a new instance
        /// for each test, so every test talks to its own service.
        /// </summary>
        readonly SpeechService service = SpeechService.Start();
        /// <summary>
        /// Captured before the constructor overwrites the link, so Dispose can put the shared
        /// static back for the next test.
        /// </summary>
        readonly string url = WebSocketLink.Url;
        readonly WebSocketOfVTA vta;

        /// <summary>
        /// Runs its action on the first Update after it is set, then clears it, so a request is
        /// sent once rather than every frame.
        /// </summary>
        class Caller : MonoBehaviour
        {
            public Action act;
            void Update() { act?.Invoke(); act = null; }
        }

        public SpeechTests()
        {
            PlayerLoop.Reset();
            new GameObject("[MainApp]").AddComponent<MainApp>();
            WebSocketLink.Url = service.Url;
            vta = new WebSocketOfVTA();
        }

        public void Dispose()
        {
            // Without this the registered heartbeat would keep firing from UpdateManager into
            // later tests after this service is gone.
            UpdateManager.GetInstance().RemoveCallBack(vta.SendHeartBeat);
            service.Dispose();
            WebSocketLink.Url = url;
        }

        // Sends from a frame, as the game does, so replies are handled on the frame thread.
        void Send(string text, GenderType gender, Action<BlendShapesData> handler) =>
            new GameObject("caller").AddComponent<Caller>().act = () => vta.Send(text, gender, data => handler(data));

        // Runs frames while the network answers in real time.
        static bool Until(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            // Checks the condition, then steps one frame and sleeps 2 ms, until ten wall-clock
            // seconds pass; the final done() lets a late success still count.
            while (!done() && clock.Elapsed.TotalSeconds < 10) { PlayerLoop.Step(); Thread.Sleep(2); }
            return done();
        }

        [Fact]
        public void Send_gives_the_subtitle_blend_shapes_and_a_16kHz_clip_and_keeps_the_heartbeat()
        {
            string subtitle = null;
            BlendShapesData data = null;
            float connected = -1;
            // Records the game time of a successful auth, or -1 on failure, so the heartbeat check
            // can measure from that moment.
            vta.AuthAction = ok => connected = ok ? Time.time : -1;
            vta.DownSubtitleAction = s => subtitle = s;

            // The trailing space is sent, but the asserts expect the subtitle and content without
            // it.
            Send("你好，世界 ", GenderType.Female, d => data = d);

            Assert.True(Until(() => data != null));
            Assert.Equal("你好，世界", subtitle);
            Assert.Equal(subtitle, data.Content);
            Assert.Equal(25, data.Length);
            Assert.True(data.BsValues[2]["jawOpen"] > 0.5 && data.BsValues[12]["jawOpen"] == 0);
            var clip = data.AudioClipMV;
            Assert.Equal((16000, 1), (clip.frequency, clip.channels));
            // The clip must last Length frames of BsGap seconds each; if BsGap were 0.04, 25
            // frames would give 1.000 s.
            Assert.Equal(data.Length * data.BsGap, clip.length, 3);

            Assert.True(connected > 0);
            // Up to 9.9 s of game time after auth no heartbeat may arrive; the real-time wait that
            // follows must then see one.
            PlayerLoop.RunUntil(() => Time.time >= connected + 9.9f, 20);
            Assert.DoesNotContain("HEART_BEAT", service.Received);
            Assert.True(Until(() => service.Received.Contains("HEART_BEAT")));
        }

        [Fact]
        public void A_text_spoken_before_is_answered_from_the_cache_and_each_handler_once()
        {
            BlendShapesData first = null, second = null;
            int firstCalls = 0;
            Send("你好 ", GenderType.Male, d => { first = d; firstCalls++; });
            Assert.True(Until(() => first != null));

            Send("你好 ", GenderType.Male, d => second = d);

            Assert.True(Until(() => second != null));
            Assert.Same(first, second);
            Assert.Equal(1, firstCalls);
            // Exactly one render request reached the service, so the second answer, the same
            // object, came from the cache.
            Assert.Single(service.Received, "TEXT_RENDER");
        }

        [Fact]
        public void A_closed_server_gives_a_connection_warning_and_no_clip()
        {
            string warning = null;
            Application.LogCallback log = (message, stack, type) => { if (message.StartsWith("网络连接失败:")) warning = message; };
            Application.logMessageReceived += log;
            bool answered = false;
            try
            {
                // Stopping the service before the send makes the connection fail, and the logged
                // warning must name its URL.
                service.Dispose();
                Send("你好", GenderType.Female, d => answered = true);

                Assert.True(Until(() => warning != null));
                Assert.Contains(service.Url, warning);
                // Twenty more frames confirm the handler is never called after the failure.
                PlayerLoop.Step(20);
                Assert.False(answered);
            }
            finally { Application.logMessageReceived -= log; }
        }
    }
}
