/*
 * Wraps the server's location endpoints for the signed-in user. Each request method builds a URL
 * from the apiUrl base and the URL-encoded passport key read from User.Instance, sends it through
 * WebResponseProvider, and passes the reply to the response object's HandleHttpResponseMessage.
 * Three kinds of failure are caught and turned into a status and message on the returned response:
 * network errors wrapped in an AggregateException, JSON errors, and, for the list reads, an empty
 * result. The list reads then group the locations by first letter with
 * GetCompanyLocationsIndexedTable, so a screen can show an alphabetical index. The last helpers
 * work only on lists already in memory: filtering codes by name and picking offices by key.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json;
using TalriTix.Core.Providers;
using TalriTix.Core.ViewModels.Global;
using System.Linq;
using TalriTix.Core.ViewModels.Common;

namespace TalriTix.Core
{
	/// <summary>
	/// Static class with no fields, so it keeps no state between calls. The only shared input is
	/// User.Instance.passportKey, which each method reads when it builds its URL.
	/// </summary>
	public static class LocationDA
	{

        /// <summary>
        /// This method gets all company locations for the current user and create an alphabetically index list.
        /// </summary>
        public static Response<List<LocationForList>, LocationForList> GetCompanyLocationsByAlpha()
        {
            // The response is created before the try so that every catch block below can set its
            // status and message, and the caller always gets an object back.
            var myResponse = new Response<List<LocationForList>, LocationForList> ();

            try
            {
                // Asks for all locations of the user. The passport key is URL-encoded so that
                // characters such as '+' or '&' in it cannot break the query string.
                HttpResponseMessage httpMsg = WebResponseProvider.Get (string.Format(ZALLENEXGlobal.apiUrl+"location?PassportKey={0}"
                    ,WebUtility.UrlEncode(User.Instance.passportKey)));

                // The second argument names the collection expected in the reply. The list reads
                // in this class pass the name of their own list: "locations", "contacts", "codes"
                // or "userLocationManagers".
                myResponse.HandleHttpResponseMessage (httpMsg,"locations");

                // Unlike the other list reads, this method does not check Status first. It skips
                // indexing only when ResponseObject is null, and then the response goes back
                // exactly as the handler left it.
                if (myResponse.ResponseObject != null) 
                {
                    if (myResponse.ResponseObject.Count != 0)
                    {
                        myResponse.Dictionary = GetCompanyLocationsIndexedTable(myResponse.ResponseObject, string.Empty);
                    }
                    else
                    {
                        // Thrown inside the try and caught just below. An empty list therefore
                        // reaches the caller as the EmptyResponseException status and not as a
                        // successful response with an empty index.
                        throw new EmptyResponseException ();
                    }
                }
            }
            catch (AggregateException eAggregate)
            {
                // The predicate returns true for every inner exception, so
                // AggregateException.Handle marks all of them as handled and rethrows nothing.
                // Only a WebException changes the status to NetworkError; any other inner
                // exception leaves the status as it was.
                eAggregate.Handle(x =>
                    {
                        if (x is WebException) // This we know how to handle.
                        {
                            myResponse.SetStatus(StatusCode.NetworkError, x.Message);

                        }
                        return true;
                    });
            }
            catch (JsonException eSerialization)
            {
                // A JsonException raised while the reply is read or mapped becomes
                // SerializationError, with the exception's message kept.
                myResponse.SetStatus(StatusCode.SerializationError, eSerialization.Message);
            }
            catch (EmptyResponseException eEmpty)
            {
                myResponse.SetStatus(StatusCode.EmptyResponseException, eEmpty.Message);
            }

            return myResponse;
        } // END GetCompanyLocationsByAlpha

        /// <summary>
		/// This method gets all the company locations by a specific code for the current user.
		/// </summary>
        public static Response<List<LocationForList>, LocationForList> GetCompanyLocationsByCode(string codeKey)
		{
            var myResponse = new Response<List<LocationForList>, LocationForList> ();
            // Starts with an empty list, so ResponseObject already holds a list before the handler
            // runs. The Count read below depends on it not being null.
            myResponse.ResponseObject = new List<LocationForList>();

			try 
			{
				HttpResponseMessage httpMsg = WebResponseProvider.Get (
					string.Format(ZALLENEXGlobal.apiUrl+"location?PassportKey={0}&CodeKey={1}"
						,WebUtility.UrlEncode(User.Instance.passportKey), WebUtility.UrlEncode(codeKey)));
				
                myResponse.HandleHttpResponseMessage (httpMsg,"locations");

                // On any status other than Successful the method returns at once, before Count is
                // read. A failed request keeps its own status and is not turned into an
                // empty-response error.
                if (myResponse.Status != StatusCode.Successful) return myResponse;
                // Only a non-empty list is indexed. With the empty filter, every location is kept
                // and grouped by the first letter of its "company (location)" label.
                if (myResponse.ResponseObject.Count != 0)
                {
                    myResponse.Dictionary = GetCompanyLocationsIndexedTable(myResponse.ResponseObject, string.Empty);
                }
                else
                {
                    throw new EmptyResponseException ();
                }
			}
			catch (AggregateException eAggregate)
			{
				eAggregate.Handle(x =>
					{
						if (x is WebException) // This we know how to handle.
						{
                            myResponse.SetStatus(StatusCode.NetworkError, x.Message);
							
						}
						return true;
					});
			}
			catch (JsonException eSerialization)
			{
				myResponse.SetStatus (StatusCode.SerializationError, eSerialization.Message);
			}
            catch (EmptyResponseException eEmpty)
            {
                myResponse.SetStatus(StatusCode.EmptyResponseException, eEmpty.Message);
            }

			return myResponse;
		} // END GetCompanyLocationsByCode



		/// <summary>
		/// This method gets all the company locations that match the user input for the current user.
		/// </summary>
        public static Response<List<LocationForList>, LocationForList> GetCompanyLocationsByText(string searchText)
		{
            var myResponse = new Response<List<LocationForList>, LocationForList>();

			try 
			{
				HttpResponseMessage httpMsg = WebResponseProvider.Get (string.Format(ZALLENEXGlobal.apiUrl+"location?PassportKey={0}&SearchText={1}"
					,WebUtility.UrlEncode(User.Instance.passportKey), WebUtility.UrlEncode(searchText)));

                myResponse.HandleHttpResponseMessage(httpMsg, "locations");
                // A null result is replaced by an empty list before the status check and the Count
                // read. A successful reply with no list therefore ends as EmptyResponseException
                // rather than a null dereference.
                myResponse.ResponseObject = myResponse.ResponseObject ?? new List<LocationForList>(); // Keeping the older code basage.

                if (myResponse.Status != StatusCode.Successful) return myResponse;
                if (myResponse.ResponseObject.Count != 0)
                {
                    myResponse.Dictionary = GetCompanyLocationsIndexedTable(myResponse.ResponseObject, string.Empty);
                }
                else
                {
                    // Same rule as the other list reads: no match for the search text is reported
                    // as EmptyResponseException, so the caller can tell "nothing found" apart from
                    // a network or JSON failure.
                    throw new EmptyResponseException();
                }
				
			}
			catch (AggregateException eAggregate)
			{
				eAggregate.Handle(x =>
					{
						if (x is WebException) // This we know how to handle.
						{
                            myResponse.SetStatus(StatusCode.NetworkError, x.Message);
							
						}
						return true;
					});
			}
			catch (JsonException eSerialization)
			{
				myResponse.SetStatus (StatusCode.SerializationError, eSerialization.Message);
			}
            catch (EmptyResponseException eEmpty)
            {
                myResponse.SetStatus(StatusCode.EmptyResponseException, eEmpty.Message);
            }

			return myResponse;
		} // END GetCompanyLocationsByText



		/// <summary>
		/// This method gets the details of a specific location.
		/// </summary>
        public static Response<CompanyLocationDetails> GetCompanyLocationDetails(string locationKey)
		{
            var myResponse = new Response<CompanyLocationDetails>();

			try 
			{
				// The location key is a path segment here, and the query parameter is spelled
				// "passportKey". Both values are URL-encoded.
				HttpResponseMessage httpMsg = WebResponseProvider.Get (
					string.Format(ZALLENEXGlobal.apiUrl+"location/{0}?passportKey={1}"
						,WebUtility.UrlEncode(locationKey), WebUtility.UrlEncode(User.Instance.passportKey)));

                // A single object is read, so no collection name is passed, and there is no
                // emptiness check. Whatever status the handler sets comes back unchanged.
                myResponse.HandleHttpResponseMessage(httpMsg);		
			}
			catch (AggregateException eAggregate)
			{
				eAggregate.Handle(x =>
					{
						if (x is WebException) // This we know how to handle.
						{
                            myResponse.SetStatus(StatusCode.NetworkError, x.Message);
							
						}
						return true;
					});
			}
			catch (JsonException eSerialization)
			{
                myResponse.SetStatus(StatusCode.SerializationError, eSerialization.Message);
			}
            catch (EmptyResponseException eEmpty)
            {
                myResponse.SetStatus(StatusCode.EmptyResponseException, eEmpty.Message);
            }

			return myResponse;
		} // END GetCompanyLocationDetails



		/// <summary>
		/// This method gets all the contats for a specific location.
		/// </summary>
        public static Response<List<Contact>, Contact> GetCompanyLocationContacts(string locationKey)
		{
            var myResponse = new Response<List<Contact>, Contact>();

			try 
			{
				// Lists the contacts under one location, using the path location/{key}/contact.
				HttpResponseMessage httpMsg = WebResponseProvider.Get ( 
					string.Format(ZALLENEXGlobal.apiUrl+"location/{0}/contact?PassportKey={1}"
						,WebUtility.UrlEncode(locationKey), WebUtility.UrlEncode(User.Instance.passportKey)));
				
                myResponse.HandleHttpResponseMessage (httpMsg,"contacts");

                // The status is checked before ResponseObject.Count is read, so a failed request
                // returns without touching the list.
                if (myResponse.Status != StatusCode.Successful) return myResponse;
                // Here the empty check comes before indexing. The contacts are indexed only after
                // a non-empty list is confirmed.
                if (myResponse.ResponseObject.Count == 0)
                {
                    throw new EmptyResponseException ();
                }

                // Contacts are grouped by ContactDA's own index builder rather than the location
                // one, again with an empty filter.
                myResponse.Dictionary = ContactDA.GetContactsIndexedTable(myResponse.ResponseObject, string.Empty);
			}
			catch (AggregateException eAggregate)
			{
				eAggregate.Handle(x =>
					{
						if (x is WebException) // This we know how to handle.
						{
							myResponse.Status = StatusCode.NetworkError;
							myResponse.Message = x.Message;
						}
						return true;
					});
			}
			catch (JsonException eSerialization)
			{
                myResponse.SetStatus(StatusCode.SerializationError, eSerialization.Message);
			}
            catch (EmptyResponseException eEmpty)
            {
                myResponse.SetStatus(StatusCode.EmptyResponseException, eEmpty.Message);
            }

			return myResponse;
		} // END GetCompanyLocationContacts



		/// <summary>
		/// This method gets all the locations of a project for a specific code.
		/// </summary>
        public static Response<List<LocationForList>, LocationForList> GetCompanyLocationCodes(string projectKey, string codeKey)
		{
            var myResponse = new Response<List<LocationForList>, LocationForList>();

			// Lists the locations of a project that carry the given code. This path is built
			// before the try, so anything thrown while building it reaches the caller uncaught.
			string methodPath = string.Format(ZALLENEXGlobal.apiUrl+"project/{0}/locations?passportKey={1}&codeKey={2}"
				                    , WebUtility.UrlEncode(projectKey), WebUtility.UrlEncode(User.Instance.passportKey)
                                    , WebUtility.UrlEncode(codeKey));

			
			try 
			{
				HttpResponseMessage httpMsg = WebResponseProvider.Get (methodPath);

                myResponse.HandleHttpResponseMessage(httpMsg, "locations");
                	
                if (myResponse.Status != StatusCode.Successful) return myResponse;
                if (myResponse.ResponseObject.Count != 0)
                {
                    // Same indexing as the other location reads: grouped by the first letter of
                    // the "company (location)" label.
                    myResponse.Dictionary = GetCompanyLocationsIndexedTable(myResponse.ResponseObject, string.Empty);
                }
                else
                {
                    throw new EmptyResponseException ();
                }
			}
			catch (AggregateException eAggregate)
			{
				eAggregate.Handle(x =>
					{
						if (x is WebException) // This we know how to handle.
						{
                            myResponse.SetStatus(StatusCode.NetworkError, x.Message);
							
						}
						return true;
					});
			}
			catch (JsonException eSerialization)
			{
                myResponse.SetStatus(StatusCode.SerializationError, eSerialization.Message);
			}
            catch (EmptyResponseException eEmpty)
            {
                myResponse.SetStatus(StatusCode.EmptyResponseException, eEmpty.Message);
            }

			return myResponse;
		} // END GetCompanyLocationCodes



		/// <summary>
		/// This method gets the location managers for the current user.
		/// </summary>
        public static Response<List<UserLocationManager>> GetCompanyLocationManagers()
		{
            var myResponse = new Response<List<UserLocationManager>>();

			try 
			{
				HttpResponseMessage httpMsg = WebResponseProvider.Get (
					string.Format(ZALLENEXGlobal.apiUrl+"location/manager?PassportKey={0}"
						, WebUtility.UrlEncode(User.Instance.passportKey)));

                // Reads the manager list under the collection name "userLocationManagers". There
                // is no emptiness check here, unlike the location reads.
                myResponse.HandleHttpResponseMessage(httpMsg,"userLocationManagers");
			}
			catch (AggregateException eAggregate)
			{
				eAggregate.Handle(x =>
					{
						if (x is WebException) // This we know how to handle.
						{
                            myResponse.SetStatus(StatusCode.NetworkError, x.Message);
							
						}
						return true;
					});
			}
			catch (JsonException eSerialization)
			{
                myResponse.SetStatus(StatusCode.SerializationError, eSerialization.Message);
			}
            catch (EmptyResponseException eEmpty)
            {
                myResponse.SetStatus(StatusCode.EmptyResponseException, eEmpty.Message);
            }

			// Runs after all the catch blocks, so it applies on every path. A NotFound from the
			// server means the user has no managers: the status becomes Successful and the list is
			// empty, so callers need no separate not-found branch.
			if (myResponse.Status == StatusCode.NotFound) // If not found, we need to assign empty.
			{
				myResponse.Status = StatusCode.Successful;
				myResponse.ResponseObject = new List<UserLocationManager>();
			}

			return myResponse;
		} // END GetCompanyLocationManagers



		/// <summary>
		/// This method ads a contact for a specific location.
		/// </summary>
        public static Response<Contact> PostCompanyLocationContact(string locationKey, Contact newContact)
		{
            // The write methods from here on catch no EmptyResponseException. Only network and
            // JSON failures are turned into a status.
            var myResponse = new Response<Contact>();

			try 
            {
                // This is the method for the HTTPPOST request.
                    string methodPath = string.Format(ZALLENEXGlobal.apiUrl+"location/{0}/contact?PassportKey={1}",
					                    WebUtility.UrlEncode(locationKey), WebUtility.UrlEncode(User.Instance.passportKey));

                // This is the content that we are passing to the web service and the format (application/json).
                HttpContent contentPost = new StringContent (ZALLENEXToolBox.SerializeToJSON (newContact), Encoding.UTF8, "application/json");

                // We make the request.
                HttpResponseMessage httpMsg = WebResponseProvider.Post (methodPath, contentPost);
				
				// The new contact was serialized to UTF-8 JSON as the POST body. The reply is read
				// as a single Contact, with no collection name.
				myResponse.HandleHttpResponseMessage(httpMsg);	

			}
			catch (AggregateException eAggregate)
			{
				eAggregate.Handle(x =>
					{
						if (x is WebException) // This we know how to handle.
						{
							myResponse.Status = StatusCode.NetworkError;
							myResponse.Message = x.Message;
						}
						return true;
					});
			}
			catch (JsonException eSerialization)
			{
                myResponse.SetStatus(StatusCode.SerializationError, eSerialization.Message);
			}

			return myResponse;
		} // END PostCompanyLocationContact



		/// <summary>
		/// This method ads a code for a specific location.
		/// </summary>
        public static Response<Code> PostCompanyLocationCode(string locationKey, string codeKey)
		{
            var myResponse = new Response<Code>();

			try 
			{
				// This is the method for the HTTPPOST request.
                string methodPath = string.Format(ZALLENEXGlobal.apiUrl+"location/{0}/code/{1}?PassportKey={2}",
					WebUtility.UrlEncode(locationKey), WebUtility.UrlEncode(codeKey), WebUtility.UrlEncode(User.Instance.passportKey));

				// We make the request.
				HttpResponseMessage httpMsg = WebResponseProvider.Post (methodPath, null);
				
				// Both keys travel in the URL path and the POST body is null. This call links one
				// existing code to the location rather than sending any data.
				myResponse.HandleHttpResponseMessage (httpMsg);

			}
			catch (AggregateException eAggregate)
			{
				eAggregate.Handle(x =>
					{
						if (x is WebException) // This we know how to handle.
						{
							myResponse.Status = StatusCode.NetworkError;
							myResponse.Message = x.Message;
						}
						return true;
					});
			}
			catch (JsonException eSerialization)
			{
                myResponse.SetStatus(StatusCode.SerializationError, eSerialization.Message);
			}

			return myResponse;
		} // END PostCompanyLocationCode



		/// <summary>
		/// This method ads a locationCertification for a specific location.
		/// </summary>
        public static Response<LocationCertification> PostCompanyLocationCertification(LocationCertification locationCertification, string locationKey)
		{
            // Same pattern as the contact post: the certification object is serialized to JSON and
            // posted under location/{key}/locationCertification.
            var myResponse = new Response<LocationCertification>();

			try 
			{
				// This is the method for the HTTPPOST request.
                string methodPath = string.Format(ZALLENEXGlobal.apiUrl+"location/{0}/locationCertification?PassportKey={1}",
					WebUtility.UrlEncode(locationKey), WebUtility.UrlEncode(User.Instance.passportKey));

				// This is the content that we are passing to the web service and the format (application/json).
				HttpContent contentPost = new StringContent (ZALLENEXToolBox.SerializeToJSON (locationCertification), Encoding.UTF8, "application/json");

				// We make the request.
				HttpResponseMessage httpMsg = WebResponseProvider.Post (methodPath, contentPost);
				
				myResponse.HandleHttpResponseMessage (httpMsg);

			}
			catch (AggregateException eAggregate)
			{
				eAggregate.Handle(x =>
					{
						if (x is WebException) // This we know how to handle.
						{
							myResponse.Status = StatusCode.NetworkError;
							myResponse.Message = x.Message;
						}
						return true;
					});
			}
			catch (JsonException eSerialization)
			{
                myResponse.SetStatus(StatusCode.SerializationError, eSerialization.Message);
			}

			return myResponse;
        } // END PostCompanyLocationCertification
        
                
		/// <summary>
		/// This method ads a array of Codes for a specific location.
		/// </summary>
		/// <returns>The companyLocationCode.</returns>
        [Obsolete("")]
        public static Response<List<Code>> PostCompanyLocationCodeBatch(string locationKey, List<string> myCodeKeys)
        {
                    // Takes bare code keys and wraps the list in a KeysBody, then posts it to
                    // code/batchPost. The reply is read as the "codes" collection.
                    var myResponse = new Response<List<Code>> ();
        
                    try 
                    {   
                        // This is the method for the HTTPPOST request.
                        string methodPath = string.Format(ZALLENEXGlobal.apiUrl+"location/{0}/code/batchPost?PassportKey={1}",
                            WebUtility.UrlEncode(locationKey), WebUtility.UrlEncode(User.Instance.passportKey));
        
                        // This is the content that we are passing to the web service and the format (application/json).
                        HttpContent contentPost = new StringContent (ZALLENEXToolBox.SerializeToJSON(new KeysBody<List<string>> (myCodeKeys)), Encoding.UTF8, "application/json");
        
                        // We make the request.
                        HttpResponseMessage httpMsg = WebResponseProvider.Post (methodPath, contentPost);
                        
                        myResponse.HandleHttpResponseMessage (httpMsg,"codes");
        
                    }
                    catch (AggregateException eAggregate)
                    {
                        eAggregate.Handle(x =>
                            {
                                if (x is WebException) // This we know how to handle.
                                {
                                    myResponse.Status = StatusCode.NetworkError;
                                    myResponse.Message = x.Message;
                                }
                                return true;
                            });
                    }
                    catch (JsonException eSerialization)
                    {
                        myResponse.SetStatus(StatusCode.SerializationError, eSerialization.Message);
                    }
        
                    return myResponse;
        }

        /// <summary>
        /// Accepts Code objects but sends only their codeKey values, in the same KeysBody shape and
        /// to the same batchPost path as the obsolete overload. For example, codes with keys "k1"
        /// and "k2" become a KeysBody holding ["k1","k2"]. The list and every item in it must be
        /// non-null.
        /// </summary>
        public static Response<List<Code>> PostCompanyLocationCodeBatch_New (string locationKey, List<Code> myCodeKeys)
        {
            var myResponse = new Response<List<Code>> ();

            try 
            {	
                // This is the method for the HTTPPOST request.
                string methodPath = string.Format(ZALLENEXGlobal.apiUrl+"location/{0}/code/batchPost?PassportKey={1}",
                                        WebUtility.UrlEncode(locationKey), WebUtility.UrlEncode(User.Instance.passportKey));

                // This is the content that we are passing to the web service and the format (application/json).
                HttpContent contentPost = new StringContent (ZALLENEXToolBox.SerializeToJSON(new KeysBody<List<string>> ((myCodeKeys.Select(code=>code.codeKey).ToList()))), Encoding.UTF8, "application/json");

                // We make the request.
                HttpResponseMessage httpMsg = WebResponseProvider.Post (methodPath, contentPost);
				
				// The reply is read as the "codes" collection, so the caller gets back Code
				// objects for the posted keys.
				myResponse.HandleHttpResponseMessage (httpMsg,"codes");

			}
			catch (AggregateException eAggregate)
			{
				eAggregate.Handle(x =>
					{
						if (x is WebException) // This we know how to handle.
						{
							myResponse.Status = StatusCode.NetworkError;
							myResponse.Message = x.Message;
						}
						return true;
					});
			}
			catch (JsonException eSerialization)
			{
                myResponse.SetStatus(StatusCode.SerializationError, eSerialization.Message);
			}

			return myResponse;
		} // END PostCompanyLocationCodeBatch_New


		/// <summary>
		/// This method updates company's location.
		/// </summary>
        public static Response<CompanyLocationDetails> PatchCompanyLocation(CompanyLocationDetails companyDetails)
        {
            var myResponse = new Response<CompanyLocationDetails>();

            try
            {
                // The location key is taken from companyDetails.locationInformation, so both
                // objects must be set. A null there throws outside the caught exception types.
                string methodPath = string.Format(ZALLENEXGlobal.apiUrl+"location/{0}?PassportKey={1}",
                                                     WebUtility.UrlEncode(companyDetails.locationInformation.locationKey), 
                                                     WebUtility.UrlEncode(User.Instance.passportKey));

                HttpContent contentPost = new StringContent(ZALLENEXToolBox.SerializeToJSON(companyDetails),
                                                                  Encoding.UTF8, "application/json");

                // The whole details object is sent as the PATCH body, not only the changed fields.
                // The reply is read back as CompanyLocationDetails.
                HttpResponseMessage httpMsg = WebResponseProvider.Patch(methodPath, contentPost);

                myResponse.HandleHttpResponseMessage(httpMsg);

            }
            catch (AggregateException eAggregate)
            {
                eAggregate.Handle(x =>
                {
                    if (x is WebException) // This we know how to handle.
                    {
                        myResponse.Status = StatusCode.NetworkError;
                        myResponse.Message = x.Message;
                    }
                    return true;
                });
            }
            catch (JsonException eSerialization)
            {
                myResponse.SetStatus(StatusCode.SerializationError, eSerialization.Message);
            }

            return myResponse;
        } // END PatchCompanyLocation



		/// <summary>
		/// This method deletes a location.
		/// </summary>
        public static Response DeleteCompanyLocation(string locationKey)
		{
            var myResponse = new Response();

			try 
			{
				// Deletes the location named in the path. The reply is handled without a
				// collection name, and only the status and message on the plain Response carry the
				// result.
				HttpResponseMessage httpMsg = WebResponseProvider.Delete ( 
					string.Format(ZALLENEXGlobal.apiUrl+"location/{0}?PassportKey={1}",
						locationKey,WebUtility.UrlEncode(User.Instance.passportKey)));

                myResponse.HandleHttpResponseMessage(httpMsg);
			}
			catch (AggregateException eAggregate)
			{
				eAggregate.Handle(x =>
					{
						if (x is WebException) // This we know how to handle.
						{
							myResponse.Status = StatusCode.NetworkError;
							myResponse.Message = x.Message;
						}
						return true;
					});
			}
			catch (JsonException eSerialization)
			{
                myResponse.SetStatus(StatusCode.SerializationError, eSerialization.Message);
			}

			return myResponse;
		} // END DeleteCompanyLocation



		/// <summary>
		/// This method deletes a code from a single locaiton.
		/// </summary>
        public static Response DeleteCompanyLocationCode(string locationKey, string codeKey)
		{
            var myResponse = new Response();

			try 
			{
				// Removes one code from one location. Both keys appear in the path.
				HttpResponseMessage httpMsg = WebResponseProvider.Delete ( 
					string.Format(ZALLENEXGlobal.apiUrl+"location/{0}/code/{1}?PassportKey={2}",
						locationKey, codeKey, WebUtility.UrlEncode(User.Instance.passportKey)));

                myResponse.HandleHttpResponseMessage(httpMsg);
			}
			catch (AggregateException eAggregate)
			{
				eAggregate.Handle(x =>
					{
						if (x is WebException) // This we know how to handle.
						{
							myResponse.Status = StatusCode.NetworkError;
							myResponse.Message = x.Message;
						}
						return true;
					});
			}
			catch (JsonException eSerialization)
			{
                myResponse.SetStatus(StatusCode.SerializationError, eSerialization.Message);
			}

			return myResponse;
		} // END DeleteCompanyLocationCode



		/// <summary>
		/// This method deletes a group of codes from a single locaiton.
		/// </summary>
        public static Response DeleteCompanyLocationCodeBatch(string locationKey, List<string> myCodeKeys)
		{
            var myResponse = new Response();

			try 
			{
				// Deletes several codes with one request, using the path
				// location/{key}/code/batchDelete.
				string methodPath = string.Format(ZALLENEXGlobal.apiUrl+"location/{0}/code/batchDelete?PassportKey={1}" ,
										locationKey,WebUtility.UrlEncode(User.Instance.passportKey));

				// The keys are wrapped in the same KeysBody shape the batch post uses, and the
				// JSON text is handed to DeleteBatch together with the path.
				string json = ZALLENEXToolBox.SerializeToJSON (new KeysBody<List<string>> (myCodeKeys));
				
				HttpResponseMessage httpMsg = WebResponseProvider.DeleteBatch ( 
					methodPath, json);

                myResponse.HandleHttpResponseMessage(httpMsg);
			}
			catch (AggregateException eAggregate)
			{
				eAggregate.Handle(x =>
					{
						if (x is WebException) // This we know how to handle.
						{
							myResponse.Status = StatusCode.NetworkError;
							myResponse.Message = x.Message;
						}
						return true;
					});
			}
			catch (JsonException eSerialization)
			{
                myResponse.SetStatus(StatusCode.SerializationError, eSerialization.Message);
			}

			return myResponse;
		} // END DeleteCompanyLocationCodeBatch



		/// <summary>
		/// This method filters a list of Codes based on a name.
		/// </summary>
		public static Dictionary<string, List<Code>> FilterCodeByName(string filter, IList<Code> allCodes)
		{
			// The filter is upper-cased once so that matching against upper-cased names ignores
			// case. It must not be null, because ToUpper runs before the empty check.
			filter = filter.ToUpper ();
            Dictionary<string, List<Code>> myDictionary;

            // With no filter, every code is grouped by the upper-cased first character of its
            // name. Each name therefore needs at least one character. For example, codes named
            // "alpha", "Apex" and "beta" give keys "A" (alpha, Apex) and "B" (beta).
            if (string.IsNullOrEmpty(filter))
                myDictionary = allCodes.GroupBy(c => c.GetCodeName().ToUpper()[0].ToString()).OrderBy(o => o.Key).ToDictionary(g => g.Key, g => g.ToList());
            else
                myDictionary = allCodes.Where(c => c.GetCodeName().ToUpper().Contains(filter)).GroupBy(c => c.GetCodeName().ToUpper()[0].ToString())
                                     .OrderBy(o => o.Key).ToDictionary(g => g.Key, g => g.ToList());

			return myDictionary;
		} // END FilterCodeByName

        /// <summary>
        /// This method makes a Dictionary from a list of companyLocationList.
        /// </summary>
        public static Dictionary<string, List<LocationForList>> GetCompanyLocationsIndexedTable(List<LocationForList> companyLocationsList, string filter)
        {
            // A null list is treated as empty, which yields an empty dictionary rather than an
            // exception.
            companyLocationsList = (companyLocationsList == null) ? new List<LocationForList>() : companyLocationsList;
            Dictionary<string, List<LocationForList>> myDictionary = 
                new Dictionary<string, List<LocationForList>>(companyLocationsList.Count);

            if (string.IsNullOrEmpty(filter))
            {
                // Each location is keyed by the upper-cased first character of "companyName
                // (locationName)". For example, company "rio" with location "east" gives "RIO
                // (EAST)" and key "R". An empty company name puts the space in front of the
                // parenthesis first, so such entries fall under the key " ". Every call in this
                // class passes string.Empty as the filter, so those calls take this branch.
                myDictionary = companyLocationsList.GroupBy(l => (l.companyName + " (" + l.locationName + ")").ToUpper()[0].ToString())
                                       .OrderBy(o => o.Key).ToDictionary(g => g.Key, g => g.ToList());
            }
            else
            {
                // The filter branch keeps a location only if its company name is not the empty
                // string and its upper-cased label contains the upper-cased filter. Because '&'
                // evaluates both sides, the label is always built and tested.
                myDictionary = companyLocationsList.Where(l =>{var b = l.companyName != string.Empty; 
                        return (l.companyName + " (" + l.locationName + ")").ToUpper().Contains(filter.ToUpper()) & b; }).GroupBy(
                    l => 
                {
                    // In the filter branch, entries are grouped by the first letter of the company
                    // name alone. A null company name, which passes the empty-string test above,
                    // is grouped under the empty key.
                    if (!string.IsNullOrEmpty(l.companyName)) 
                    return l.companyName.ToUpper()[0].ToString();
                            else return string.Empty;}).OrderBy(o => o.Key).ToDictionary(g => g.Key, g => g.ToList());
            }
            return myDictionary;


        }

        /// <summary>
        /// Returns the offices whose internalOfficeKey appears in the key list, in the order of the
        /// keys and not in the order of the offices. A key with no matching office is skipped, and
        /// a repeated key adds the same office again.
        /// </summary>
        public static List<InternalOffice> GetOfficesByKeys(List<InternalOffice> myOfficesList, List<string> myOfficesKey)
        {
            List<InternalOffice> selectedOffices = new List<InternalOffice>();

            for (int i = 0; i<myOfficesKey.Count; i++)
            {
                int j = 0;

                // Linear scan for the first office with this key, so the work grows with keys ×
                // offices. If several offices share a key, only the first one is picked.
                while (j < myOfficesList.Count && myOfficesList[j].internalOfficeKey != myOfficesKey[i])
                    j++;

                // Adds an office only when the scan stopped on a match before reaching the end of
                // the list. For example, offices [A,B] with keys ["B","X","A"] give [B,A].
                if (j < myOfficesList.Count && myOfficesList[j].internalOfficeKey == myOfficesKey[i])
                    selectedOffices.Add(myOfficesList[j]);
            }

            return selectedOffices;
        }
    } // END LocationDA
}
