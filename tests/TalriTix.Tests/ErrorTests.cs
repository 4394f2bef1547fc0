/*
 * Checks how failures map to StatusCode values: an unknown passport key, an empty list, a refused
 * post, and a user lacking a rule. WebResponseProvider.Client is shared, so changing its default
 * headers affects every later call made through it. RuleTests passes another user's login to the
 * ApiTest base and runs as that user.
 */
using TalriTix.Core;
using TalriTix.Core.DataAccess;
using TalriTix.Core.Providers;
using Xunit;

namespace TalriTix.Tests
{
    public class ErrorTests : ApiTest
    {
        [Fact]
        public void AnUnknownPassportKeyIsAPassportKeyError()
        {
            // Removing before adding replaces the header. Adding without removing would leave two
            // values under the same name.
            WebResponseProvider.Client.DefaultRequestHeaders.Remove("PassportKey");
            WebResponseProvider.Client.DefaultRequestHeaders.Add("PassportKey", "expired");

            Response<System.Collections.Generic.List<ProjectForList>> refused = ProjectDA.GetProjectByStatus("1");

            Assert.Equal(StatusCode.PassportKeyError, refused.Status);
            Assert.Equal("The passport key is missing or unknown; please log in again.", refused.Message);
            // A different call fails the same way, so the error follows the key, not the endpoint.
            Assert.Equal(StatusCode.PassportKeyError, LocationDA.GetCompanyLocationsByAlpha().Status);
        }

        [Fact]
        public void AnEmptyListIsAnEmptyResponseException()
        {
            // A newly posted group has no locations, so listing them gives EmptyResponseException
            // instead of an empty list.
            CompanyGroup group = CompanyGroupDA.PostCompanyGroup(new CompanyGroup { name = "Glaziers" }).ResponseObject;

            Assert.Equal(StatusCode.EmptyResponseException, CompanyGroupDA.GetCompanyGroupsLocation(group.companyGroupKey).Status);
            // A text search that matches no project gives the same status.
            Assert.Equal(StatusCode.EmptyResponseException, ProjectDA.GetProjectByText("stadium").Status);
        }

        [Fact]
        public void ARefusedPostIsAClientErrorWithTheServersMessage()
        {
            // The company name already exists, so the server refuses the post and Message carries
            // the server's text.
            var details = new CompanyLocationDetails();
            details.companyInformation.SetCompanyName("Granite Peak Concrete");
            details.locationInformation.SetLocationName("Pueblo");

            Response<CompanyLocationDetails> refused = CompanyDA.PostCompanyWithLocation(details);

            Assert.Equal(StatusCode.ClientError, refused.Status);
            Assert.Equal("A company named Granite Peak Concrete already exists.", refused.Message);
        }
    }

    public class RuleTests : ApiTest
    {
        public RuleTests() : base("sam@talritix.com")
        {
        }

        [Fact]
        public void AUserWithoutTheRuleIsRefused()
        {
            Assert.Equal(StatusCode.AuthorizationError, ContactDA.DeleteContact("41").Status);
            // For this user the permission check on location "31" returns false rather than an
            // error status.
            Assert.False(ZALLENEXPermissionDA.GetPermission_Contact_CanManage("31").ResponseObject);
        }
    }
}
