/*
 * Feeds hand-built HttpResponseMessage objects to Response.HandleHttpResponseMessage. The tests
 * check how it maps HTTP status codes to StatusCode, takes the server's message from error bodies,
 * and selects the payload by a root key.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using TalriTix.Core;
using Xunit;

namespace TalriTix.Tests
{
    public class ResponseTests
    {
        /// <summary>
        /// rootKey defaults to "rules", the property that holds the list in the OK bodies. Passing
        /// null means the body itself is the list.
        /// </summary>
        static Response<List<int>> Handle(HttpStatusCode status, string body, string rootKey = "rules")
        {
            var response = new Response<List<int>>();
            response.HandleHttpResponseMessage(new HttpResponseMessage(status) { Content = new StringContent(body) }, rootKey);
            return response;
        }

        [Theory]
        [InlineData(HttpStatusCode.Unauthorized, StatusCode.PassportKeyError)]
        [InlineData(HttpStatusCode.Forbidden, StatusCode.AuthorizationError)]
        [InlineData(HttpStatusCode.Conflict, StatusCode.ClientError)]
        public void AClientErrorCarriesTheServersMessage(HttpStatusCode status, StatusCode expected)
        {
            // 401 maps to PassportKeyError, 403 to AuthorizationError, and other 4xx codes such as
            // 409 to ClientError. In each case the JSON message is copied and no payload is set.
            Response<List<int>> response = Handle(status, "{\"message\":\"Refused.\"}");

            Assert.Equal(expected, response.Status);
            Assert.Equal("Refused.", response.Message);
            Assert.Null(response.ResponseObject);
        }

        [Fact]
        public void AServerErrorIgnoresTheBody()
        {
            // A 5xx response with an HTML body still yields ServerError, without failing on the
            // non-JSON text.
            Response<List<int>> response = Handle(HttpStatusCode.BadGateway, "<html>down</html>");

            Assert.Equal(StatusCode.ServerError, response.Status);
            Assert.Null(response.ResponseObject);
        }

        [Fact]
        public void TheRootKeyNamesThePropertyThatHoldsThePayload()
        {
            // Sibling properties are ignored: only the array under "rules" becomes the payload.
            Assert.Equal(new List<int> { 3, 5 }, Handle(HttpStatusCode.OK, "{\"other\":[1],\"rules\":[3,5]}").ResponseObject);
            Assert.Equal(new List<int> { 8 }, Handle(HttpStatusCode.OK, "[8]", null).ResponseObject);
        }
    }
}
