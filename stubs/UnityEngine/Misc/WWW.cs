// Stand-in for the Unity engine: WWW and WWWForm, doing real HTTP with System.Net.Http. A coroutine that
// yields a WWW waits until its request is done (its texture is in Scene/Textures.cs).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public partial class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<(byte[] data, string error)> request;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form) { request = Send(url, form); }

        static async Task<(byte[], string)> Send(string url, WWWForm form)
        {
            try
            {
                using var response = form == null ? await client.GetAsync(url) : await client.PostAsync(url, form.Content());
                var data = await response.Content.ReadAsByteArrayAsync();
                return (data, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
            }
            catch (Exception e) { return (new byte[0], (e.InnerException ?? e).Message); }
        }

        public override bool keepWaiting { get { return !request.IsCompleted; } }
        // Read before the request is done, these wait for it.
        internal byte[] data { get { return request.Result.data; } }
        public string error { get { return request.Result.error; } }
        public string text { get { return Encoding.UTF8.GetString(data); } }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        internal HttpContent Content() { return new FormUrlEncodedContent(fields); }
    }
}
