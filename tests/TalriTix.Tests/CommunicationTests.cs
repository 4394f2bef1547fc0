/*
 * Checks the seeded communication templates and the files of template 201. It then sends project
 * 61 a communication to location 32 for codes 11 and 12, reads it back as the project's last
 * communication, and reads the invitation of location 32 for code 12.
 */
using System.Collections.Generic;
using System.Linq;
using TalriTix.Core;
using TalriTix.Core.ViewModels.Common;
using Xunit;

namespace TalriTix.Tests
{
    public class CommunicationTests : ApiTest
    {
        [Fact]
        public void TemplatesAreListedAndReadWithTheirFiles()
        {
            Assert.Equal(new[] { "Invitation to Bid", "Addendum Notice" }, CommunicationTemplateDA.GetCommunicationTemplates().ResponseObject.Select(t => t.name));
            Assert.Equal(new[] { "211" }, CommunicationTemplateDA.GetCommunicationTemplateDetail("201").ResponseObject.fileKeys);
        }

        [Fact]
        public void ASentCommunicationIsTheLastOneAndInvitesTheLocationForEachCode()
        {
            // This read has to come before the post, while project 61 has no communication yet, so
            // the ClientError asserted below belongs to it.
            Response<CommunicationDetails> none = CommunicationDA.GetLastProjectCommunicationDetails("61", "json");
            var recipient = new CommunicationRecipients { LocationKey = "32", Codes = new List<Code> { new Code { codeKey = "11" }, new Code { codeKey = "12" } } };

            CommunicationDA.PostProjectCommunication("61", new CommunicationDetails { subject = "Bid invitation", fromManagerKey = "7" }, new List<CommunicationRecipients> { recipient });
            LocationWithInvitationsByCode invited = ProjectDA.GetLocationWithInvitationsByCode(ProjectDA.GetProjectInvitations("61", "12").ResponseObject, "12").Single(l => l.locationKey == "32");

            Assert.Equal(StatusCode.ClientError, none.Status);
            Assert.Equal("Bid invitation", CommunicationDA.GetLastProjectCommunicationDetails("61", "json").ResponseObject.subject);
            Assert.Equal("Invited", invited.invitationStatus.name);
            // The recipient names no contacts, yet the invitation is expected to list contact 43
            // alone.
            Assert.Equal("43", InvitationDA.GetOneInvitation(invited.invitationKey).ResponseObject.invitationDetails[0].invitedContacts.Single().contactKey);
        }
    }
}
