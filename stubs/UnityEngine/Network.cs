// Engine stand-in (Unity is not rebuilt): WWW over HttpClient and file reads; Engine.HostMap redirects hosts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public partial class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => m_Fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    }

    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient();
        volatile bool m_Done;
        byte[] m_Bytes = new byte[0];

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            Task.Run(async () =>
            {
                try { m_Bytes = await Fetch(url, form); }
                catch (Exception e) { error = e.Message; }
                finally { m_Done = true; }
            });
        }

        public string url { get; }
        public bool isDone => m_Done;
        public string error { get; private set; }
        public byte[] bytes => m_Bytes;
        public string text => Encoding.UTF8.GetString(m_Bytes);
        public override bool keepWaiting => !m_Done;
        /// <summary>
        /// Does nothing here, so a running request keeps going. Unity's Dispose aborts an
        /// in-progress download.
        /// </summary>
        public void Dispose() { }

        internal static async Task<byte[]> Fetch(string url, WWWForm form)
        {
            if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                return await File.ReadAllBytesAsync(url.StartsWith("file://") ? new Uri(url).LocalPath : url);
            var uri = new UriBuilder(url);
            // Unity sends the request to the host named in the URL. Here a host listed in
            // Engine.HostMap is swapped for its mapped host, and the port too when the entry has
            // ":port", before the request is made.
            if (Engine.HostMap.TryGetValue(uri.Host, out string hostPort))
            {
                string[] hp = hostPort.Split(':');
                uri.Host = hp[0];
                if (hp.Length > 1) uri.Port = int.Parse(hp[1]);
            }
            using (HttpResponseMessage r = form == null
                ? await s_Client.GetAsync(uri.Uri)
                : await s_Client.PostAsync(uri.Uri, new FormUrlEncodedContent(form.m_Fields)))
            {
                byte[] body = await r.Content.ReadAsByteArrayAsync();
                if (!r.IsSuccessStatusCode) throw new HttpRequestException((int)r.StatusCode + " " + r.ReasonPhrase);
                return body;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static partial class SceneManager
    {
        // Nothing is loaded: the old scene's objects go when the load is allowed to activate.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Engine.AddSceneLoad(op);
            return op;
        }
    }
}

namespace UnityEngine.Networking
{
    // src only imports this namespace (Player.cs); nothing in it is called.
    public partial class UnityWebRequest
    {
    }
}
