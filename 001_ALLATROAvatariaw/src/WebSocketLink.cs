/*
 * Keeps one client websocket per link. Reconnection reuses an open socket or calls Connect, which
 * disposes the old client, opens a new one and starts a background Receive loop on it. Receive
 * gathers frames into whole UTF-8 text messages and passes each to ParseResult, which subclasses
 * override. The loop stops on a close frame, when the socket leaves the Open state, or on an
 * exception, which it only logs. Every await uses the one token taken from m_cSource.
 */
using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Debug = UnityEngine.Debug;

namespace ALLATRO.Avatariaw
{
    /// <summary>
    /// A websocket session: connects (again) on demand, and hands each text message it receives to
    /// ParseResult.
    /// </summary>
    public abstract class WebSocketLink
    {
        /// <summary>
        /// A setting: every link connects here (the local service stand-in) in place of the address
        /// its subclass names; empty keeps that address.
        /// </summary>
        public static string Url = "ws://127.0.0.1:8004/digitalhuman-ws";

        protected readonly Uri m_uri = null;
        protected ClientWebSocket m_client = null;
        protected readonly CancellationTokenSource m_cSource = new CancellationTokenSource();
        protected CancellationToken m_cToken;

        protected WebSocketLink(string url)
        {
            // The static Url, when not empty, replaces the subclass address; it is read only here,
            // so it must be set before a link is made.
            m_uri = new Uri(string.IsNullOrEmpty(Url) ? url : Url);
            m_cToken = m_cSource.Token;
        }

        /// <summary>
        /// 收到的一条完整文本消息
        /// </summary>
        protected virtual void ParseResult(object result)
        {
        }

        protected virtual async Task<bool> Connect()
        {
            m_client?.Dispose();
            m_client = new ClientWebSocket();
            try
            {
                await m_client.ConnectAsync(m_uri, m_cToken);
            }
            catch (Exception ex)
            {
                Debug.LogWarning("网络连接失败:" + m_uri + " " + ex.Message);
                return false;
            }
            // Not awaited, so Connect returns true while the loop goes on reading this client.
            Receive(m_client);
            return true;
        }

        /// <summary>
        /// 连接已打开时直接返回true，否则重新连接
        /// </summary>
        protected async Task<bool> Reconnection()
        {
            if (m_client != null && m_client.State == WebSocketState.Open)
                return true;
            return await Connect();
        }

        protected ArraySegment<byte> GetBuffer(string text)
        {
            return new ArraySegment<byte>(Encoding.UTF8.GetBytes(text));
        }

        private async void Receive(ClientWebSocket client)
        {
            byte[] buffer = new byte[8192];
            List<byte> message = new List<byte>();
            try
            {
                while (client.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult result = await client.ReceiveAsync(new ArraySegment<byte>(buffer), m_cToken);
                    if (result.MessageType == WebSocketMessageType.Close) break;
                    // Partial frames pile up until EndOfMessage, so a 20000-byte message can
                    // arrive as 8192, 8192 and 3616 bytes and is decoded only once.
                    message.AddRange(new ArraySegment<byte>(buffer, 0, result.Count));
                    if (!result.EndOfMessage) continue;
                    string text = Encoding.UTF8.GetString(message.ToArray());
                    message.Clear();
                    ParseResult(text);
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning("网络接收中断:" + ex.Message);
            }
        }
    }
}
