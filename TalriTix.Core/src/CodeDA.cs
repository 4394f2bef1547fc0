/*
 * Fetches the company code list for the current user's passport key, optionally narrowed by
 * project and location, and indexes it by the upper-cased first two characters of each code name.
 * GetCodes builds the query, lets Response parse the "codes" field, then calls
 * GetCompanyCodesIndexedTable with an empty filter so every code is indexed. Network, JSON and
 * empty-result failures become status codes on the returned Response.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Collections.Generic;
using Newtonsoft.Json;
using TalriTix.Core.ViewModels.Global;
using TalriTix.Core.Services;
using TalriTix.Core.Providers;

namespace TalriTix.Core
{
    public static class CodeDA
    {
		public static Response<List<Code>, Code> GetCodes(string projectKey, string locationKey, Response.GetSetOptions myGetSetComplement)
		{
            var response = new Response<List<Code>, Code>();
            response.ResponseObject = new List<Code>();
			try
			{
				URLBuilder url = new URLBuilder();
				url.Domain = ZALLENEXGlobal.apiUrl + "code";
				url.Parameters.Add("PassportKey", User.Instance.passportKey);
				// Project and location are sent only when non-empty, so null and an empty string
				// both mean no filter.
				if (!string.IsNullOrEmpty(projectKey))
				{
					url.Parameters.Add("ProjectKey", projectKey);
				}
				if (!string.IsNullOrEmpty(locationKey))
				{
					url.Parameters.Add("LocationKey", locationKey);
				}
				// The option is sent as its member name, and Nothing leaves GetSet out.
				if (myGetSetComplement != Response.GetSetOptions.Nothing)
				{
					url.Parameters.Add("GetSet", myGetSetComplement.ToString());
				}

				var message = WebResponseProvider.Get(url.GetURL());
				response.HandleHttpResponseMessage(message, "codes");
                // A failed call returns here without building Dictionary.
                if (response.Status != StatusCode.Successful) return response;
                if (response.ResponseObject.Count != 0)
				{
					response.Dictionary = GetCompanyCodesIndexedTable(response.ResponseObject, string.Empty);
				}
				else
				{
					// Zero codes on a successful call become the EmptyResponseException status
					// below.
					throw new EmptyResponseException();
				}
			}
			catch (AggregateException aggEx)
			{
				// Returning true marks every inner exception handled, so none is rethrown; only a
				// WebException sets NetworkError, and the others leave Status unchanged.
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
    		return response;
		}

		/// <summary>
		/// Groups codes in input order, e.g. "abc" and "ABD" both land under "AB". Every name needs
		/// at least two characters or Substring throws; a non-empty filter keeps only names
		/// containing it, ignoring case.
		/// </summary>
		public static Dictionary<string, List<Code>> GetCompanyCodesIndexedTable (List<Code> companyCodesList, string myfilter)
		{
			Dictionary<string, List<Code>> returnDictionary = new Dictionary<string, List<Code>>();
			if (myfilter == string.Empty)
			{
				foreach (var companyCode in companyCodesList) 
				{
					if (returnDictionary.ContainsKey(companyCode.GetCodeName().Substring(0,2).ToUpper()))	// One word we can have secondary code with the first 2 characters capital
						returnDictionary[companyCode.GetCodeName().Substring(0,2).ToUpper()].Add(companyCode);
					else
						returnDictionary.Add(companyCode.GetCodeName().Substring(0,2).ToUpper(), new List<Code>(){companyCode});
				}
			}
			else
			{
				foreach (var companyCode in companyCodesList) 
				{
					if (companyCode.GetCodeName().Contains(myfilter, StringComparison.OrdinalIgnoreCase))
					{
						if (returnDictionary.ContainsKey(companyCode.GetCodeName().Substring(0,2).ToUpper()))	// One word we can have secondary code with the first 2 characters capital
							returnDictionary[companyCode.GetCodeName().Substring(0,2).ToUpper()].Add(companyCode);
						else
							returnDictionary.Add(companyCode.GetCodeName().Substring(0,2).ToUpper(), new List<Code>(){companyCode});
					}
				}
			}
			return returnDictionary;
		}
    }
}
