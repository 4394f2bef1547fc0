/*
 * Wraps the user-related API calls: mobile login, user lookup, user lists, notifications, global
 * search and the user's rule list. Each method builds a URL, fetches it through
 * WebResponseProvider, lets Response parse the named payload fields, then turns network, JSON and
 * empty-result failures into status codes on the returned Response. GetLoginMobile and
 * GetUserByKey fill the shared User.Instance and replace the PassportKey default request header on
 * WebResponseProvider.Client; none of the methods here put a passport key in the URL. The rule
 * calls store their result on User.Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Xamarin;
using Newtonsoft.Json;
using System.Net.Http;
using TalriTix.Core.ViewModels.Global;
using TalriTix.Core.Services;
using TalriTix.Core.Providers;
using TalriTix.Core.ViewModels.Common;

namespace TalriTix.Core
{
	public static class UserDA
	{
		/// <summary>
		/// Values are set explicitly, so each number stays the same even if members are reordered.
		/// </summary>
		public enum LoginErrorCode
		{
			errorNone = 0,
			errorEmptyParameter = 1,
			errorPassportkeyChange = 2,
			errorWebServiceRespond = 3,
			errorWebServiceParameter = 4,
			errorWebServiceConnection = 5,
			errorInvalidUsernameOrPassword = 6,
		}

		/// <summary>
		/// Logs in with the username and password sent as form fields and the device details sent
		/// as query parameters. On success the returned User initializes User.Instance and its
		/// passportKey becomes the PassportKey default header for later requests. Any other
		/// exception only sets Message, leaving Status as it was.
		/// </summary>
		public static Response<User> GetLoginMobile (string username, string password, string deviceId, string deviceName, string platform, string platformVersion, string appVersion)
		{
			var response = new Response<User>();
			try
			{

				var truncDeviceName = deviceName.Replace(" ", "");
				// Spaces are removed and the result is capped at 20 characters: "My Tablet Of The
				// Living Room" becomes "MyTabletOfTheLivingRoom" (23 characters) and is cut to
				// "MyTabletOfTheLivingR".
				truncDeviceName = truncDeviceName.Length > 19 ? truncDeviceName.Substring(0, 20) : truncDeviceName;

				// Response info
				// The credentials travel in the body, not in the URL
				var credentials = new FormUrlEncodedContent(new Dictionary<string, string> { { "Username", username }, { "Password", password } });
				var message = WebResponseProvider.Post(ZALLENEXGlobal.apiUrl + "user/loginMobile?DeviceId=" + deviceId + 
					"&DeviceName=" + truncDeviceName + 
					"&Platform=" + platform + 
					"&PlatformVersion=" + platformVersion + 
					"&AppVersion=" + appVersion, credentials);
				response.HandleHttpResponseMessage(message);
				if (response.Status == StatusCode.Successful)
				{
					// Copy variables returned from webservice
					User.Instance.Initialize(response.ResponseObject);
					// Add passportKey as header variable
					WebResponseProvider.Client.DefaultRequestHeaders.Remove("PassportKey");
					WebResponseProvider.Client.DefaultRequestHeaders.Add("PassportKey", response.ResponseObject.passportKey);
				}
			}
			catch (AggregateException aggEx)
			{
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
			catch (Exception ex)
			{
                response.Message = ex.Message;
			}
			return response;
		}

		/// <summary>
		/// Fetches the "users" list; a successful but empty list is reported as the
		/// EmptyResponseException status.
		/// </summary>
		public static Response<List<User>> GetUsers ()
		{
			var response = new Response<List<User>>();
            response.ResponseObject = new List<User>();
			try
			{
				var myUrl = new URLBuilder();
				myUrl.Domain = ZALLENEXGlobal.apiUrl + "user";

				var message = WebResponseProvider.Get(myUrl.GetURL());
				response.HandleHttpResponseMessage(message, "users");

				// The empty check runs only after a successful parse, so a failed call keeps its
				// own status.
				if (response.Status == StatusCode.Successful && response.ResponseObject.Count == 0)
				{
					throw new EmptyResponseException();
				}
			}
			catch (AggregateException aggEx)
			{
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
        /// Loads one user with a passport key supplied by the caller: the key replaces the
        /// PassportKey default header before the request, and on success it is written onto the
        /// returned user before User.Instance is initialized, so the session keeps that key rather
        /// than any the server returned.
        /// </summary>
        public static Response<User> GetUserByKey(string userKey, string passportKey)
		{
            var response = new Response<User>();
			try
			{
				// The user key is URL-encoded so characters such as '/' or '?' stay inside the
				// path segment.
				var url = string.Format(ZALLENEXGlobal.apiUrl + "user/{0}?", WebUtility.UrlEncode(userKey));
				// Add passportKey as header variable
				WebResponseProvider.Client.DefaultRequestHeaders.Remove("PassportKey");
                WebResponseProvider.Client.DefaultRequestHeaders.Add("PassportKey", passportKey);

				var message = WebResponseProvider.Get(url);
				response.HandleHttpResponseMessage(message);

				if (response.Status == StatusCode.Successful)
				{
					response.ResponseObject.passportKey = passportKey; // Use the Login Passport
					User.Instance.Initialize(response.ResponseObject);
				}
			}
			catch (AggregateException aggEx)
			{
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
			catch (Exception ex)
			{
				response.Message = ex.Message;
			}
			return response;
		}

		/// <summary>
		/// Fetches the "notifications" list; success with zero items becomes the
		/// EmptyResponseException status.
		/// </summary>
		public static Response<List<DashboardNotifications>> GetUserNotifications ()
		{
			var response = new Response<List<DashboardNotifications>>();
			try
			{
				var message = WebResponseProvider.Get(string.Format(ZALLENEXGlobal.apiUrl + "user/notification?"));
				response.HandleHttpResponseMessage(message, "notifications");

				if (response.Status == StatusCode.Successful && response.ResponseObject.Count == 0)
				{
					throw new EmptyResponseException();
				}
			}
			catch (AggregateException aggEx)
			{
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
		/// Fetches one notification; markAsRead is passed through as an already-formatted string
		/// and URL-encoded along with the key. An EmptyResponseException here is reported with the
		/// SerializationError status, and no count check is made on the single object returned.
		/// </summary>
		public static Response<DashboardNotifications> GetUserNotificationByKey (string notificationKey, string markAsRead)
		{
			var response = new Response<DashboardNotifications>();
			try
			{
				var message = WebResponseProvider.Get(string.Format(ZALLENEXGlobal.apiUrl + "/user/notification/{0}?markAsRead={1}", WebUtility.UrlEncode(notificationKey), WebUtility.UrlEncode(markAsRead)));
				response.HandleHttpResponseMessage(message);
			}
			catch (AggregateException aggEx)
			{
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
				response.SetStatus(StatusCode.SerializationError, emptyEx.Message);
			}
			return response;
		}

		/// <summary>
		/// Deprecated form of GetGlobalSearch that sends the same request and trims the results the
		/// same way.
		/// </summary>
		[Obsolete("This is now deprecated. Use GetGlobalSearch without send passportKey, instead.")]
		public static Response<List<BidProject>, List<LocationForList>, List<Contact>> GlobalSearch(string passportKey, string searchText)
		{
            var response = new Response<List<BidProject>, List<LocationForList>, List<Contact>>();
			try
			{
				var message = WebResponseProvider.Get(string.Format(ZALLENEXGlobal.apiUrl + "user/globalSearch?searchText={0}", WebUtility.UrlEncode(searchText)));
				response.HandleHttpResponseMessage(message, "projects", "locations", "contacts");

                // Only when all three lists are empty is the search treated as empty; one match in
                // any list counts as success.
                if (response.ResponseObject1.Count == 0 && response.ResponseObject2.Count == 0 && response.ResponseObject3.Count == 0)
				{
					throw new EmptyResponseException();
				}
			}
			catch (AggregateException aggEx)
			{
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
			catch (Exception ex)
			{
				response.Message = ex.Message;
			}

			// Trimming runs after the catches and only on success. Each list keeps its first six
			// entries: 9 projects give RemoveRange(6, 3), leaving indexes 0 to 5; a list of
			// exactly 6 passes the check but removes nothing.
			if (response.Status == StatusCode.Successful)
			{
				if (response.ResponseObject1.Count > 5) response.ResponseObject1.RemoveRange(6, response.ResponseObject1.Count - 6);
				if (response.ResponseObject2.Count > 5) response.ResponseObject2.RemoveRange(6, response.ResponseObject2.Count - 6);
				if (response.ResponseObject3.Count > 5) response.ResponseObject3.RemoveRange(6, response.ResponseObject3.Count - 6);
			}
			return response;
		}

		/// <summary>
		/// Searches projects, locations and contacts with one URL-encoded search text, parsed from
		/// the "projects", "locations" and "contacts" fields into the three response objects.
		/// </summary>
		public static Response<List<BidProject>, List<LocationForList>, List<Contact>> GetGlobalSearch (string searchText)
		{
            var response = new Response<List<BidProject>, List<LocationForList>, List<Contact>>();
			try
			{
				var message = WebResponseProvider.Get(string.Format(ZALLENEXGlobal.apiUrl + "user/globalSearch?searchText={0}", WebUtility.UrlEncode(searchText)));
				response.HandleHttpResponseMessage(message, "projects", "locations", "contacts");

                if (response.ResponseObject1.Count == 0 && response.ResponseObject2.Count == 0 && response.ResponseObject3.Count == 0)
				{
					throw new EmptyResponseException();
				}
			}
			catch (AggregateException aggEx)
			{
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
			catch (Exception ex)
			{
				response.Message = ex.Message;
			}

			if (response.Status == StatusCode.Successful)
			{
				// Same cap as the deprecated overload: at most six entries per list, e.g. 7
				// contacts become 6.
				if (response.ResponseObject1.Count > 5) response.ResponseObject1.RemoveRange(6, response.ResponseObject1.Count - 6);
				if (response.ResponseObject2.Count > 5) response.ResponseObject2.RemoveRange(6, response.ResponseObject2.Count - 6);
				if (response.ResponseObject3.Count > 5) response.ResponseObject3.RemoveRange(6, response.ResponseObject3.Count - 6);
			}
			return response;
		}

		/// <summary>
		/// Deprecated overload of GetUserRules; it sends the same request and stores the rules on
		/// User.Instance only after the try block, when Status is Successful.
		/// </summary>
		[Obsolete("This is now deprecated. Use  without send passportKey, instead.")]
		public static Response<List<int>> GetUserRules (string passportKey)
		{
            var response = new Response<List<int>>();
			try
			{
				var message = WebResponseProvider.Get(string.Format(ZALLENEXGlobal.apiUrl + "user/rule?"));
				// No empty check is made: an empty rule list is still a success and replaces the
				// stored list.
				response.HandleHttpResponseMessage(message, "rules");
			}
			catch (AggregateException aggEx)
			{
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
			catch (Exception ex)
			{
				response.Message = ex.Message;
			}

			if (response.Status == StatusCode.Successful)
			{
				User.Instance.UserRulesList = response.ResponseObject;
			}
			return response;
		}

		/// <summary>
		/// Fetches the integer list from the "rules" field and, on success, replaces
		/// User.Instance.UserRulesList with it; a failed call leaves the stored rules untouched.
		/// </summary>
		public static Response<List<int>> GetUserRules ()
		{
			var response = new Response<List<int>>();
			try
			{
				var message = WebResponseProvider.Get(string.Format(ZALLENEXGlobal.apiUrl + "user/rule?"));
				response.HandleHttpResponseMessage(message, "rules");

				if (response.Status == StatusCode.Successful)
				{
					User.Instance.UserRulesList = response.ResponseObject;
				}
			}
			catch (AggregateException aggEx)
			{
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
			catch (Exception ex)
			{
				// Any other failure only records its message; Status keeps whatever value it had.
				response.Message = ex.Message;
			}

			return response;
		}
	}
}
