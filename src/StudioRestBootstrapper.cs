/*
 * Configures the self-hosted Nancy REST service. The root path is the resources folder plus
 * "/web/", under which "Static" requests are served from the "Static" folder. The API module and
 * the app's existing singletons are registered in the application container.
 */
using Nancy;
using Nancy.Bootstrapper;
using Nancy.Conventions;
using Nancy.TinyIoc;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.API;


public class StudioRestBootstrapper : DefaultNancyBootstrapper
{
    IApiKeyContainer keyProvider;
    public string resourcesPath;

    public StudioRestBootstrapper(IApiKeyContainer keyProvider,string resourcesPath)
    {
        // A process-wide Nancy setting; false keeps error traces in responses.
        StaticConfiguration.DisableErrorTraces = false;
        this.keyProvider = keyProvider;
        this.resourcesPath = resourcesPath;
    }

    protected override IRootPathProvider RootPathProvider
    {
        get
        {
            return new SelfHostRootPathProvider(resourcesPath + "/web/");
        }
    }


    protected override void ConfigureApplicationContainer(TinyIoCContainer container) {
        container.Register(typeof(StudioRestAPIv1));
        // Registers instances that already exist, so these singletons must be created before Nancy
        // builds the container.
        container.Register(typeof(IActorsManager), ActorsManager.I);
        container.Register(typeof(IRecorder), SuitDataRecorder.I);
        container.Register(typeof(IExecutor), MainThread.I);
        container.Register(typeof(IApiKeyContainer), keyProvider);
    }

    protected override void ConfigureConventions(NancyConventions nancyConventions)
    {
        nancyConventions.StaticContentsConventions.Add(StaticContentConventionBuilder.AddDirectory("Static", "Static"));

        base.ConfigureConventions(nancyConventions);
    }


    /// <summary>
    /// Overrides the base without calling it, so nothing is registered per request.
    /// </summary>
    protected override void ConfigureRequestContainer(TinyIoCContainer container, NancyContext context)
    {
    }

}
