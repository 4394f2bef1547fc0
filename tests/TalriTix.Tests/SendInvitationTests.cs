/*
 * Drives the invitation flow on the device. From a project's Codes tab it searches for a company,
 * opens a location, ticks codes and a template, and sends. The first test then checks the sent
 * communication, the codes and the invitations through data-layer calls. The second test checks
 * when the Send button appears, and that a template is required when the project has no earlier
 * communication.
 */
using System.Linq;
using TalriTix.Core;
using TalriTix.Core.ViewModels.Common;
using Xunit;

namespace TalriTix.Tests
{
    // Issue 9, job 8: send invitations by code with a communication template.
    public class SendInvitationTests : DeviceTest
    {
        /// <summary>
        /// Send is the first right master button, and it appears only once a code is ticked.
        /// </summary>
        const string Send = "tap linearLayoutMasterRightButtons.0";

        string OpenLocation(string menu, string project, string company, string location)
        {
            LogIn();
            Menu(menu);
            Pick("recyclerView", project);
            // Tab 2 is Codes. The floating button opens the company search, and the \n submits the
            // company text.
            Do("item tabLayoutBidProjectDetail 2", "tap fabInMaster", "type searchView " + company + "\\n");
            return Pick("recyclerView", location);
        }

        [Fact]
        public void ATemplatedInvitationForALocationsCodeAndAProjectCodeInvitesItForBoth()
        {
            OpenLocation("Bidding projects", "Riverside Medical", "Granite", "Granite Peak Concrete (Colorado Springs)");
            // Row looks up the index of the show-project-codes row so that the item command can
            // tap it.
            Do("item recycler_view_invitation_codes " + Row("recycler_view_invitation_codes", "Show project codes"), "screen");
            // One location code and one project code are ticked, so the invitation covers both.
            Pick("recycler_view_invitation_codes", "Cast-in-Place");
            Pick("recycler_view_invitation_codes", "Structural Steel");
            Do("tap imageView_changeTemplateProject", "tap linearLayoutSearch");
            // Picking the template shows its one attached file and its body text.
            Assert.Contains("textViewEmptyState (TextView):  1 Files", Pick("listView", "Invitation to Bid"));
            Assert.Contains("You are invited to bid the work below.", Screen);

            // The first Send opens the compose step with the template's subject and the ticked
            // codes. The second Send, after the subject is edited, sends the communication.
            Do(Send);
            Assert.Contains("editText_invitationSend_communicationSubject (EditText): \"Invitation to Bid\"", Screen);
            Assert.Contains("[x]  | 05 12 00 - Structural Steel Framing", Screen);
            Do("type editText_invitationSend_communicationSubject Bids due March 20", Send);

            Assert.Contains("toast: The communication has been sent.", Screen);
            Assert.Contains("Granite Peak Concrete (Colorado Springs) | Invited", Pick("recyclerView", "Structural Steel"));
            // The last communication of project 61 must carry the edited subject and the
            // template's single file key.
            CommunicationDetails sent = CommunicationDA.GetLastProjectCommunicationDetails("61", "json").ResponseObject;
            Assert.Equal(("Bids due March 20", "211"), (sent.subject, sent.fileKeys.Single()));
            // The intersection of the project's and the location's codes must hold both ticked
            // codes, sorted so that the order is fixed.
            Assert.Equal(new[] { "11", "13" }, CodeDA.GetCodes("61", "32", Response.GetSetOptions.Intersection).ResponseObject.Select(c => c.codeKey).OrderBy(k => k));
            // When project invitations are grouped by code, code 11 has two invitations.
            Assert.Equal(2, InvitationDA.OrderByCode(ProjectDA.GetProjectInvitations("61", null).ResponseObject).Single(c => c.Key.codeKey == "11").Value.Count);
        }

        [Fact]
        public void SendShowsOnceACodeIsTickedAndWithoutAPreviousCommunicationNeedsATemplate()
        {
            OpenLocation("Awarded projects", "Harbor View", "Summit", "Summit Steel Erectors (Salt Lake City)");
            Assert.DoesNotContain("linearLayoutMasterRightButtons.0", Screen);
            Assert.Contains("linearLayoutMasterRightButtons.0", Pick("recycler_view_invitation_codes", "Structural Steel"));
            // A second tap on the same code unticks it and hides Send, so the code is picked a
            // third time below to tick it again.
            Assert.DoesNotContain("linearLayoutMasterRightButtons.0", Pick("recycler_view_invitation_codes", "Structural Steel"));

            Pick("recycler_view_invitation_codes", "Structural Steel");
            Assert.Contains("toast: You must select a template.", Do(Send));
            // Project 63 has no earlier communication, which is why a template is required here.
            Assert.Equal(StatusCode.ClientError, CommunicationDA.GetLastProjectCommunicationDetails("63", "json").Status);
        }
    }
}
