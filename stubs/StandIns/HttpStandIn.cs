// Base of the HTTP stand-ins (TinyURL, LMS licence service, ERP integrator): an HttpListener on a free loopback port that hands
// each request, with its body, to the stand-in's Handle on a background thread.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace eWarehouse.StandIns
{
    public abstract class HttpStandIn : IDisposable
    {
        private HttpListener listener;
        private Thread thread;

        public string Url { get; private set; }

        public void Start()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener = new HttpListener();
            listener.Prefixes.Add(Url);
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        public void Dispose()
        {
            if (listener == null)
                return;
            listener.Close();
            listener = null;
            thread.Join();
        }

        protected abstract void Handle(HttpListenerContext context, string body);

        protected static void Reply(HttpListenerContext context, int status, string text, string contentType = "application/json")
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private void Serve()
        {
            HttpListener current = listener;
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = current.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        Handle(context, reader.ReadToEnd());
                }
                catch (Exception ex)
                {
                    Reply(context, 500, "{\"error\":\"" + ex.Message.Replace("\"", "'") + "\"}");
                }
            }
        }
    }
}
