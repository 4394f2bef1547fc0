/*
 * Fetches communication templates from the API over HTTP and wraps each outcome in a Response. No
 * exceptions escape to the caller. Each method sends a GET through WebResponseProvider and lets
 * Response.HandleHttpResponseMessage fill the result. It then turns the exceptions it catches into
 * status codes on that same response. The list call uses the current User.Instance passport key.
 * The detail call puts the template key into the URL path.
 */
using Newtonsoft.Json;
using TalriTix.Core.Providers;
using TalriTix.Core.ViewModels.Global;
using System;
using System.Collections.Generic;
using System.Net;

namespace TalriTix.Core
{
    public static class CommunicationTemplateDA
    {
        public static Response<List<CommunicationTemplate>> GetCommunicationTemplates()
        {
            Response<List<CommunicationTemplate>> response = new Response<List<CommunicationTemplate>>();
            try
            {
                // The passport key is URL-encoded before it goes into the query string.
                var httpResponse = WebResponseProvider.Get(string.Format(ZALLENEXGlobal.apiUrl + "communicationTemplate?PassportKey={0}", WebUtility.UrlEncode(User.Instance.passportKey)), null);
                response.HandleHttpResponseMessage(httpResponse, "communicationTemplates");
                // An unsuccessful status from the handler is returned as it is. The empty-list
                // check runs only after a successful parse.
                if (response.Status != StatusCode.Successful) return response;
                if (response.ResponseObject.Count == 0)
                {
                    // An empty list is treated as a failure. The exception is caught just below
                    // and becomes the EmptyResponseException status.
                    throw new EmptyResponseException();
                }
            }
            catch (AggregateException ex)
            {
                // The predicate returns true for every inner exception, so none is rethrown. Only
                // an inner WebException changes the status, to NetworkError. Any other inner
                // exception leaves the status as the handler set it.
                ex.Handle((x) =>
                {
                    if (x is WebException)
                    {
                        response.SetStatus(StatusCode.NetworkError, x.Message);
                    }
                    return true;
                });
            }
            catch (JsonException ex)
            {
                response.SetStatus(StatusCode.SerializationError, ex.Message);
            }
            catch (EmptyResponseException ex)
            {
                response.SetStatus(StatusCode.EmptyResponseException, ex.Message);
            }

            return response;
        }

        public static Response<CommunicationTemplateDetail> GetCommunicationTemplateDetail(string myCommunicationTemplateKey)
        {
            Response<CommunicationTemplateDetail> response = new Response<CommunicationTemplateDetail>();
            try
            {
                // The key goes into the path. The Domain ends in "?", and the URL is produced by
                // URLBuilder.GetURL.
                URLBuilder myUrl = new URLBuilder()
                {
                    Domain = ZALLENEXGlobal.apiUrl + "communicationTemplate/" + myCommunicationTemplateKey + "?",
                };
                var httpResponse = WebResponseProvider.Get(myUrl.GetURL(), null);
                // Null is passed where the list call passes "communicationTemplates". Unlike the
                // list call, no check for an empty result follows.
                response.HandleHttpResponseMessage(httpResponse, null);
            }
            catch (AggregateException ex)
            {
                ex.Handle((x) =>
                {
                    if (x is WebException)
                    {
                        response.SetStatus(StatusCode.NetworkError, x.Message);
                    }
                    return true;
                });
            }
            catch (JsonException ex)
            {
                response.SetStatus(StatusCode.SerializationError, ex.Message);
            }
            catch (EmptyResponseException ex)
            {
                response.SetStatus(StatusCode.EmptyResponseException, ex.Message);
            }

            return response;
        }
    }
}
