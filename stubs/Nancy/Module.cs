// Stands in for Nancy's modules, requests and responses: routes with {param} segments, views as files under the root path.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Text;

namespace Nancy
{
    /// <summary>
    /// Only four status codes; Nancy's enum has the full HTTP set.
    /// </summary>
    public enum HttpStatusCode { OK = 200, NotFound = 404, NotAcceptable = 406, InternalServerError = 500 }

    public static class StaticConfiguration
    {
        public static bool DisableErrorTraces { get; set; } = true;
    }

    public interface IHideObjectMembers
    {
        Type GetType();
    }

    public interface IRootPathProvider : IHideObjectMembers
    {
        string GetRootPath();
    }

    public class Request
    {
        public string Method { get; set; }
        public string Path { get; set; }
        public Stream Body { get; set; }
    }

    public class Response
    {
        public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.OK;
        public string ContentType { get; set; } = "text/html";
        public Action<Stream> Contents { get; set; } = s => { };

        public static implicit operator Response(string contents)
        {
            var bytes = Encoding.UTF8.GetBytes(contents ?? "");
            return new Response { Contents = s => s.Write(bytes, 0, bytes.Length) };
        }

        public static implicit operator Response(HttpStatusCode statusCode)
        {
            return new Response { StatusCode = statusCode };
        }
    }

    public class NancyContext
    {
        public Request Request { get; set; }
        public Response Response { get; set; }
        internal string RootPath;
    }

    // Route parameters: p.name gives the captured segment.
    public class DynamicDictionary : DynamicObject
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Values are the raw captured strings, or null when absent, where Nancy wraps each in a
        /// DynamicDictionaryValue.
        /// </summary>
        public object this[string name] { get { object v; return values.TryGetValue(name, out v) ? v : null; } set { values[name] = value; } }
        public override bool TryGetMember(GetMemberBinder binder, out object result) { result = this[binder.Name]; return true; }
    }

    public abstract class NancyModule
    {
        internal readonly List<Route> Routes = new List<Route>();

        protected NancyModule()
        {
            Get = new RouteBuilder("GET", this);
            Post = new RouteBuilder("POST", this);
            View = new ViewRenderer(this);
        }

        public RouteBuilder Get { get; private set; }
        /// <summary>
        /// Only GET and POST; Nancy modules also offer Put, Delete and others.
        /// </summary>
        public RouteBuilder Post { get; private set; }
        public ViewRenderer View { get; private set; }
        public NancyContext Context { get; set; }
        public Request Request { get { return Context == null ? null : Context.Request; } }

        public class RouteBuilder
        {
            readonly string method;
            readonly NancyModule module;
            internal RouteBuilder(string method, NancyModule module) { this.method = method; this.module = module; }

            public Func<dynamic, dynamic> this[string path]
            {
                set { module.Routes.Add(new Route(method, path, value)); }
            }
        }

        // A view is the file of that name under the root path, sent as it is.
        public class ViewRenderer
        {
            readonly NancyModule module;
            internal ViewRenderer(NancyModule module) { this.module = module; }

            public Response this[string viewName]
            {
                // Nancy would search its view locations and render through a view engine; here a
                // missing file throws.
                get { return File.ReadAllText(Path.Combine(module.Context.RootPath, viewName)); }
            }
        }
    }

    internal class Route
    {
        readonly string method;
        readonly string[] segments;
        public readonly Func<dynamic, dynamic> Action;

        public Route(string method, string path, Func<dynamic, dynamic> action)
        {
            this.method = method;
            segments = Split(path);
            Action = action;
        }

        internal static string[] Split(string path) { return path.Trim('/').Split('/', StringSplitOptions.RemoveEmptyEntries); }

        public DynamicDictionary Match(string requestMethod, string[] path)
        {
            if (requestMethod != method && !(requestMethod == "HEAD" && method == "GET")) return null;
            if (path.Length != segments.Length) return null;
            var parameters = new DynamicDictionary();
            for (int i = 0; i < path.Length; i++)
            {
                var s = segments[i];
                // The whole text between braces is the name: Nancy's optional {name?} segments,
                // defaults and {name:int} constraints are not recognised.
                if (s.StartsWith("{") && s.EndsWith("}")) parameters[s.Substring(1, s.Length - 2)] = path[i];
                else if (!string.Equals(s, path[i], StringComparison.OrdinalIgnoreCase)) return null;
            }
            return parameters;
        }
    }
}

namespace Nancy.Extensions
{
    public static class RequestStreamExtensions
    {
        public static string AsString(this Stream stream, Encoding encoding = null)
        {
            stream.Position = 0;
            var text = new StreamReader(stream, encoding ?? Encoding.UTF8, true, 1024, true).ReadToEnd();
            stream.Position = 0;
            return text;
        }
    }
}

namespace Nancy.ErrorHandling
{
    public interface IStatusCodeHandler
    {
        bool HandlesStatusCode(HttpStatusCode statusCode, NancyContext context);
        void Handle(HttpStatusCode statusCode, NancyContext context);
    }
}
