/*
 * Turns HTTP responses into typed results by reading their JSON body with Json.NET. Each handler
 * runs the base Response handling first and then ResponseBody.Read, which returns null unless the
 * response's Status is Successful or when the content is blank. The body, or the property under a
 * root key, is then converted to the target type. The three-object form reads the whole body and
 * takes three named properties from it.
 */
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace TalriTix.Core
{
    public class Response<T> : Response
    {
        public T ResponseObject { get; set; }

        public Dictionary<string, List<int>> Dictionary { get; set; }

        /// <summary>
        /// Hides the base method so that a call on Response&lt;T&gt; also deserializes the whole
        /// body as T, with no root key.
        /// </summary>
        public new void HandleHttpResponseMessage(HttpResponseMessage httpResponseMessage)
        {
            HandleHttpResponseMessage(httpResponseMessage, null);
        }

        public void HandleHttpResponseMessage(HttpResponseMessage httpResponseMessage, string rootKey)
        {
            base.HandleHttpResponseMessage(httpResponseMessage);
            JToken body = ResponseBody.Read(this, httpResponseMessage, rootKey);
            if (body != null)
            {
                // A root key missing from the body gives a null token, so ResponseObject keeps
                // whatever value it had before.
                this.ResponseObject = body.ToObject<T>();
            }
        }
    }

    public class Response<T1, T2> : Response
    {
        public T1 ResponseObject { get; set; }

        public Dictionary<string, List<T2>> Dictionary { get; set; }

        public void HandleHttpResponseMessage(HttpResponseMessage httpResponseMessage, string rootKey)
        {
            base.HandleHttpResponseMessage(httpResponseMessage);
            JToken body = ResponseBody.Read(this, httpResponseMessage, rootKey);
            if (body != null)
            {
                this.ResponseObject = body.ToObject<T1>();
            }
        }
    }

    public class Response<T1, T2, T3> : Response
    {
        public T1 ResponseObject1 { get; set; }
        public T2 ResponseObject2 { get; set; }
        public T3 ResponseObject3 { get; set; }

        public void HandleHttpResponseMessage(HttpResponseMessage httpResponseMessage, string rootKey1, string rootKey2, string rootKey3)
        {
            base.HandleHttpResponseMessage(httpResponseMessage);
            JToken body = ResponseBody.Read(this, httpResponseMessage, null);
            // The ?. covers a null body from a failed or empty response. All three keys must be
            // present, so if any one is missing, none of the three objects is set.
            if (body?[rootKey1] != null && body[rootKey2] != null && body[rootKey3] != null)
            {
                this.ResponseObject1 = body[rootKey1].ToObject<T1>();
                this.ResponseObject2 = body[rootKey2].ToObject<T2>();
                this.ResponseObject3 = body[rootKey3].ToObject<T3>();
            }
        }
    }

    static class ResponseBody
    {
        // The payload of a successful response: the whole body, or the property named by the root key.
        public static JToken Read(Response response, HttpResponseMessage httpResponseMessage, string rootKey)
        {
            if (response.Status != StatusCode.Successful)
            {
                return null;
            }
            // Blocks the calling thread until the whole content has been read as a string.
            string content = httpResponseMessage.Content.ReadAsStringAsync().Result;
            if (string.IsNullOrWhiteSpace(content))
            {
                return null;
            }
            // Content that is not valid JSON makes JToken.Parse throw, and the exception is not
            // caught here.
            JToken json = JToken.Parse(content);
            // A null root key returns the whole document; otherwise it returns the named property,
            // or null when it is absent.
            return rootKey == null ? json : json[rootKey];
        }
    }
}
