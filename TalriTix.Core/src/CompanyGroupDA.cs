/*
 * Static calls that read, create, update and delete company groups through a remote REST API, plus
 * a helper that groups a list of them by first letter for an indexed list. Each API method builds
 * a URL from ZALLENEXGlobal.apiUrl, makes a blocking call through WebResponseProvider and hands
 * the HttpResponseMessage to the Response object. Network, JSON and empty-list failures become a
 * status code and message on that Response instead of an exception. The two list calls sort their
 * results by name once the call succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalriTix.Core.Providers;
using TalriTix.Core.ViewModels.Global;
using System.Net;
using Newtonsoft.Json;
using System.Net.Http;

namespace TalriTix.Core
{
    /// <summary>
    /// Holds no state: every method builds its own Response and URL, so calls are independent and
    /// can be made in any order.
    /// </summary>
    public static class CompanyGroupDA
    {
        /// <summary>
        /// Gets the company groups.
        /// </summary>
        /// <returns>The company groups.</returns>
        public static Response<List<CompanyGroup>> GetCompanyGroups()
        {
            var response = new Response<List<CompanyGroup>>();

            try
            {
                // The trailing "?" ends the path so URLBuilder can add query parameters after it.
                var urlBuilder = new URLBuilder() {
                    Domain = ZALLENEXGlobal.apiUrl + "companyGroup?"
                };
                HttpResponseMessage httpResponseMessage = WebResponseProvider.Get(urlBuilder.GetURL());
                // Unlike the details call, this passes "companyGroups" as a second argument, which
                // names the part of the reply the handler reads into ResponseObject.
                response.HandleHttpResponseMessage(httpResponseMessage, "companyGroups");
                // Order by name of company group
                if (response.Status != StatusCode.Successful) return response;
                // Returning early on a failed status keeps the sort below from running on a
                // ResponseObject the handler did not fill.
                if (response.ResponseObject.Count != 0)
                {
                    // OrderBy is stable and uses the default string comparer, so groups with equal
                    // names keep the order the server sent.
                    response.ResponseObject = response.ResponseObject.OrderBy(companyGroup => companyGroup.name).ToList();
                }
                else
                    throw new EmptyResponseException();
            }
            catch (AggregateException ex)
            {
                // Returning true marks every inner exception as handled, so nothing is rethrown.
                // Only a WebException changes the status; any other inner exception leaves the
                // response as it stood before the failure.
                ex.Handle(x =>
                {
                    if (x is WebException)
                        response.SetStatus(StatusCode.NetworkError, x.Message);
                    return true;
                });
            }
            catch (JsonException ex)
            {
                response.SetStatus (StatusCode.SerializationError, ex.Message);
            }
			catch (EmptyResponseException ex)
			{
				// A successful call that returns zero groups ends here, so callers see
				// EmptyResponseException as the status rather than an empty list marked
				// Successful.
				response.SetStatus (StatusCode.EmptyResponseException, ex.Message);
			}

            return response;
        }

        /// <summary>
        /// Gets the company group details.
        /// </summary>
        /// <returns>The company group details.</returns>
        /// <param name="companyGroupKey">Company group key.</param>
        public static Response<List<CompanyGroup>> GetCompanyGroupDetails (string companyGroupKey)
        {
            var response = new Response<List<CompanyGroup>>();

            try
            {
                // The key is joined into the path as given, with no encoding, so for key "42" the
                // path ends in "companyGroup/42?".
                var urlBuilder = new URLBuilder() {
                    Domain = ZALLENEXGlobal.apiUrl + "companyGroup/" + companyGroupKey + "?"
                };
                HttpResponseMessage httpResponseMessage = WebResponseProvider.Get(urlBuilder.GetURL());
                // No sort and no empty check here, so a successful call with an empty list still
                // comes back as successful.
                response.HandleHttpResponseMessage(httpResponseMessage);
            }
            catch (AggregateException ex)
            {
                ex.Handle(x =>
                {
                    if (x is WebException)
                        response.SetStatus(StatusCode.NetworkError, x.Message);
                    return true;
                });
            }
            catch (JsonException ex)
            {
                response.SetStatus (StatusCode.SerializationError, ex.Message);
            }

            return response;
        }

        /// <summary>
        /// Gets the company groups location.
        /// </summary>
        /// <returns>The company groups location.</returns>
        /// <param name="companyGroupKey">Company group key.</param>
        public static Response<List<LocationForList>> GetCompanyGroupsLocation (string companyGroupKey)
        {
            var response = new Response<List<LocationForList>>();

            try
            {
                var urlBuilder = new URLBuilder() {
                    Domain = ZALLENEXGlobal.apiUrl + "companyGroup/" + companyGroupKey + "/locations?"
                };
                HttpResponseMessage httpResponseMessage = WebResponseProvider.Get(urlBuilder.GetURL());
                // The handler is told to read the "locations" part of the reply; the flow below
                // matches GetCompanyGroups: return on failure, throw on an empty list, otherwise
                // sort.
                response.HandleHttpResponseMessage(httpResponseMessage, "locations");
                // Order by name of location
                if (response.Status != StatusCode.Successful) return response;
                if (response.ResponseObject.Count != 0)
                {
                    // Sorted by the name that GetCompanyGroupLocationName returns, not by any
                    // field read directly here.
                    response.ResponseObject = response.ResponseObject.OrderBy(location => location.GetCompanyLocationName()).ToList();
                }
                else
                    throw new EmptyResponseException();
            }
            catch (AggregateException ex)
            {
                ex.Handle(x =>
                    {
                        if (x is WebException)
                            response.SetStatus(StatusCode.NetworkError, x.Message);
                        return true;
                    });
            }
            catch (JsonException ex)
            {
                response.SetStatus (StatusCode.SerializationError, ex.Message);
            }
			catch (EmptyResponseException ex)
			{
				response.SetStatus (StatusCode.EmptyResponseException, ex.Message);
			}

            return response;
        }

        /// <summary>
        /// Creates a new company group.
        /// </summary>
        /// <returns>The company group.</returns>
        /// <param name="companyGroup">Company group.</param>
        public static Response<CompanyGroup> PostCompanyGroup(CompanyGroup companyGroup)
        {
            var response = new Response<CompanyGroup>();

            try
            {
                var urlBuilder = new URLBuilder() {
                    Domain = ZALLENEXGlobal.apiUrl + "companyGroup?"
                };
                // Properties that are null are left out of the JSON body, so the server receives
                // only the fields that were set.
                var httpContent = new StringContent(ZALLENEXToolBox.SerializeToJsonWithoutNulls(companyGroup), Encoding.UTF8, "application/json");
                HttpResponseMessage httpResponseMessage = WebResponseProvider.Post(urlBuilder.GetURL(), httpContent);
                response.HandleHttpResponseMessage(httpResponseMessage);
            }
            catch (AggregateException ex)
            {
                ex.Handle(x =>
                    {
                        if (x is WebException)
                        {
                            // Sets Status and Message directly; the other methods do the same
                            // through SetStatus.
                            response.Status = StatusCode.NetworkError;
                            response.Message = x.Message;
                        }
                        return true;
                    });
            }
            catch (JsonException ex)
            {
                response.SetStatus (StatusCode.SerializationError, ex.Message);
            }

            return response;
        }

        
        /// <summary>
        /// Updates a company group.
        /// </summary>
        /// <returns>The update company group.</returns>
        /// <param name="companyGroup">Company group.</param>
        public static Response<CompanyGroup> PatchCompanyGroup(CompanyGroup companyGroup)
        {
            var response = new Response<CompanyGroup>();

            try
            {
                // The URL carries no group key; the whole serialized object goes in the request
                // body.
                var urlBuilder = new URLBuilder() {
                    Domain = ZALLENEXGlobal.apiUrl + "companyGroup?"
                };
                // Unlike the create call, this uses plain JsonConvert, which by default writes
                // null properties as explicit nulls in the PATCH body.
                var httpContent = new StringContent(JsonConvert.SerializeObject(companyGroup), Encoding.UTF8, "application/json");
                HttpResponseMessage httpResponseMessage = WebResponseProvider.Patch(urlBuilder.GetURL(), httpContent);
                response.HandleHttpResponseMessage(httpResponseMessage);
            }
            catch (AggregateException ex)
            {
                ex.Handle(x =>
                    {
                        if (x is WebException)
                        {
                            response.Status = StatusCode.NetworkError;
                            response.Message = x.Message;
                        }
                        return true;
                    });
            }
            catch (JsonException ex)
            {
                response.SetStatus (StatusCode.SerializationError, ex.Message);
            }

            return response;
        }

        /// <summary>
        /// Deletes the company group.
        /// </summary>
        /// <returns>The company group.</returns>
        /// <param name="companyGroupKey">Company group key.</param>
        public static Response DeleteCompanyGroup(string companyGroupKey)
        {
            // Uses the non-generic Response because a delete returns no object, only a status and
            // message.
            var response = new Response();

            try
            {
                var urlBuilder = new URLBuilder() {
                    Domain = ZALLENEXGlobal.apiUrl + "companyGroup/" + companyGroupKey + "?"
                };
                HttpResponseMessage httpResponseMessage = WebResponseProvider.Delete(urlBuilder.GetURL());
                response.HandleHttpResponseMessage(httpResponseMessage);
            }
            catch (AggregateException ex)
            {
                ex.Handle(x =>
                    {
                        if (x is WebException)
                        {
                            response.Status = StatusCode.NetworkError;
                            response.Message = x.Message;
                        }
                        return true;
                    });
            }
            catch (JsonException ex)
            {
                response.SetStatus (StatusCode.SerializationError, ex.Message);
            }

            return response;
        }

        /// <summary>
        /// Gets the company groups indexed table.
        /// </summary>
        /// <returns>The company groups indexed table.</returns>
        /// <param name="companyGroups">Company groups.</param>
        public static Dictionary<string, List<CompanyGroup>> GetCompanyGroupsIndexedTable(List<CompanyGroup> companyGroups, string myfilter)
        {
            var indexedTable = new Dictionary<string, List<CompanyGroup>>();
			// The filter must not be null, because ToUpper is called on it before any check.
			// Uppercasing does not change which names match below, since that match ignores case
			// anyway.
			myfilter = myfilter.ToUpper ();

			// With an empty filter, every group is indexed, including those with no name.
			if (myfilter == String.Empty) {

				// A group whose name is null or empty is filed under "#". For example, "acme",
				// "Alpha" and "" produce "A" holding acme and Alpha in input order, and "#"
				// holding the unnamed group.
				foreach (var companyGroup in companyGroups) {
					// Get companyGroup name
					string name = !string.IsNullOrEmpty(companyGroup.name) ? companyGroup.name : "#";
					// Check if this letter is a key
					if (indexedTable.ContainsKey (name [0].ToString ().ToUpper ())) {
						// Add this to the List at position of the first letter
						indexedTable [name [0].ToString ().ToUpper ()].Add (companyGroup);
					} else {
						// Add this new entry into the dictionary
						indexedTable.Add (name [0].ToString ().ToUpper (), new List<CompanyGroup> { companyGroup });
					}
				}
				
			} else {
			
			// With a filter set, only names that contain it are indexed. A null name becomes an
			// empty string, which cannot contain a non-empty filter, so name[0] is never read on
			// an empty name and this branch never creates a "#" bucket.
			foreach (var companyGroup in companyGroups)
				{
				// Get companyGroup name
				string name = (companyGroup.name != null) ? companyGroup.name : string.Empty;
				// Matching is ordinal and ignores case. For filter "cm", which becomes "CM",
				// "Acme" matches and goes under "A", while "Beta" is skipped.
				if (name != null && name.Contains (myfilter, StringComparison.OrdinalIgnoreCase)) {

					// Check if this letter is a key
						if (indexedTable.ContainsKey (name [0].ToString ().ToUpper ())) {
							// Add this to the List at position of the first letter
							indexedTable [name [0].ToString ().ToUpper ()].Add (companyGroup);
						} else {
							// Add this new entry into the dictionary
							indexedTable.Add (name [0].ToString ().ToUpper (), new List<CompanyGroup> { companyGroup });
						}
					}
				}	
			}
			
            // The keys come in the order each first letter was first seen, not alphabetically, so
            // callers that need sorted sections must sort the keys themselves.
            return indexedTable;
        }
    }
}
