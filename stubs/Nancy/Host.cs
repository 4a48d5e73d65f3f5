// Stands in for Nancy.Hosting.Self: the self host, here over System.Net.HttpListener, one request at a time.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Nancy.Bootstrapper;

namespace Nancy.Hosting.Self
{
    public class UrlReservations
    {
        public bool CreateAutomatically { get; set; }
    }

    public class HostConfiguration
    {
        public UrlReservations UrlReservations { get; set; } = new UrlReservations();
        public bool AllowChunkedEncoding { get; set; } = true;
    }

    public class NancyHost
    {
        readonly INancyBootstrapper bootstrapper;
        /// <summary>
        /// Never read: no URL reservation is made and each response carries a Content-Length, where
        /// Nancy's self host can create reservations and send chunked bodies.
        /// </summary>
        readonly HostConfiguration configuration;
        readonly Uri[] baseUris;
        HttpListener listener;

        public NancyHost(INancyBootstrapper bootstrapper, HostConfiguration configuration, params Uri[] baseUris)
        {
            this.bootstrapper = bootstrapper;
            this.configuration = configuration;
            this.baseUris = baseUris;
        }

        public void Start()
        {
            bootstrapper.Initialise();
            var engine = bootstrapper.GetEngine();
            listener = new HttpListener();
            foreach (var uri in baseUris)
                listener.Prefixes.Add(uri.GetLeftPart(UriPartial.Path).TrimEnd('/') + "/");
            listener.Start();
            var running = listener;
            new Thread(() => Serve(running, engine)) { IsBackground = true, Name = "NancyHost" }.Start();
        }

        void Serve(HttpListener running, NancyEngine engine)
        {
            while (running.IsListening)
            {
                HttpListenerContext http;
                try { http = running.GetContext(); }
                catch (Exception) { return; }
                try { Answer(http, engine); }
                catch (Exception) { http.Response.Abort(); }
            }
        }

        void Answer(HttpListenerContext http, NancyEngine engine)
        {
            var body = new MemoryStream();
            http.Request.InputStream.CopyTo(body);
            body.Position = 0;
            var basePath = baseUris.Select(u => u.AbsolutePath.TrimEnd('/')).FirstOrDefault(p => http.Request.Url.AbsolutePath.StartsWith(p)) ?? "";
            var request = new Request
            {
                Method = http.Request.HttpMethod.ToUpperInvariant(),
                Path = Uri.UnescapeDataString(http.Request.Url.AbsolutePath.Substring(basePath.Length)),
                Body = body
            };
            var response = engine.HandleRequest(request).Response;
            var content = new MemoryStream();
            response.Contents(content);
            http.Response.StatusCode = (int)response.StatusCode;
            http.Response.ContentType = response.ContentType;
            http.Response.ContentLength64 = content.Length;
            if (request.Method != "HEAD") content.WriteTo(http.Response.OutputStream);
            http.Response.Close();
        }

        public void Stop()
        {
            if (listener == null) return;
            listener.Close();
            listener = null;
        }
    }
}
