/*
 * Exercises the invitation calls of the data-access classes against the seeded server, asserting
 * on each response's ResponseObject or Status. Several tests chain calls so that a later call
 * reads what an earlier one wrote. Their asserted lists therefore depend on the seeded rows and on
 * the order the calls run within the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalriTix.Core;
using Xunit;

namespace TalriTix.Tests
{
    public class InvitationTests : ApiTest
    {
        /// <summary>
        /// Wraps the one contact read by key in a list, the shape the batch contact calls take.
        /// ResponseObject is read without checking Status, so an unknown key puts null into the
        /// list.
        /// </summary>
        static List<Contact> Contacts(string key)
        {
            return new List<Contact> { ContactDA.GetContactByKey(key).ResponseObject };
        }

        [Fact]
        public void AProjectsInvitationsForACodeShowTheInvitedLocationsAndTheirActivity()
        {
            List<Invitation> invitations = ProjectDA.GetProjectInvitations("61", "11").ResponseObject;
            // Single fails the test if the invitations group into anything other than one row for
            // the given code.
            LocationWithInvitationsByCode row = ProjectDA.GetLocationWithInvitationsByCode(invitations, "11").Single();

            Assert.Equal(("Granite Peak Concrete (Denver)", "Bidding"), (row.GetFullName(), row.invitationStatus.name));
            Assert.Equal("31", LocationDA.GetCompanyLocationCodes("61", "11").ResponseObject.Single().locationKey);
            // The activity list is compared in order, so both the seeded history and the order it
            // is returned in are checked.
            Assert.Equal(new[] { "Invited", "Status: Bidding", "Invited" }, InvitationDA.GetProjectInvitationActivities("61", "31").ResponseObject.Select(a => a.activity));
        }

        [Fact]
        public void PostedCodesBecomeBidCodesOfTheProject()
        {
            Assert.Equal("Invited", InvitationDA.PostInvitationCodes("63", new List<string> { "15" }).ResponseObject.invitationStatus.name);
            Assert.Contains(CodeDA.GetCodes("63", null, Response.GetSetOptions.Nothing).ResponseObject, c => c.codeKey == "15");
        }

        [Fact]
        public void AStatusChangesOnlyToAStatusItEnables()
        {
            Invitation changed = InvitationDA.PatchInvitationDetailStatus("85", "3").ResponseObject;

            Assert.Equal("Bidding", changed.invitationDetails.Single(d => d.invitationDetailKey == "85").invitationStatus.name);
            // Moving detail 83 to status 1 is refused with a client error instead of returning a
            // changed invitation.
            Assert.Equal(StatusCode.ClientError, InvitationDA.PatchInvitationDetailStatus("83", "1").Status);
        }

        [Fact]
        public void AnInvitationIsReadAndCommented()
        {
            Assert.Equal("Call back Friday.", InvitationDA.PatchInvitationComment("72", "Call back Friday.").ResponseObject.comment);
            // Reading the invitation back shows the comment was stored, not just echoed by the
            // patch response.
            Assert.Equal("Call back Friday.", InvitationDA.GetOneInvitation("72").ResponseObject.comment);
        }

        [Fact]
        public void ContactsAreAddedAndRemovedPerCodeAndForAllCodes()
        {
            // Before the batches run, detail 84 reports contact 47 as its single removed contact
            // and its single excluded contact.
            Assert.Equal("47", InvitationDA.GetInvitationDetailRemovedContact("84").ResponseObject.Single().contactKey);
            Assert.Equal("47", InvitationDA.GetInvitationDetailExcludedContact("84").ResponseObject.Single().contactKey);

            // Each batch sees the effects of the ones before it. Adding 47 to detail 84 gives 46,
            // 47. Removing 46 from invitation 73 leaves 47. Adding 46 back appends it, giving 47,
            // 46. Removing 47 from detail 84 leaves 46. Item1 is the response part of each
            // returned tuple.
            Invitation added = InvitationDA.PostInvitationDetailContactBatch("84", Contacts("47")).Item1.ResponseObject;
            Invitation removed = InvitationDA.DeleteInvitationContactBatch("73", Contacts("46")).Item1.ResponseObject;
            Invitation readded = InvitationDA.PostInvitationContactBatch("73", Contacts("46")).Item1.ResponseObject;
            Invitation left = InvitationDA.DeleteInvitationDetailContactBatch("84", Contacts("47")).Item1.ResponseObject;

            Assert.Equal(new[] { "46", "47" }, added.invitationDetails[0].invitedContacts.Select(c => c.contactKey));
            Assert.Equal(new[] { "47" }, removed.invitationDetails[0].invitedContacts.Select(c => c.contactKey));
            Assert.Equal(new[] { "47", "46" }, readded.invitationDetails[0].invitedContacts.Select(c => c.contactKey));
            Assert.Equal(new[] { "46" }, left.invitationDetails[0].invitedContacts.Select(c => c.contactKey));
        }

        [Fact]
        public void NotesAreWrittenChangedCompletedAndDeleted()
        {
            var note = new ProjectNote { Note = "Ask for the bond.", FollowUpDate = new DateTime(2026, 3, 5), Contact = ContactDA.GetContactByKey("41").ResponseObject };

            // The post returns the whole note list, so the new note is found by its text. It comes
            // back with server-filled fields, such as its key and user, that the calls and asserts
            // below rely on.
            note = InvitationDA.PostProjectInvitationNote("71", note).ResponseObject.Single(n => n.Note == "Ask for the bond.");
            note.Note = "Ask for the payment bond.";
            List<ProjectNote> changed = InvitationDA.PatchProjectInvitationNote("71", note).ResponseObject;
            List<ProjectNote> completed = InvitationDA.PatchProjectInvitationNoteSetAsCompleted("71", note).ResponseObject;

            Assert.Equal(("Dana Whitfield", "Maria"), (note.User.FullName, note.Contact.firstName));
            Assert.Contains(changed, n => n.Note == "Ask for the payment bond.");
            // Completion shows as a non-null CompletedDate on the note with the same key.
            Assert.NotNull(completed.Single(n => n.ProjectNoteKey == note.ProjectNoteKey).CompletedDate);
            Assert.Equal(StatusCode.Successful, InvitationDA.DeleteProjectInvitationNote("71", note).Status);
            // After the delete, only the two seeded notes remain, in this order.
            Assert.Equal(new[] { "91", "92" }, InvitationDA.GetProjectInvitationNotes("71").ResponseObject.Select(n => n.ProjectNoteKey));
        }
    }
}
