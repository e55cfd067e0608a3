/*
 * Sends GET or JSON POST requests through one shared HttpClient, each on a thread-pool task. A
 * non-success status or an exception is logged and becomes an empty body, and the callback is then
 * invoked once.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace ClientCore
{
    /// <summary>
    /// Requests to the game server at APP.httpAddress. The callback runs on a worker thread with the
    /// response body, or "" when the request fails.
    /// </summary>
    public class HTTP : BaseClass<HTTP>
    {
        /// <summary>
        /// Static, so every request from every instance shares one client and its connections.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        public void HttpAsyncGet(string path, Action<string> callback, bool flag)
        {
            Send(new HttpRequestMessage(HttpMethod.Get, Url(path)), callback);
        }

        public void HttpAsyncPost(string path, string body, Action<string> callback, bool flag)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, Url(path));
            request.Content = new StringContent(body, Encoding.UTF8, "application/json");
            Send(request, callback);
        }

        private string Url(string path)
        {
            // Trailing slashes are cut from the base, so path should begin with "/": "base/" plus
            // "/login" gives "base/login".
            return APP.Ins.httpAddress.url.TrimEnd('/') + path;
        }

        private void Send(HttpRequestMessage request, Action<string> callback)
        {
            Task.Run(async () =>
            {
                // Stays "" unless a success response is read, so a bad status and an exception
                // look the same to the callback.
                string str = "";
                try
                {
                    using (HttpResponseMessage response = await client.SendAsync(request))
                    {
                        // A non-success status is logged with its numeric code and the body is not
                        // read.
                        if (response.IsSuccessStatusCode)
                            str = await response.Content.ReadAsStringAsync();
                        else
                            Debug.LogError("HTTP " + request.RequestUri + ": " + (int)response.StatusCode);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("HTTP " + request.RequestUri + ": " + e.Message);
                }
                // A separate try, so an exception thrown by the callback is logged as its own and
                // never counted as a failed request.
                try
                {
                    callback(str);
                }
                catch (Exception e)
                {
                    Debug.LogError("HTTP callback " + request.RequestUri + ": " + e);
                }
            });
        }
    }
}
