// Stands in for Nancy's bootstrapper, TinyIoC container, static content conventions and request engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Nancy.Bootstrapper;
using Nancy.Conventions;
using Nancy.ErrorHandling;
using Nancy.TinyIoc;

namespace Nancy.TinyIoc
{
    public sealed class TinyIoCContainer
    {
        readonly Dictionary<Type, Func<object>> registrations = new Dictionary<Type, Func<object>>();

        public void Register(Type registerType)
        {
            object single = null;
            registrations[registerType] = () => single ?? (single = Construct(registerType));
        }

        public void Register(Type registerType, object instance) { registrations[registerType] = () => instance; }

        public object Resolve(Type type)
        {
            Func<object> make;
            if (registrations.TryGetValue(type, out make)) return make();
            // Unresolvable abstract types and interfaces throw InvalidOperationException here,
            // where TinyIoC throws its TinyIoCResolutionException.
            if (type.IsAbstract || type.IsInterface) throw new InvalidOperationException("Unable to resolve type: " + type.FullName);
            return Construct(type);
        }

        object Construct(Type type)
        {
            // Takes the constructor with the most parameters even if one of them cannot be
            // resolved; TinyIoC falls back to a constructor it can resolve.
            var ctor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }
    }
}

namespace Nancy.Conventions
{
    public class NancyConventions
    {
        public IList<Func<NancyContext, string, Response>> StaticContentsConventions { get; private set; } = new List<Func<NancyContext, string, Response>>();
    }

    public static class StaticContentConventionBuilder
    {
        /// <summary>
        /// Any other extension gives application/octet-stream; Nancy looks types up in a far larger
        /// table.
        /// </summary>
        static readonly Dictionary<string, string> MimeTypes = new Dictionary<string, string>
        {
            { ".html", "text/html" }, { ".css", "text/css" }, { ".js", "application/javascript" }, { ".json", "application/json" },
            { ".png", "image/png" }, { ".jpg", "image/jpeg" }, { ".svg", "image/svg+xml" }, { ".ico", "image/x-icon" }
        };

        // GET /requestedPath/a/b is the file contentPath/a/b under the root path.
        public static Func<NancyContext, string, Response> AddDirectory(string requestedPath, string contentPath)
        {
            return (context, root) =>
            {
                var path = Route.Split(context.Request.Path);
                if (context.Request.Method != "GET" || path.Length < 2 || !string.Equals(path[0], requestedPath.Trim('/'), StringComparison.OrdinalIgnoreCase)) return null;
                var dir = Path.GetFullPath(Path.Combine(root, contentPath));
                var file = Path.GetFullPath(Path.Combine(dir, Path.Combine(path.Skip(1).ToArray())));
                if (!file.StartsWith(dir + Path.DirectorySeparatorChar) || !File.Exists(file)) return null;
                string type;
                if (!MimeTypes.TryGetValue(Path.GetExtension(file).ToLowerInvariant(), out type)) type = "application/octet-stream";
                return new Response { ContentType = type, Contents = s => { using (var f = File.OpenRead(file)) f.CopyTo(s); } };
            };
        }
    }
}

namespace Nancy.Bootstrapper
{
    public interface INancyBootstrapper
    {
        void Initialise();
        NancyEngine GetEngine();
    }
}

namespace Nancy
{
    public class DefaultNancyBootstrapper : INancyBootstrapper
    {
        NancyEngine engine;

        class AppRoot : IRootPathProvider { public string GetRootPath() { return AppContext.BaseDirectory; } }

        protected virtual IRootPathProvider RootPathProvider { get { return new AppRoot(); } }
        protected virtual void ConfigureApplicationContainer(TinyIoCContainer container) { }
        protected virtual void ConfigureConventions(NancyConventions nancyConventions) { }
        protected virtual void ConfigureRequestContainer(TinyIoCContainer container, NancyContext context) { }

        // Modules and status-code handlers are found in the loaded assemblies that use Nancy, as Nancy does.
        public void Initialise()
        {
            var container = new TinyIoCContainer();
            var root = RootPathProvider;
            container.Register(typeof(IRootPathProvider), root);
            ConfigureApplicationContainer(container);
            var conventions = new NancyConventions();
            ConfigureConventions(conventions);
            var types = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetReferencedAssemblies().Any(n => n.Name == "Nancy"))
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .Where(t => t.IsClass && !t.IsAbstract).ToList();
            // Modules are built once and reused for all requests with only Context reassigned,
            // where Nancy resolves new ones per request.
            var modules = types.Where(t => typeof(NancyModule).IsAssignableFrom(t)).Select(t => (NancyModule)container.Resolve(t)).ToList();
            var handlers = types.Where(t => typeof(IStatusCodeHandler).IsAssignableFrom(t)).Select(t => (IStatusCodeHandler)container.Resolve(t)).ToList();
            // Every request gets the application container itself, where Nancy passes a fresh
            // child container, so registrations made for one request persist into later ones.
            engine = new NancyEngine(root.GetRootPath(), modules, handlers, conventions.StaticContentsConventions, context => ConfigureRequestContainer(container, context));
        }

        public NancyEngine GetEngine() { return engine; }
    }

    public class NancyEngine
    {
        readonly string rootPath;
        readonly List<NancyModule> modules;
        readonly List<IStatusCodeHandler> handlers;
        readonly IList<Func<NancyContext, string, Response>> staticContents;
        readonly Action<NancyContext> requestStarted;

        internal NancyEngine(string rootPath, List<NancyModule> modules, List<IStatusCodeHandler> handlers,
            IList<Func<NancyContext, string, Response>> staticContents, Action<NancyContext> requestStarted)
        {
            this.rootPath = rootPath;
            this.modules = modules;
            this.handlers = handlers;
            this.staticContents = staticContents;
            this.requestStarted = requestStarted;
        }

        public NancyContext HandleRequest(Request request)
        {
            var context = new NancyContext { Request = request, RootPath = rootPath };
            requestStarted(context);
            try
            {
                context.Response = staticContents.Select(c => c(context, rootPath)).FirstOrDefault(r => r != null) ?? Dispatch(context);
            }
            catch (Exception e)
            {
                var error = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                context.Response = StaticConfiguration.DisableErrorTraces ? (Response)HttpStatusCode.InternalServerError : (Response)error.ToString();
                context.Response.StatusCode = HttpStatusCode.InternalServerError;
            }
            var handler = handlers.FirstOrDefault(h => h.HandlesStatusCode(context.Response.StatusCode, context));
            if (handler != null) handler.Handle(context.Response.StatusCode, context);
            return context;
        }

        Response Dispatch(NancyContext context)
        {
            var path = Route.Split(context.Request.Path);
            // The first match in module and route order wins; Nancy scores the candidates and
            // prefers literal segments to parameters.
            foreach (var module in modules)
                foreach (var route in module.Routes)
                {
                    var parameters = route.Match(context.Request.Method, path);
                    if (parameters == null) continue;
                    module.Context = context;
                    object result = route.Action(parameters);
                    if (result is Response) return (Response)result;
                    if (result is HttpStatusCode) return (HttpStatusCode)result;
                    if (result is int) return (HttpStatusCode)(int)result;
                    return result == null ? null : result.ToString();
                }
            return HttpStatusCode.NotFound;
        }
    }
}
