/*
 * Provides an API key string to whoever needs it.
 */
namespace Jalvorix.Smartsuit.Studio {

    public interface IApiKeyContainer {
        string GetApiKey();
    }
}
