/*
 * Calls the company endpoints of the remote API and returns every outcome inside a Response
 * object. Each request method builds a URL from ZALLENEXGlobal.apiUrl and the URL-encoded passport
 * key, sends it through WebResponseProvider, and lets Response.HandleHttpResponseMessage fill in
 * the result. The caught failures become a status on the returned Response rather than an
 * exception: a WebException inside an AggregateException becomes NetworkError, and a JsonException
 * becomes SerializationError. The two list requests treat an empty list as an error. On success
 * they also attach an index from first letter to list position, built by GetCompanyIndexedTable.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;
using TalriTix.Core.ViewModels.Common;
using TalriTix.Core.Providers;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using System.Linq;
using Xamarin;

namespace TalriTix.Core.DataAccess
{
    public static class CompanyDA
    {
        //TYPE: GET
        /// <summary>
        /// Method to get list of company 
        /// </summary>
        public static Response<List<CompanyForList>> GetCompanies(string passportKey)
        {

            Response<List<CompanyForList>> response = new Response<List<CompanyForList>>();

            try
            {
                // Here the caller passes in the passport key, while every other request reads it
                // from User.Instance.passportKey.
                var endPoint = String.Format(ViewModels.Global.ZALLENEXGlobal.apiUrl + "company?PassportKey={0}", WebUtility.UrlEncode(passportKey));
                var httpResponse = WebResponseProvider.Get(endPoint, null);

                // HandleHttpResponseMessage sets the status from the reply. The next line returns
                // early on any status other than Successful, so ResponseObject is only counted and
                // indexed for a successful reply.
                response.HandleHttpResponseMessage(httpResponse, "companies");

                if (response.Status != StatusCode.Successful) return response;
                // An empty list is thrown as EmptyResponseException so that it lands in the catch
                // below. This method records it as SerializationError, while GetCompaniesByText
                // records it as StatusCode.EmptyResponseException.
                if (response.ResponseObject.Count != 0)
                {
                    // string.Empty selects the unfiltered branch of GetCompanyIndexedTable, so
                    // every company in the reply gets an entry.
                    response.Dictionary = GetCompanyIndexedTable(response.ResponseObject, string.Empty);
                }
                else
                {
                    throw new EmptyResponseException();
                }

            }
            catch (AggregateException e)
            {
                // Handle runs this lambda once for each inner exception. Returning true marks
                // every one as handled, so nothing is rethrown. Only a WebException changes the
                // status to NetworkError; WebResponseProvider.Wait produces one for failed or
                // timed-out connections. Any other inner exception leaves the status as
                // HandleHttpResponseMessage or the constructor left it. The whole
                // AggregateException, not the inner one, is sent to Insights.
                e.Handle(x =>
                {
                    if (x is WebException)
                    {
                        response.SetStatus(StatusCode.NetworkError, x.Message);

                        if (Insights.IsInitialized)
                            Insights.Report(e, Insights.Severity.Warning);
                    }

                    return true;
                });
            } 
            catch (JsonException wje) 
            {
                // A JsonException raised while the reply is read is recorded as
                // SerializationError, carrying the parser's message.
                response.SetStatus(StatusCode.SerializationError, wje.Message);

                if (Insights.IsInitialized)
                    Insights.Report(wje, Insights.Severity.Warning);
            } 
            catch (EmptyResponseException eex)
            {
                response.SetStatus(StatusCode.SerializationError, eex.Message);

                if (Insights.IsInitialized)
                    Insights.Report(eex, Insights.Severity.Warning);
            }

            return response;
        }

        public static Response<List<CompanyForList>> GetCompaniesByText(string searchText)
        {
            Response<List<CompanyForList>> response = new Response<List<CompanyForList>>();

            try
            {
                // This is the same request as GetCompanies with SearchText added. Both query
                // values are URL-encoded separately, so spaces or ampersands in the search text
                // stay inside SearchText.
                var endPoint = String.Format(ViewModels.Global.ZALLENEXGlobal.apiUrl + "company?PassportKey={0}&SearchText={1}", 
                    WebUtility.UrlEncode(User.Instance.passportKey), 
                    WebUtility.UrlEncode(searchText));
                var httpResponse = WebResponseProvider.Get(endPoint, null);

                response.HandleHttpResponseMessage(httpResponse, "companies");

                if (response.Status != StatusCode.Successful) return response;
                if (response.ResponseObject.Count != 0)
                {
                    response.Dictionary = GetCompanyIndexedTable(response.ResponseObject, string.Empty);
                }
                else
                {
                    throw new EmptyResponseException();
                }

            }
            catch (AggregateException e)
            {
                e.Handle(x =>
                {
                    if (x is WebException)
                    {
                        response.SetStatus(StatusCode.NetworkError, x.Message);

                        if (Insights.IsInitialized)
                            Insights.Report(e, Insights.Severity.Warning);
                    }

                    return true;
                });
            }
            catch (JsonException wje)
            {
                response.SetStatus(StatusCode.SerializationError, wje.Message);

                if (Insights.IsInitialized)
                    Insights.Report(wje, Insights.Severity.Warning);
            }
            catch (EmptyResponseException eex)
            {
                // No matches end up as StatusCode.EmptyResponseException, which lets a caller tell
                // an empty search apart from a body that failed to parse.
                response.SetStatus(StatusCode.EmptyResponseException, eex.Message);

                if (Insights.IsInitialized)
                    Insights.Report(eex, Insights.Severity.Warning);
            }

            return response;
        }

        //TYPE: GET
        /// <summary>
        /// Method to get detail of specific companies 
        /// </summary>
        public static Response<CompanyInfo> GetCompanyDetail(string companyKey)
        {

            Response<CompanyInfo> response = new Response<CompanyInfo>();

            try
            {
                // The company key goes into the path and the passport key into the query. Both are
                // encoded the same way.
                var endPoint = String.Format(ViewModels.Global.ZALLENEXGlobal.apiUrl + "company/{0}?PassportKey={1}", WebUtility.UrlEncode(companyKey), WebUtility.UrlEncode(User.Instance.passportKey));
                var httpResponse = WebResponseProvider.Get(endPoint, null);

                // There is no empty-result check and no EmptyResponseException catch here, so the
                // caller gets whatever status HandleHttpResponseMessage sets.
                response.HandleHttpResponseMessage(httpResponse, null);
            }
            catch (AggregateException e)
            {
                e.Handle(x =>
                {
                    if (x is WebException)
                    {
                        response.SetStatus(StatusCode.NetworkError, x.Message);

                        if (Insights.IsInitialized)
                            Insights.Report(e, Insights.Severity.Warning);
                    }

                    return true;
                });
            }
            catch (JsonException wje)
            {
                response.SetStatus(StatusCode.SerializationError, wje.Message);

                if (Insights.IsInitialized)
                    Insights.Report(wje, Insights.Severity.Warning);
            }

            return response;
        }

        //TYPE: GET
        /// <summary>
        /// Method to get list of duplicate companies 
        /// </summary>
        public static Response<List<DuplicateCompany>> GetDuplicateCompanies(string projectKey, string companyName, 
            string locationName="", string locationPhone="", 
            string locationFax="", string locationPhysicalAddress1="", 
            string locationPhysicalCity="", string locationPhysicalStateKey="", 
            string locationPhysicalCountryKey="", string resultType="json")
        {

            Response<List<DuplicateCompany>> response = new Response<List<DuplicateCompany>>();
            // Starting with an empty list keeps ResponseObject non-null when the request fails
            // before HandleHttpResponseMessage runs, for example on a network error.
            response.ResponseObject = new List<DuplicateCompany>();

            try

            {
                URLBuilder builder = new URLBuilder();
                builder.Domain = ViewModels.Global.ZALLENEXGlobal.apiUrl + "company/duplicateCompanies";
                // PassportKey is always sent, and each later parameter is added only when its
                // value is neither null nor empty.
                builder.Parameters.Add("PassportKey", User.Instance.passportKey);

                if (!string.IsNullOrEmpty(companyName))
                    builder.Parameters.Add("CompanyName", companyName);
                if (!string.IsNullOrEmpty(locationName))
                    builder.Parameters.Add("LocationName", locationName);
                if(!string.IsNullOrEmpty(locationPhone))
                    builder.Parameters.Add("LocationPhone", locationPhone);
                if (!string.IsNullOrEmpty(locationFax))
                    builder.Parameters.Add("LocationFax", locationFax);
                if (!string.IsNullOrEmpty(locationPhysicalAddress1))
                    builder.Parameters.Add("LocationPhysicalAddress1", locationPhysicalAddress1);
                if (!string.IsNullOrEmpty(locationPhysicalCity))
                    builder.Parameters.Add("LocationPhysicalCity", locationPhysicalCity);
                if (!string.IsNullOrEmpty(locationPhysicalStateKey))
                    builder.Parameters.Add("LocationPhysicalStateKey", locationPhysicalStateKey);
                if (!string.IsNullOrEmpty(locationPhysicalCountryKey))
                    builder.Parameters.Add("LocationPhysicalCountryKey", locationPhysicalCountryKey);
                // resultType defaults to "json". So GetDuplicateCompanies(key, "Acme") sends
                // PassportKey, CompanyName=Acme and ResultType=json and nothing else; pass an
                // empty resultType to leave ResultType off.
                if (!string.IsNullOrEmpty(resultType))
                    builder.Parameters.Add("ResultType", resultType);

                var httpResponse = WebResponseProvider.Get(builder.GetURL(), null);

                response.HandleHttpResponseMessage(httpResponse, null);
            }
            catch (AggregateException e)
            {
                // Unlike the list and detail requests, failures caught here are not reported to
                // Insights.
                e.Handle(x =>
                {
                    if (x is WebException)
                    {
                        response.SetStatus(StatusCode.NetworkError, x.Message);
                    }

                    return true;
                });
            }
            catch (JsonException wje)
            {
                response.SetStatus(StatusCode.SerializationError, wje.Message);
            }
            catch (EmptyResponseException eex)
            {
                response.SetStatus(StatusCode.EmptyResponseException, eex.Message);
            }

            return response;
        }

        //TYPE: POST
        /// <summary>
        /// Method to add Add Company with Location
        /// </summary>
        public static Response<CompanyLocationDetails> PostCompanyWithLocation(CompanyLocationDetails companyDetails)
        {
            Response<CompanyLocationDetails> response = new Response<CompanyLocationDetails>();

            try
            {
                var endPoint = string.Format(ViewModels.Global.ZALLENEXGlobal.apiUrl + "company/createWithLocation?PassportKey={0}", WebUtility.UrlEncode(User.Instance.passportKey));
                // The whole CompanyLocationDetails object, company and location together, is
                // serialized as the UTF-8 JSON body.
                var content = new StringContent(ViewModels.Global.ZALLENEXToolBox.SerializeToJSON(companyDetails), Encoding.UTF8, "application/json");

                var httpResponse = WebResponseProvider.Post(endPoint, content);

                response.HandleHttpResponseMessage(httpResponse, null);
            }
            catch (AggregateException e)
            {
                e.Handle(x =>
                {
                    if (x is WebException)
                    {
                        response.Status = StatusCode.NetworkError; response.Message = x.Message;
                    }

                    return true;
                });
            }
            catch (JsonException wje)
            {
                response.SetStatus(StatusCode.SerializationError, wje.Message);
            }

            return response;
        }

        //TYPE: POST
        /// <summary>
        /// Method to add a location to a company
        /// </summary>
        public static Response<CompanyLocationDetails> PostCompanyLocation(CompanyLocationDetails companyDetails)
        {
            Response<CompanyLocationDetails> response = new Response<CompanyLocationDetails>();

            try
            {
                // The route takes its key from companyDetails.companyInformation.companyKey, so
                // companyInformation must be set before this call. The full object still goes in
                // the body.
                var endPoint = string.Format(ViewModels.Global.ZALLENEXGlobal.apiUrl + "company/{0}/location?PassportKey={1}", WebUtility.UrlEncode(companyDetails.companyInformation.companyKey), WebUtility.UrlEncode(User.Instance.passportKey));
                var content = new StringContent(ViewModels.Global.ZALLENEXToolBox.SerializeToJSON(companyDetails), Encoding.UTF8, "application/json");

                var httpResponse = WebResponseProvider.Post(endPoint, content);

                response.HandleHttpResponseMessage(httpResponse, null);
            }
            catch (AggregateException e)
            {
                e.Handle(x =>
                {
                    if (x is WebException)
                    {
                        response.Status = StatusCode.NetworkError; response.Message = x.Message;
                    }

                    return true;
                });
            }
            catch (JsonException wje)
            {
                response.SetStatus(StatusCode.SerializationError, wje.Message);
            }

            return response;
        }

        //TYPE: PATCH
        /// <summary>
        /// Method to add update company detail
        /// </summary>
        public static Response<CompanyInfo> PatchCompanyDetail(CompanyLocationDetails companyDetails)
        {

            Response<CompanyInfo> response = new Response<CompanyInfo>();

            try
            {
                //START SERIALIZATION
                var selectedFields = new List<Expression<Func<CompanyInfo, object>>>();
                // The PATCH goes to the same company route that GetCompanyDetail reads and
                // DeleteCompany deletes.
                var endPoint = string.Format(ViewModels.Global.ZALLENEXGlobal.apiUrl + "company/{0}?PassportKey={1}", WebUtility.UrlEncode(companyDetails.companyInformation.companyKey), WebUtility.UrlEncode(User.Instance.passportKey));

                // headquarters is the only selector handed to the resolver. To send more
                // properties in the PATCH body, add further selectors to selectedFields before the
                // resolver is built.
                selectedFields.Add(c => c.headquarters);

                //IMPORTANT: USED HERE TO PATCH ONLY SPECIFIC PROPERTIES
                var resolver = new DynamicContractResolver<CompanyInfo>(selectedFields.ToArray());
                var serializerSettings = new JsonSerializerSettings { ContractResolver = resolver, Formatting = Newtonsoft.Json.Formatting.Indented };
                // Only companyInformation is serialized here, not the surrounding
                // CompanyLocationDetails, and the reply is read back as a CompanyInfo.
                var content = new StringContent(JsonConvert.SerializeObject(companyDetails.companyInformation, serializerSettings), Encoding.UTF8, "application/json");
                //END SERIALIZATION

                var httpResponse = WebResponseProvider.Patch(endPoint, content);

                response.HandleHttpResponseMessage(httpResponse, null);
            }
            catch (AggregateException e)
            {
                e.Handle(x =>
                {
                    if (x is WebException)
                    {
                        response.Status = StatusCode.NetworkError; response.Message = x.Message;
                    }

                    return true;
                });
            }
            catch (JsonException wje)
            {
                response.SetStatus(StatusCode.SerializationError, wje.Message);
            }

            return response;
        }

        //TYPE: DELETE
        /// <summary>
        /// Method to delete specific company 
        /// </summary>
        public static Response DeleteCompany(string companyKey)
        {
            Response response = new Response();

            try
            {
                // The same route as GetCompanyDetail, sent with DELETE. The non-generic Response
                // carries no result object.
                var endPoint = String.Format(ViewModels.Global.ZALLENEXGlobal.apiUrl + "company/{0}?PassportKey={1}", WebUtility.UrlEncode(companyKey), WebUtility.UrlEncode(User.Instance.passportKey));
                var httpResponse = WebResponseProvider.Delete(endPoint);

                response.HandleHttpResponseMessage(httpResponse);
            }
            catch (AggregateException e)
            {
                e.Handle(x =>
                {
                    if (x is WebException)
                    {
                        response.Status = StatusCode.NetworkError; response.Message = x.Message;
                    }

                    return true;
                });
            }
            catch (JsonException wje)
            {
                response.SetStatus(StatusCode.SerializationError, wje.Message);
            }

            return response;
        }

        /// <summary>
        /// This method build a Dictionary of companies names indexed by the first letter of the Name
        /// </summary>
        /// <returns>The company indexed table.</returns>
        /// <param name="myCompanies">My companies.</param>
        public static Dictionary<string, List<int>> GetCompanyIndexedTable(List<CompanyForList> myCompanies, string myfilter)
        {
            // Maps an upper-cased first letter to the positions of matching companies in
            // myCompanies, so callers look companies up in the original list by those positions.
            Dictionary<string, List<int>> companyTable = new Dictionary<string, List<int>>();

            // Only an exact empty string selects the index-everything branch. Any other filter
            // keeps just the names that contain it, ignoring case.
            if (myfilter == String.Empty)
            {
                int myIndex = 0;
                foreach (var company in myCompanies)
                {
                    // The name falls back from companyName to name to "#", so the first character
                    // always exists. For example, ["acme", "Alpha", a company with neither name]
                    // gives {"A": [0, 1], "#": [2]}.
                    var companyName = !string.IsNullOrEmpty(company.companyName) ? company.companyName : !string.IsNullOrEmpty(company.name) ? company.name : "#";
                    if (companyTable.ContainsKey(companyName[0].ToString().ToUpper()))
                    {
                        companyTable[companyName[0].ToString().ToUpper()].Add(myIndex);
                    }
                    else
                    {
                        companyTable.Add(companyName[0].ToString().ToUpper(), new List<int>() { myIndex });
                    }
                    myIndex++;
                }
            }
            else
            {
                int myIndex = 0;
                foreach (var company in myCompanies)
                {
                    // Here the fallback only happens when companyName is null, and there is no
                    // "#". A company with neither name is skipped, and an empty companyName fails
                    // the Contains test for any non-empty filter.
                    var companyName = (company.companyName != null) ? company.companyName : company.name;
                    if (companyName != null && companyName.Contains(myfilter, StringComparison.OrdinalIgnoreCase))
                    {
                        if (companyTable.ContainsKey(companyName[0].ToString().ToUpper()))
                        {
                            companyTable[companyName[0].ToString().ToUpper()].Add(myIndex);
                        }
                        else
                        {
                            companyTable.Add(companyName[0].ToString().ToUpper(), new List<int>() { myIndex });
                        }
                    }
                    // myIndex advances for skipped companies too, so positions still refer to the
                    // full list. For example, filter "al" over ["Alpha", "Beta", "Gamal"] gives
                    // {"A": [0], "G": [2]}.
                    myIndex++;
                }
            }

            return companyTable;
        }
    }
}
