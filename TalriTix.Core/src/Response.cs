/*
 * Holds the outcome of a request as a StatusCode plus a message, set directly through SetStatus or
 * by translating an HttpResponseMessage. The translation keys on the first digit of the numeric
 * HTTP status. For 4xx responses it also parses the response body into an ErrorResponse, whose
 * message becomes Message.
 */
using System;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace TalriTix.Core
{
    public class Response
    {
		public enum GetSetOptions
		{
			Complement = 0,
			Intersection = 1,
			RelativeComplement = 2,

			Minus = 3,
			MinusPL = 4,
			MinusLP = 5,
			Nothing = 6,
		}


		/// <summary>
		/// Filled only by the 4xx branch of HandleHttpResponseMessage; other branches leave it as
		/// it was.
		/// </summary>
		public ErrorResponse ErrorResponseObject { get; set; }

        public StatusCode Status { get; set; }
        public String Message { get; set; }

        /// <summary>
        /// message defaults to null, so calling this with only a status clears any earlier message.
        /// </summary>
        public void SetStatus(StatusCode status, String message = null)
        {
            this.Status = status;
            this.Message = message;
        }

        public void HandleHttpResponseMessage(HttpResponseMessage httpResponseMessage)
        {
            int statusInt = (int)httpResponseMessage.StatusCode;
            // Switches on the leading digit, so 404 becomes "404" and takes case '4'. A code whose
            // first digit is outside 1 to 5 matches no case and leaves Status and Message
            // unchanged.
            switch (statusInt.ToString()[0])
            {
                case '1':
                    this.Status = StatusCode.Informational;
                    this.Message = httpResponseMessage.StatusCode.ToString();
                    break;
                case '2':
                    this.Status = StatusCode.Successful;
                    this.Message = httpResponseMessage.StatusCode.ToString();
                    break;
                case '3':
                    this.Status = StatusCode.Redirection;
                    this.Message = httpResponseMessage.StatusCode.ToString();
                    break;
                case '4':
                    this.Status = StatusCode.ClientError;
                    // 401 and 403 replace the generic ClientError with more specific statuses;
                    // every other 4xx stays ClientError.
                    if (httpResponseMessage.StatusCode == HttpStatusCode.Unauthorized)
                        this.Status = StatusCode.PassportKeyError;
                    if (httpResponseMessage.StatusCode == HttpStatusCode.Forbidden)
                        this.Status = StatusCode.AuthorizationError;
                    // Blocks on Result to read the body synchronously. A body that is not a JSON
                    // object makes JObject.Parse throw, so this branch depends on the server
                    // returning JSON error bodies.
                    JObject json = JObject.Parse(httpResponseMessage.Content.ReadAsStringAsync().Result);
                    this.ErrorResponseObject = json.ToObject<ErrorResponse>();
                    this.Message = this.ErrorResponseObject.message;
                    break;
                case '5':
                    this.Status = StatusCode.ServerError;
                    this.Message = httpResponseMessage.StatusCode.ToString();
                    break;
            }
        }
    }
}
