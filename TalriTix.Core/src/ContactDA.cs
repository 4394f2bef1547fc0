/*
 * Wraps the contact endpoints of the web API under ZALLENEXGlobal.apiUrl as static calls, each URL
 * carrying the current user's URL-encoded passport key. Every endpoint call builds a Response and
 * hands the HttpResponseMessage from WebResponseProvider to HandleHttpResponseMessage, sometimes
 * with the JSON member name to read. Caught exceptions become a status and message rather than
 * being thrown. The two contact-list calls also group the returned contacts by the first letter of
 * their full name through GetContactsIndexedTable, which is public and also accepts a text filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalriTix.Core;
using Newtonsoft.Json;
using System.Linq.Expressions;
using TalriTix.Core.Providers;
using System.Net;
using System.Net.Http;

namespace TalriTix.Core
{
	public static class ContactDA
	{		
		public const string keyCompanyContactsPersonId = "keyCompanyContactsPersonId";
		public const string keyComeFromMainMenu = "keyComeFromMainMenu";

		/// <summary>
		/// Fetches all contacts. A non-successful status from HandleHttpResponseMessage returns
		/// early with no index. On success with a non-empty list, Dictionary gets the unfiltered
		/// letter index; an empty list throws EmptyResponseException, which the catch below turns
		/// into that status.
		/// </summary>
		public static Response<List<Contact>, Contact> GetContacts()
		{
			var response = new Response<List<Contact>, Contact>();
			try
			{
				var responseMessage = WebResponseProvider.Get(string.Format(ViewModels.Global.ZALLENEXGlobal.apiUrl + "contact?PassportKey={0}", WebUtility.UrlEncode(User.Instance.passportKey)));

				response.HandleHttpResponseMessage(responseMessage, "contacts");

				if (response.Status != StatusCode.Successful) return response;
				// A successful but empty list ends as an error status rather than a success.
				if (response.ResponseObject.Count > 0)
				{
					response.Dictionary = GetContactsIndexedTable(response.ResponseObject, string.Empty);
				}
				else
				{
					throw new EmptyResponseException();
				}
			}
			catch (AggregateException e)
			{
				// The lambda returns true for every inner exception, so nothing is rethrown. Only
				// a WebException sets NetworkError; other inner exceptions leave the status the
				// response already had.
				e.Handle(x => {
					if (x is WebException)
					{
						response.SetStatus(StatusCode.NetworkError, x.Message);
					}
					return true;
				});
			}
			catch (JsonException e)
			{
				// JSON failures become SerializationError carrying the serializer's message.
				response.SetStatus(StatusCode.SerializationError, e.Message);
			}
			catch (EmptyResponseException e)
			{
				response.SetStatus(StatusCode.EmptyResponseException, e.Message);
			}
			
			return response;
		}
				
		/// <summary>
		/// Same flow as GetContacts with an encoded SearchText added to the query; the search
		/// happens on the server, and the local index is still built without a filter.
		/// </summary>
		public static Response<List<Contact>, Contact> GetContactsByText(string searchText)
		{
			var response = new Response<List<Contact>, Contact>();
			try
			{
                var responseMessage = WebResponseProvider.Get(string.Format(ViewModels.Global.ZALLENEXGlobal.apiUrl + "contact?PassportKey={0}&SearchText={1}", WebUtility.UrlEncode(User.Instance.passportKey), WebUtility.UrlEncode(searchText)));

				response.HandleHttpResponseMessage(responseMessage, "contacts");
				
				if (response.Status != StatusCode.Successful) return response;
				if (response.ResponseObject.Count > 0)
				{
					response.Dictionary = GetContactsIndexedTable(response.ResponseObject, string.Empty);
				}
				else
				{
					throw new EmptyResponseException();
				}
			}
			catch (AggregateException e)
			{
				e.Handle(x => {
					if (x is WebException)
					{
						response.SetStatus(StatusCode.NetworkError, x.Message);
					}
					return true;
				});
			}
			catch (JsonException e)
			{
				response.SetStatus(StatusCode.SerializationError, e.Message);
			}
			catch (EmptyResponseException e)
			{
				response.SetStatus(StatusCode.EmptyResponseException, e.Message);
			}

			return response;
		}
		
		/// <summary>
		/// Fetches one contact by its URL-encoded key in the path; the result is whatever
		/// HandleHttpResponseMessage reads from the body.
		/// </summary>
		public static Response<Contact> GetContactByKey(string contactKey)
		{
			var response = new Response<Contact>();
			try
			{
                var responseMessage = WebResponseProvider.Get(string.Format(ViewModels.Global.ZALLENEXGlobal.apiUrl + "contact/{0}?PassportKey={1}", WebUtility.UrlEncode(contactKey), WebUtility.UrlEncode(User.Instance.passportKey)));

				response.HandleHttpResponseMessage(responseMessage);
			}
			catch (AggregateException e)
			{
				e.Handle(x => {
					if (x is WebException)
					{
						response.Status = StatusCode.NetworkError;
						response.Message = x.Message;
					}
					return true;
				});
			}
			catch (JsonException e)
			{
				response.SetStatus(StatusCode.SerializationError, e.Message);
			}

			return response;
		}
		
		public static Response<LocationForList> GetContactLocation(string contactKey)
		{
			var response = new Response<LocationForList>();
			try
			{
                // The format indexes are swapped: {1} is the contact key in the path and {0} the
                // passport key, giving contact/<key>/location?PassportKey=<passport>.
                var responseMessage = WebResponseProvider.Get(string.Format(ViewModels.Global.ZALLENEXGlobal.apiUrl + "contact/{1}/location?PassportKey={0}", WebUtility.UrlEncode(User.Instance.passportKey), WebUtility.UrlEncode(contactKey)));

				response.HandleHttpResponseMessage(responseMessage);
			}
			catch (AggregateException e)
			{
				e.Handle(x => {
					if (x is WebException)
					{
						response.Status = StatusCode.NetworkError;
						response.Message = x.Message;
					}
					return true;
				});
			}
			catch (JsonException e)
			{
				response.SetStatus(StatusCode.SerializationError, e.Message);
			}

			return response;
		}

		/// <summary>
		/// Sends a PATCH with the contact as indented UTF-8 JSON. The contact key goes into the
		/// path as given, without URL encoding, while the passport key is encoded.
		/// </summary>
		public static Response<Contact> PatchContact(Contact contact)
		{
			var response = new Response<Contact>();
			try
			{         
                var ignoredProperties = new List<Expression<Func<Contact, object>>>();
                var url = string.Format(ViewModels.Global.ZALLENEXGlobal.apiUrl + "contact/{0}?PassportKey={1}", contact.contactKey, WebUtility.UrlEncode(User.Instance.passportKey));

                // Permission checks decide what goes into ignoredProperties: prequalRecipient when
                // the user can't manage contact prequal, and projectRecipient when they can't
                // manage project recipients. The list is handed to DynamicContractResolver for
                // this body's serialization only.
                if (!User.Instance.CanManageContactPrequal())
                {
                    ignoredProperties.Add(c => c.prequalRecipient);
                }
                if (!User.Instance.CanManageContactProjectRecipient())
                {
                    ignoredProperties.Add(c => c.projectRecipient);
                }

                var contractResolver = new DynamicContractResolver<Contact>(ignoredProperties.ToArray());
                var settings = new JsonSerializerSettings { ContractResolver = contractResolver, Formatting = Formatting.Indented };
                var content = new StringContent(JsonConvert.SerializeObject(contact, settings), Encoding.UTF8, "application/json");
                var responseMessage = WebResponseProvider.Patch(url, content);

                response.HandleHttpResponseMessage(responseMessage);
            }
			catch (AggregateException e)
			{
				e.Handle(x => {
					if (x is WebException)
					{
						response.Status = StatusCode.NetworkError;
						response.Message = x.Message;
					}
					return true;
				});
			}
			catch (JsonException e)
			{
				response.SetStatus(StatusCode.SerializationError, e.Message);
			}

			return response;
		}
		
		/// <summary>
		/// Fetches contact roles read from the "roles" member. EmptyResponseException maps to the
		/// status of the same name, and the method does no empty check of its own.
		/// </summary>
		public static Response<List<Role>> GetContactRoles()
		{
			var response = new Response<List<Role>>();
			try
			{
                var responseMessage = WebResponseProvider.Get(string.Format(ViewModels.Global.ZALLENEXGlobal.apiUrl + "contact/role?PassportKey={0}", WebUtility.UrlEncode(User.Instance.passportKey)));				

				response.HandleHttpResponseMessage(responseMessage, "roles");
			}
			catch (AggregateException e)
			{
				e.Handle(x => {
					if (x is WebException)
					{
						response.SetStatus(StatusCode.NetworkError, x.Message);
					}
					return true;
				});
			}
			catch (JsonException e)
			{
				response.SetStatus(StatusCode.SerializationError, e.Message);
			}
			catch (EmptyResponseException e)
			{
				response.SetStatus(StatusCode.EmptyResponseException, e.Message);
			}

			return response;
		}
		        
		/// <summary>
		/// Same pattern as GetContactRoles, reading the "titles" member.
		/// </summary>
		public static Response<List<CompanyTitle>> GetContactTitles()
		{
			var response = new Response<List<CompanyTitle>>();
			try
			{
                var responseMessage = WebResponseProvider.Get(string.Format(ViewModels.Global.ZALLENEXGlobal.apiUrl + "contact/title?PassportKey={0}", WebUtility.UrlEncode(User.Instance.passportKey)));

				response.HandleHttpResponseMessage(responseMessage, "titles");
			}
			catch (AggregateException e)
			{
				e.Handle(x => {
					if (x is WebException)
					{
						response.SetStatus(StatusCode.NetworkError, x.Message);
					}
					return true;
				});
			}
			catch (JsonException e)
			{
				response.SetStatus(StatusCode.SerializationError, e.Message);
			}
			catch (EmptyResponseException e)
			{
				response.SetStatus(StatusCode.EmptyResponseException, e.Message);
			}

			return response;
		}

        /// <summary>
        /// Sends a DELETE for the contact; the result is the plain Response filled by
        /// HandleHttpResponseMessage.
        /// </summary>
        public static Response DeleteContact(string contactKey)
        {
            var response = new Response();
            try
            {
                var responseMessage = WebResponseProvider.Delete(string.Format(ViewModels.Global.ZALLENEXGlobal.apiUrl + "contact/{0}?PassportKey={1}", contactKey, WebUtility.UrlEncode(User.Instance.passportKey)));

                response.HandleHttpResponseMessage(responseMessage);
            }
            catch (AggregateException e)
            {
                e.Handle(x => {
                    if (x is WebException)
                    {
                        response.Status = StatusCode.NetworkError;
                        response.Message = x.Message;
                    }
                    return true;
                });
            }
            catch (JsonException e)
            {
                response.SetStatus(StatusCode.SerializationError, e.Message);
            }

            return response;
        }

        /// <summary>
        /// Sorts by full name, then files each contact under the upper-cased first character of its
        /// full name, skipping empty names. Because sorting comes first, each bucket keeps that
        /// order. For full names "bd", "Ac" and "ab", the result is A: ab, Ac and B: bd.
        /// </summary>
        public static Dictionary<string, List<Contact>> GetContactsIndexedTable(List<Contact> companyContactList, string myfilter)
        {
            var contactsIndexedTable = new Dictionary<string, List<Contact>>();
            
            // Reassigns the parameter to a new sorted list, so the caller's list is not reordered.
            companyContactList = companyContactList.OrderBy(contact => contact.GetFullName()).ToList();

            // Only an exact empty string selects the unfiltered branch.
            if (myfilter == string.Empty)
            {
                foreach (Contact contact in companyContactList)
                {
                    if (contact.GetFullName() != string.Empty)
                    {
                        if (contactsIndexedTable.ContainsKey(contact.GetFullName()[0].ToString().ToUpper()))
                        {
                            contactsIndexedTable[contact.GetFullName()[0].ToString().ToUpper()].Add(contact);
                        }
                        else
                        {
                            contactsIndexedTable.Add(contact.GetFullName()[0].ToString().ToUpper(), new List<Contact>() { contact });
                        }
                    }
                }
            }
            else
            {
                foreach (Contact contact in companyContactList)
                {
                    if (contact.GetFullName() != string.Empty)
                    {
                        // The filter is a case-insensitive ordinal substring test on the full
                        // name; with filter "c" the names "bd", "Ac" and "ab" give only A: Ac.
                        if (contact.GetFullName().Contains(myfilter, StringComparison.OrdinalIgnoreCase))
                        {
                            if (contactsIndexedTable.ContainsKey(contact.GetFullName()[0].ToString().ToUpper()))
                            {
                                contactsIndexedTable[contact.GetFullName()[0].ToString().ToUpper()].Add(contact);
                            }
                            else
                            {
                                contactsIndexedTable.Add(contact.GetFullName()[0].ToString().ToUpper(), new List<Contact>() { contact });
                            }
                        }
                    }
                }
            }
            return contactsIndexedTable;
        }
	}
}
