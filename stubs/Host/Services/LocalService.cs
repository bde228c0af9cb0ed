// The local service stand-ins' common part: an HTTP listener on 127.0.0.1 at a free port, whose
// requests are served on the thread pool (never through frames, which may be waiting on them).
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Baidu.VR.Zion.Server
{
    public abstract class LocalService : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        /// <summary>"127.0.0.1:PORT", the address the service listens on.</summary>
        protected readonly string Host;

        protected LocalService()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Host = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add($"http://{Host}/");
            listener.Start();
            Task.Run(Accept);
        }

        public virtual void Dispose() => listener.Close();

        async Task Accept()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                Serve(context);
            }
        }

        protected abstract void Serve(HttpListenerContext context);
    }
}
