/*
 * Asks the API whether the current user holds a permission on a project or a location, and returns
 * a Response<bool>. Each method sends one GET to the permission endpoint through
 * WebResponseProvider. The request carries User.Instance.userKey and either a ProjectKey or a
 * LocationKey. Response.HandleHttpResponseMessage fills the result using the "permission" key.
 * Each method maps caught exceptions to status codes the same way, so no exception reaches the
 * caller.
 */
using Newtonsoft.Json;
using TalriTix.Core.Providers;
using TalriTix.Core.ViewModels.Global;
using System;
using System.Net;

namespace TalriTix.Core
{
    public static class ZALLENEXPermissionDA
    {
        public static Response<bool> GetPermission_BidProject_CanManage(string myBidProjectId)
        {
            Response<bool> response = new Response<bool>();
            try
            {
                // In the format string, {0} is the first argument, the project id, and {1} is the
                // user key, though UserKey comes first in the query. Both values are URL-encoded.
                var httpResponse = WebResponseProvider.Get(string.Format(ZALLENEXGlobal.apiUrl + "permission?UserKey={1}&ProjectKey={0}", WebUtility.UrlEncode(myBidProjectId), WebUtility.UrlEncode(User.Instance.userKey)), null);
                response.HandleHttpResponseMessage(httpResponse, "permission");
            }
            catch (AggregateException ex)
            {
                // Every inner exception is marked as handled. Only a WebException sets
                // NetworkError.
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
                // A JSON parse failure becomes SerializationError, with the exception's message.
                response.SetStatus(StatusCode.SerializationError, ex.Message);
            }
            catch (EmptyResponseException ex)
            {
                // An EmptyResponseException raised during the call becomes its own status code.
                // This method raises none itself.
                response.SetStatus(StatusCode.EmptyResponseException, ex.Message);
            }

            return response;
        }
        public static Response<bool> GetPermission_CompanyLocation_CanManage(string myLocationId)
        {
            Response<bool> response = new Response<bool>();
            try
            {
                // LocationKey takes the place of ProjectKey. Otherwise the request is built as in
                // the project check.
                var httpResponse = WebResponseProvider.Get(string.Format(ZALLENEXGlobal.apiUrl + "permission?UserKey={1}&LocationKey={0}", WebUtility.UrlEncode(myLocationId), WebUtility.UrlEncode(User.Instance.userKey)), null);
                response.HandleHttpResponseMessage(httpResponse, "permission");
            }
            catch (AggregateException ex)
            {
                // Exceptions map to status codes exactly as in the project check.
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
        public static Response<bool> GetPermission_Company_CanDelete(string myLocationId)
        {
            Response<bool> response = new Response<bool>();
            try
            {
                // Builds the same request as GetPermission_CompanyLocation_CanManage, so it
                // returns what the endpoint gives for that user and location.
                var httpResponse = WebResponseProvider.Get(string.Format(ZALLENEXGlobal.apiUrl + "permission?UserKey={1}&LocationKey={0}", WebUtility.UrlEncode(myLocationId), WebUtility.UrlEncode(User.Instance.userKey)), null);
                response.HandleHttpResponseMessage(httpResponse, "permission");
            }
            catch (AggregateException ex)
            {
                // Same exception handling as the methods above.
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
        public static Response<bool> GetPermission_Contact_CanManage(string myLocationId)
        {
            Response<bool> response = new Response<bool>();
            try
            {
                // Also builds the same location request as
                // GetPermission_CompanyLocation_CanManage.
                var httpResponse = WebResponseProvider.Get(string.Format(ZALLENEXGlobal.apiUrl + "permission?UserKey={1}&LocationKey={0}", WebUtility.UrlEncode(myLocationId), WebUtility.UrlEncode(User.Instance.userKey)), null);
                response.HandleHttpResponseMessage(httpResponse, "permission");
            }
            catch (AggregateException ex)
            {
                // Same exception handling. The caller always gets a response object, never an
                // exception of these kinds.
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
