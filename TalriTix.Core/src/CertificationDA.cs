/*
 * Certification calls: the full certification list for a location, indexed by initial for a
 * lettered list, and the location's own certifications, which can be read, patched and deleted.
 * GetCertifications builds its URL with URLBuilder instead of DACall.Url. It still runs inside
 * DACall.Catch, so network, JSON and empty-list failures land in the response's status just as
 * they do through DACall.Send. The other three calls go through DACall.Send.
 */
using System;
using System.Collections.Generic;
using TalriTix.Core.Providers;

namespace TalriTix.Core
{
    public static class CertificationDA
    {
        public static Response<List<Certification>, Certification> GetCertifications(string locationKey, Response.GetSetOptions myGetSetComplement)
        {
            var response = new Response<List<Certification>, Certification>();
            response.ResponseObject = new List<Certification>();
            DACall.Catch(response, () =>
            {
                var url = new URLBuilder();
                url.Domain = ViewModels.Global.ZALLENEXGlobal.apiUrl + "certification";
                url.Parameters.Add("PassportKey", User.Instance.passportKey);
                url.Parameters.Add("LocationKey", locationKey);
                // GetSet is sent only for a real option. With Nothing, the request carries just
                // the passport and location keys.
                if (myGetSetComplement != Response.GetSetOptions.Nothing)
                {
                    url.Parameters.Add("GetSet", myGetSetComplement.ToString());
                }
                response.HandleHttpResponseMessage(WebResponseProvider.Get(url.GetURL()), "certifications");
                // A successful but empty answer is thrown as EmptyResponseException, which Catch
                // records as that status. The throw also skips building the dictionary.
                if (response.Status == StatusCode.Successful && response.ResponseObject.Count == 0)
                {
                    throw new EmptyResponseException();
                }
                // The empty filter indexes every certification.
                response.Dictionary = GetCertificationsIndexedTable(response.ResponseObject, string.Empty);
            });
            return response;
        }

        /// <summary>
        /// The certifications indexed by the first letter of their name; with a filter, only the names that hold it.
        /// </summary>
        public static Dictionary<string, List<Certification>> GetCertificationsIndexedTable(List<Certification> certifications, string myfilter)
        {
            var returnDictionary = new Dictionary<string, List<Certification>>();
            foreach (Certification certification in certifications)
            {
                // A null name is read as empty, so it matches only the empty filter and is filed
                // under "#".
                string name = certification.name ?? string.Empty;
                // Matching ignores case: the filter "CRE" keeps a certification named "Concrete",
                // which is then filed under "C".
                if (myfilter == string.Empty || name.Contains(myfilter, StringComparison.OrdinalIgnoreCase))
                {
                    // ToUpper uses the current culture. Each letter's list keeps the order of the
                    // input.
                    string index = name == string.Empty ? "#" : name.Substring(0, 1).ToUpper();
                    if (!returnDictionary.ContainsKey(index))
                    {
                        returnDictionary.Add(index, new List<Certification>());
                    }
                    returnDictionary[index].Add(certification);
                }
            }
            return returnDictionary;
        }

        public static Response<List<LocationCertification>> GetLocationCertifications(string locationKey)
        {
            return DACall.Send(() => WebResponseProvider.Get(DACall.Url("location/{0}/locationCertification?PassportKey={1}", locationKey, User.Instance.passportKey)), "locationCertifications", new Response<List<LocationCertification>>());
        }

        public static Response<LocationCertification> PatchLocationCertification(LocationCertification locationCertification, string locationKey)
        {
            // The whole object is sent as the JSON body, and the answer is read from the body root
            // because there is no root key.
            return DACall.Send(() => WebResponseProvider.Patch(DACall.Url("location/{0}/locationCertification/{1}?PassportKey={2}", locationKey, locationCertification.LocationCertificationKey, User.Instance.passportKey), DACall.Json(locationCertification)), null, new Response<LocationCertification>());
        }

        public static Response DeleteLocationCertification(string locationCertificationKey, string locationKey)
        {
            return DACall.Send(() => WebResponseProvider.Delete(DACall.Url("location/{0}/locationCertification/{1}?PassportKey={2}", locationKey, locationCertificationKey, User.Instance.passportKey)));
        }
    }
}
