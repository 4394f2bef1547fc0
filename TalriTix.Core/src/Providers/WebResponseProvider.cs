/*
 * Synchronous HTTP helpers over one shared HttpClient that is created on first use of Client. Get,
 * Post, Put, Delete, DeleteBatch, Patch and CallService block on the async call through Wait. Wait
 * rewraps connection failures and timeouts as a WebException inside an AggregateException, the
 * shape the data-access catch blocks test for. PostAsync hands back the task instead.
 */
using System;
using System.Net;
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
                    // The timeout is 1 hour, 10 minutes and 10 seconds, so a stalled request
                    // blocks its caller that long before it fails as a TaskCanceledException.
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
            // Only the send goes through Wait. A failure while reading the body comes out of
            // .Result without being rewrapped.
            return Wait(Client.GetAsync(url)).Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Wait for the call; a failed or timed-out connection reaches the caller as the WebException it looks for.
        /// </summary>
        static HttpResponseMessage Wait(Task<HttpResponseMessage> call)
        {
            try
            {
                // Result throws an AggregateException when the task fails. Inner exceptions other
                // than the two filtered types pass through unchanged.
                return call.Result;
            }
            catch (AggregateException aggEx) when (aggEx.InnerException is HttpRequestException || aggEx.InnerException is TaskCanceledException)
            {
                throw new AggregateException(new WebException(aggEx.InnerException.Message, aggEx.InnerException));
            }
        }

        public static HttpResponseMessage Get(string url, Dictionary<string, string> header=null) 
        {
            return Wait(Client.GetAsync(url));
        }

        public static HttpResponseMessage Post(string url, HttpContent httpContent=null)
        {
            return Wait(Client.PostAsync(url, httpContent));
        }

        public static HttpResponseMessage Put(string url, HttpContent httpContent)
        {
            return Wait(Client.PutAsync(url, httpContent));
        }

        public static HttpResponseMessage Delete(string url)
        {
            return Wait(Client.DeleteAsync(url));
        }
            
        public static HttpResponseMessage DeleteBatch(string url, string httpContent)
        {
            // DeleteAsync takes no content, so a DELETE with a JSON body is built as an
            // HttpRequestMessage and sent through SendAsync.
            var request = new HttpRequestMessage()
            {
                Content = new StringContent(httpContent, Encoding.UTF8, "application/json"),
                Method = HttpMethod.Delete,
                RequestUri = new Uri(url)
            };

            return Wait(Client.SendAsync(request));
        }

        public static HttpResponseMessage Patch(string url, HttpContent httpContent)
        {
            return Wait(Client.PatchAsync(new Uri(url), httpContent));
        }

        public async static Task<HttpResponseMessage> PatchAsync(this HttpClient client, Uri requestUri, HttpContent content)
        {
            var request = new HttpRequestMessage(new HttpMethod("PATCH"), requestUri) { Content = content };
            var response = new HttpResponseMessage();

            try
            {
                response = await client.SendAsync(request);
            }
            catch (TaskCanceledException ex)
            {
                // A cancelled or timed-out PATCH becomes a WebException. Blocked on through
                // .Result, it reaches callers inside an AggregateException, just as the other
                // verbs do.
                throw new WebException(ex.Message, ex);
            }

            return response;
        }

        public async static Task<HttpResponseMessage> PostAsync(string url, HttpContent httpContent)
        {
            // Awaiting this yields the raw HttpRequestException or TaskCanceledException, because
            // it does not pass through Wait.
            return await Client.PostAsync(url, httpContent);
        }

    }
}
