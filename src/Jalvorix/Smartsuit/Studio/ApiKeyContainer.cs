/*
 * Stores an API key given at construction and returns it unchanged through GetApiKey.
 */
using Jalvorix.Smartsuit.Studio;

namespace Jalvorix.Smartsuit.Studio
{
    public class ApiKeyContainer : IApiKeyContainer
    {
        public ApiKeyContainer(string key)
        {
            Key = key;
        }

        private string Key { get; set; }

        public string GetApiKey()
        {
            return Key;
        }
    }
}
