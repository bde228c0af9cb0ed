// Stands in for ootii's message dispatcher (com.ootii.Messages): messages named by a string (an enum's ToString()) go to the
// listeners of that name, at once or after a delay on the engine's frame clock (a hidden ticker behaviour).
using System.Collections.Generic;
using UnityEngine;

namespace com.ootii.Messages
{
    public delegate void MessageHandler(IMessage rMessage);

    public interface IMessage
    {
        string Type { get; set; }
        object Data { get; set; }
        object Sender { get; set; }
        float Delay { get; set; }
    }

    // Not named Message: hot-fix files that import this namespace write Message.Type for the host's message enums.
    public sealed class Letter : IMessage
    {
        public string Type { get; set; }
        public object Data { get; set; }
        public object Sender { get; set; }
        public float Delay { get; set; }
    }

    public static class MessageDispatcher
    {
        static readonly Dictionary<string, List<MessageHandler>> listeners = new Dictionary<string, List<MessageHandler>>();
        static readonly List<KeyValuePair<float, IMessage>> delayed = new List<KeyValuePair<float, IMessage>>();
        static Ticker ticker;

        static MessageDispatcher() { PlayerLoop.OnReset += () => { listeners.Clear(); delayed.Clear(); }; }

        public static void AddListener(string rMessageType, MessageHandler rHandler) => AddListener(rMessageType, rHandler, false);

        // rImmediate: every listener is registered at once; a running dispatch works on its own snapshot either way.
        public static void AddListener(string rMessageType, MessageHandler rHandler, bool rImmediate)
        {
            if (!listeners.TryGetValue(rMessageType, out var list)) listeners[rMessageType] = list = new List<MessageHandler>();
            if (!list.Contains(rHandler)) list.Add(rHandler);
        }

        public static void RemoveListener(string rMessageType, MessageHandler rHandler) => RemoveListener(rMessageType, rHandler, false);

        public static void RemoveListener(string rMessageType, MessageHandler rHandler, bool rImmediate)
        {
            if (listeners.TryGetValue(rMessageType, out var list)) list.Remove(rHandler);
        }

        public static void SendMessage(string rType, float rDelay = 0f) => SendMessage(new Letter { Type = rType, Delay = rDelay });

        public static void SendMessageData(string rType, object rData = null, float rDelay = 0f) =>
            SendMessage(new Letter { Type = rType, Data = rData, Delay = rDelay });

        public static void SendMessage(IMessage rMessage)
        {
            if (rMessage.Delay <= 0f) { Dispatch(rMessage); return; }
            if (ticker == null)
            {
                var go = new GameObject("[MessageDispatcher]") { hideFlags = HideFlags.HideAndDontSave };
                Object.DontDestroyOnLoad(go);
                ticker = go.AddComponent<Ticker>();
            }
            delayed.Add(new KeyValuePair<float, IMessage>(Time.time + rMessage.Delay, rMessage));
        }

        // A listener removed during the dispatch is skipped; one added during it hears the next message.
        static void Dispatch(IMessage rMessage)
        {
            if (!listeners.TryGetValue(rMessage.Type ?? "", out var list)) return;
            foreach (var handler in list.ToArray())
                if (list.Contains(handler)) handler(rMessage);
        }

        static void Tick()
        {
            var due = delayed.FindAll(d => d.Key <= Time.time);
            delayed.RemoveAll(d => d.Key <= Time.time);
            foreach (var d in due) Dispatch(d.Value);
        }

        sealed class Ticker : MonoBehaviour
        {
            void Update() => Tick();
        }
    }
}
