// Stand-in for the virtual-human speech service that 001's WebSocketOfVTA talks to: a websocket
// on 127.0.0.1 at a free port. It answers CONNECT, HEART_BEAT and TEXT_RENDER; a text is spoken
// back as one DOWN_SUBTITLE and then THREEJS frames (25 a second) of blend-shape values and
// 16 kHz mono WAV audio, both made from the text: each letter a tone, punctuation a pause.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading.Tasks;
using LitJson;

namespace Baidu.VR.Zion.Server
{
    public sealed class SpeechService : LocalService
    {
        const int Rate = 16000, FrameSamples = Rate / 25, FramesPerChar = 5;
        readonly List<WebSocket> sockets = new List<WebSocket>();

        /// <summary>The address to give WebSocketLink.Url.</summary>
        public string Url { get; }
        /// <summary>The actions received, in order.</summary>
        public List<string> Received { get; } = new List<string>();

        SpeechService() { Url = $"ws://{Host}/digitalhuman-ws"; }

        public static SpeechService Start() => new SpeechService();

        public override void Dispose()
        {
            base.Dispose();
            lock (sockets) foreach (var ws in sockets) ws.Abort();
        }

        protected override async void Serve(HttpListenerContext context)
        {
            if (!context.Request.IsWebSocketRequest)
            {
                context.Response.StatusCode = 400;
                context.Response.Close();
                return;
            }
            var ws = (await context.AcceptWebSocketAsync(null)).WebSocket;
            lock (sockets) sockets.Add(ws);
            var buffer = new byte[8192];
            var message = new MemoryStream();
            try
            {
                while (ws.State == WebSocketState.Open)
                {
                    var result = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), default);
                    if (result.MessageType == WebSocketMessageType.Close) break;
                    message.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage) continue;
                    string text = Encoding.UTF8.GetString(message.ToArray());
                    message.SetLength(0);
                    await Answer(ws, JsonMapper.ToObject(text));
                }
            }
            catch (Exception) { }
            lock (sockets) sockets.Remove(ws);
            ws.Dispose();
        }

        async Task Answer(WebSocket ws, JsonData request)
        {
            string action = (string)request["action"];
            lock (Received) Received.Add(action);
            var reply = new Dictionary<string, object> { ["requestId"] = (string)request["requestId"], ["action"] = action };
            if (action == "CONNECT")
            {
                var auth = JsonMapper.ToObject((string)request["body"]);
                reply["message"] = auth.ContainsKey("appId") && auth.ContainsKey("appKey") ? "success" : "fail";
                await Send(ws, reply);
            }
            else if (action == "HEART_BEAT")
            {
                reply["body"] = JsonMapper.ToJson(new Dictionary<string, object> { ["time"] = DateTime.UtcNow.ToString("o") });
                await Send(ws, reply);
            }
            else if (action == "TEXT_RENDER")
            {
                var body = JsonMapper.ToObject((string)request["body"]);
                string spoken = ((string)body["text"]).Trim();
                // per 4117 is the male voice, every other one the female voice
                double pitch = (int)body["per"] == 4117 ? 120 : 220;
                reply["action"] = "DOWN_SUBTITLE";
                reply["body"] = JsonMapper.ToJson(new Dictionary<string, object> { ["content"] = spoken });
                await Send(ws, reply);
                int frames = spoken.Length * FramesPerChar;
                reply["action"] = "THREEJS";
                for (int f = 0; f < frames; f++)
                {
                    reply["body"] = JsonMapper.ToJson(Frame(spoken[f / FramesPerChar], f % FramesPerChar, pitch, f == 0, f == frames - 1, frames));
                    await Send(ws, reply);
                }
            }
        }

        /// <summary>One 40 ms frame of a letter: a tone rising and falling over the letter, the jaw open as loud as it.</summary>
        static Dictionary<string, object> Frame(char letter, int part, double pitch, bool initial, bool last, int frames)
        {
            bool voiced = char.IsLetterOrDigit(letter);
            double hz = pitch * (1 + letter % 5 * 0.1), open = 0;
            var wav = new MemoryStream();
            var w = new BinaryWriter(wav);
            w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + FrameSamples * 2); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(Rate); w.Write(Rate * 2); w.Write((short)2); w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data")); w.Write(FrameSamples * 2);
            for (int i = 0; i < FrameSamples; i++)
            {
                int n = part * FrameSamples + i;
                double envelope = voiced ? Math.Sin(Math.PI * n / (FramesPerChar * FrameSamples)) : 0;
                open += envelope / FrameSamples;
                w.Write((short)(envelope * 0.5 * short.MaxValue * Math.Sin(2 * Math.PI * hz * n / Rate)));
            }
            var values = new Dictionary<string, object> { ["jawOpen"] = open, ["mouthClose"] = 1 - open };
            var agent = new Dictionary<string, object> { ["audio"] = Convert.ToBase64String(wav.ToArray()), ["values"] = values };
            return new Dictionary<string, object>
            {
                ["initial"] = initial, ["last"] = last, ["frame_size"] = frames,
                ["frame"] = new Dictionary<string, object> { ["animation"] = new Dictionary<string, object> { ["agent"] = agent } },
            };
        }

        static Task Send(WebSocket ws, Dictionary<string, object> reply) =>
            ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(JsonMapper.ToJson(reply))), WebSocketMessageType.Text, true, default);
    }
}
