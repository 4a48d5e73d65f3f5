using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Jalvorix.Smartsuit.Studio;
using Nancy.Hosting.Self;
using UnityEngine;
using Xunit;

namespace Studio.Tests
{
    public class RestApiTests
    {
        [Fact]
        public void ApiAnswersOnItsKeyedRouteAndTurnsOtherPathsIntoJsonErrors()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var host = new NancyHost(new StudioRestBootstrapper(new ApiKeyContainer("k3y"), Application.streamingAssetsPath),
                new HostConfiguration(), new Uri("http://localhost:" + port));
            host.Start();
            try
            {
                var http = new HttpClient { BaseAddress = new Uri("http://localhost:" + port) };
                var ok = http.GetAsync("/v1/k3y").Result;
                Assert.Equal(HttpStatusCode.OK, ok.StatusCode);
                Assert.Equal("{\"description\":\"v1\",\"response_code\":\"OK\"}", ok.Content.ReadAsStringAsync().Result);
                var wrongKey = http.GetAsync("/v1/other").Result;
                Assert.Equal(HttpStatusCode.NotFound, wrongKey.StatusCode);
                Assert.Contains("INVALID_REQUEST", wrongKey.Content.ReadAsStringAsync().Result);
                var error = http.GetAsync("/v1/intentional/server/error").Result;
                Assert.Equal(HttpStatusCode.InternalServerError, error.StatusCode);
                Assert.Contains("UNEXPECTED_ERROR", error.Content.ReadAsStringAsync().Result);
            }
            finally
            {
                host.Stop();
            }
        }
    }
}
