using System;
using System.Threading.Tasks;
using System.Net.Http;
using System.Text;
using System.Collections.Generic;
using System.Threading;

namespace TalriTix.Core.Providers
{
    public static class WebResponseProvider
    {
        private static HttpClient _client;

        public static HttpClient Client
        {
            get 
            {
                if (_client == null)
                {
                    _client = new HttpClient();
                    _client.Timeout = new TimeSpan(hours: 1, minutes: 10, seconds: 10);
                }

                return _client;
            }
        }

        /// <summary>
        /// Create an HTTP request for the given URL, get the response and
        /// return the body of the response.
        /// </summary>
        public static string CallService(string url)
        {
            return Client.GetAsync(url).Result.Content.ReadAsStringAsync().Result;
        }

        public static HttpResponseMessage Get(string url, Dictionary<string, string> header=null) 
        {
            return Client.GetAsync(url).Result;
        }

        public static HttpResponseMessage Post(string url, HttpContent httpContent=null)
        {
            return Client.PostAsync(url, httpContent).Result;
        }

        public static HttpResponseMessage Put(string url, HttpContent httpContent)
        {
            return Client.PutAsync(url, httpContent).Result;
        }

        public static HttpResponseMessage Delete(string url)
        {
            return Client.DeleteAsync(url).Result;
        }
            
        public static HttpResponseMessage DeleteBatch(string url, string httpContent)
        {
            var request = new HttpRequestMessage()
            {
                Content = new StringContent(httpContent, Encoding.UTF8, "application/json"),
                Method = HttpMethod.Delete,
                RequestUri = new Uri(url)
            };

            return Client.SendAsync(request).Result;
        }

        public static HttpResponseMessage Patch(string url, HttpContent httpContent)
        {
            return Client.PatchAsync(new Uri(url), httpContent).Result;
        }

        public async static Task<HttpResponseMessage> PatchAsync(this HttpClient client, Uri requestUri, HttpContent iContent)
        {
            var request = new HttpRequestMessage(new HttpMethod("PATCH"), requestUri) { Content = iContent };
            var response = new HttpResponseMessage();

            try
            {
                response = await client.SendAsync(request);
            }
            catch (TaskCanceledException)
            {
            }

            return response;
        }

        public async static Task<HttpResponseMessage> PostAsync(string url, HttpContent httpContent)
        {
            return await Client.PostAsync(url, httpContent);
        }

    }
}
