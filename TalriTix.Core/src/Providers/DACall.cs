/*
 * Shared plumbing for the DA classes. Each request is passed in as a delegate so that it runs
 * inside Catch, and URLs and JSON bodies are built the same way for all calls.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using TalriTix.Core.ViewModels.Global;

namespace TalriTix.Core.Providers
{
    /// <summary>
    /// The DA pattern in one place: send the request, read the answer (from the root key, or the whole body),
    /// and turn network, JSON and empty-list failures into the response's status.
    /// </summary>
    static class DACall
    {
        public static Response<T> Send<T>(Func<HttpResponseMessage> request, string rootKey, Response<T> response)
        {
            Catch(response, () =>
            {
                response.HandleHttpResponseMessage(request(), rootKey);
                // A null ResponseObject is not an ICollection, so only a real empty collection
                // triggers the empty status. Objects that are not collections are never checked.
                if (response.Status == StatusCode.Successful && response.ResponseObject is ICollection list && list.Count == 0)
                {
                    throw new EmptyResponseException();
                }
            });
            return response;
        }

        public static Response Send(Func<HttpResponseMessage> request)
        {
            var response = new Response();
            Catch(response, () => response.HandleHttpResponseMessage(request()));
            return response;
        }

        /// <summary>
        /// Any exception of another type that is not wrapped in an AggregateException passes
        /// through to the caller.
        /// </summary>
        public static void Catch(Response response, Action call)
        {
            try
            {
                call();
            }
            catch (AggregateException aggEx)
            {
                // Every inner exception is marked handled, so none is rethrown. A WebException
                // sets NetworkError; any other inner exception leaves the status unchanged.
                aggEx.Handle(x =>
                {
                    if (x is WebException)
                    {
                        response.SetStatus(StatusCode.NetworkError, x.Message);
                    }
                    return true;
                }); //handle aggregate exceptions
            }
            catch (JsonException ex)
            {
                response.SetStatus(StatusCode.SerializationError, ex.Message);
            }
            catch (EmptyResponseException emptyEx)
            {
                response.SetStatus(StatusCode.EmptyResponseException, emptyEx.Message);
            }
        }

        public static string Url(string format, params object[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                // Each argument is converted to text and URL-encoded before formatting, so the
                // format's own "?" and "&" stay literal: "a b&c" goes in as "a+b%26c". A null
                // argument becomes empty, and the caller's params array is overwritten.
                args[i] = WebUtility.UrlEncode(Convert.ToString(args[i]));
            }
            return ZALLENEXGlobal.apiUrl + string.Format(format, args);
        }

        public static HttpContent Json(object body)
        {
            return new StringContent(body.SerializeToJSON(), Encoding.UTF8, "application/json");
        }
    }
}
