/*
 * Drives the app into a bidding project's codes tab, then on to invitations, their detail, invited
 * contacts, notes and comment, and checks the stored state through InvitationDA. OpenCode logs in,
 * opens the project from the bidding list, switches to tab index 2 and picks a code.
 * OpenInvitation continues to one invited location and a row of its list. Status reads one
 * detail's status by invitation and detail key.
 */
using System;
using System.Linq;
using TalriTix.Core;
using Xunit;

namespace TalriTix.Tests
{
    // Issue 8, jobs 7a-7c and 9a-9d: a project code's invitations, an invitation's status, detail, invited contacts, notes and comment.
    public class InvitationJobTests : DeviceTest
    {
        /// <summary>
        /// On these screens the first right-hand master button confirms edits, notes and removals.
        /// </summary>
        const string Confirm = "tap linearLayoutMasterRightButtons.0";

        string OpenCode(string code)
        {
            LogIn();
            Menu("Bidding projects");
            Pick("recyclerView", "Riverside Medical");
            Do("item tabLayoutBidProjectDetail 2");
            return Pick("recyclerView", code);
        }

        string OpenInvitation(string code, string location, string row)
        {
            OpenCode(code);
            Pick("recyclerView", location);
            // This list's id is recyclerV, which is separate from recyclerView. Row needs the
            // exact id because it searches for the id followed by " (".
            return Pick("recyclerV", row);
        }

        string Status(string invitationKey, string detailKey)
        {
            // Single fails unless the invitation has exactly one detail with that key.
            return InvitationDA.GetOneInvitation(invitationKey).ResponseObject.invitationDetails.Single(d => d.invitationDetailKey == detailKey).invitationStatus.name;
        }

        [Fact]
        public void ACodeListsTheLocationsInvitedForItWithTheirStatus()
        {
            Assert.Contains("[0] Summit Steel Erectors (Salt Lake City) | Viewed", OpenCode("Structural Steel"));
            // linearLayoutNavegation returns to the code list so another code can be picked.
            Do("tap linearLayoutNavegation");
            Assert.Contains("[0] Granite Peak Concrete (Denver) | Bidding", Pick("recyclerView", "Cast-in-Place"));
        }

        [Fact]
        public void AStatusPickedOnARowIsStoredAndShownAgain()
        {
            OpenCode("Electrical");
            // The state button on row 0 opens the list of statuses allowed from the current one,
            // and here there is only one.
            Do("tap recyclerView[0].ButtonProjectDetailState");
            Assert.Contains("listView (ListView): 1 items", Screen);
            Pick("listView", "Bidding");
            // Leaving and reopening the code reloads the row, showing the chosen status was
            // stored. Keys "73" and "84" are that row's invitation and detail.
            Do("tap linearLayoutNavegation");

            Assert.Contains("Bluebird Electric (Boise) | Bidding", Pick("recyclerView", "Electrical"));
            Assert.Equal("Bidding", Status("73", "84"));
        }

        [Fact]
        public void AStatusChangedOnTheDetailOffersOnlyWhatTheNewStatusEnables()
        {
            OpenInvitation("Cast-in-Place", "Granite Peak Concrete (Denver)", "Unit Masonry");
            // The spinner first offers three statuses. After Not Bidding is chosen it offers only
            // Bidding, so the choices depend on the current status.
            Assert.Contains("listView (ListView): 3 items", Do("tap spinnerButton"));
            Assert.Contains("spinnerButton (Button): Not Bidding", Pick("listView", "Not Bidding"));
            Assert.Contains("listView (ListView): 1 items\n    [0] Bidding", Do("tap spinnerButton"));

            // Two backs return to the invitation, whose code row shows the new status in
            // parentheses.
            Assert.Contains("04 20 00 - Unit Masonry (Not Bidding)", Do("back", "back"));
            Assert.Equal("Not Bidding", Status("71", "82"));
        }

        [Fact]
        public void AnInvitationShowsItsCodesAndActivityAndOpensTheTappedCode()
        {
            OpenCode("Cast-in-Place");
            Pick("recyclerView", "Granite Peak Concrete (Denver)");
            Assert.Contains("textViewMasterTitle (TextView): Granite Peak Concrete (Denver)", Screen);
            // A code row holds an icon text, the code number and name, and its status in
            // parentheses. The activity line joins a date, the status and the code.
            Assert.Contains("[0] \\uE062 | 03 30 00 - Cast-in-Place Concrete (Bidding)", Screen);
            Assert.Contains("02-14-2026 Status: Bidding - 03 30 00 - Cast-in-Place Concrete", Screen);

            // Tapping a code row in recyclerV opens that code's detail.
            Assert.Contains("textViewStatusCodeName (TextView): 04 20 00 - Unit Masonry", Pick("recyclerV", "Unit Masonry"));
        }

        [Fact]
        public void TheDetailShowsItsDatesAndContactsAndReachesThem()
        {
            OpenInvitation("Structural Steel", "Summit Steel Erectors", "Structural Steel");
            Assert.Contains("textViewInvitedOnValue (TextView): 02-11-2026", Screen);
            Assert.Contains("textViewUpdatedOnValue (TextView): 02-21-2026", Screen);
            Assert.Contains("spinnerButton (Button): Viewed", Screen);

            // In this contact list the left icon dials, the arrow messages and the info text
            // emails, unlike the contact search rows, where the info text messages.
            Assert.Contains("intent: android.intent.action.VIEW data=tel:8015550177", Do("tap contactRecyclerView[0].tvLeftIcon"));
            Assert.Contains("intent: android.intent.action.VIEW data=sms:8015550177", Do("tap contactRecyclerView[0].rightArrow"));
            Assert.Contains("android.intent.extra.EMAIL=[raj@summitsteel.com]", Do("tap contactRecyclerView[0].tvItemInfo"));
            Assert.Contains("textViewContactNameHeader (TextView): Raj Patel", Pick("contactRecyclerView", "Raj Patel"));
        }

        [Fact]
        public void AContactRemovedForThisCodeStaysOnTheOthersAndOneAddedForAllCodesJoinsEach()
        {
            OpenInvitation("Cast-in-Place", "Granite Peak Concrete (Denver)", "Unit Masonry");
            // The pencil opens the contact editor. Selecting row 0, confirming and taking the
            // first dialog button removes that contact for this code only.
            Do("tap textViewPencilButton", "item recyclerViewinvitationDetailEdit 0", Confirm, "tap dialog_button1");
            Assert.Contains("recyclerViewinvitationDetailEdit (RecyclerView): 0 items", Screen);
            Assert.Contains("textViewEmptyMessage (TextView): Nobody has been invited.", Screen);

            Do("tap fabInMaster");
            // The add screen lists contacts removed earlier apart from those who are not yet
            // project recipients.
            Assert.Contains("recyclerViewAddContacts_PreviouslyRemoved (RecyclerView): 1 items\n    [0] Maria Lopez", Screen);
            Pick("recyclerViewAddContacts_NotProjectRecipients", "Tom J Becker");
            // The second dialog button adds the contact for all codes. The stored lists show
            // detail "81" with both contacts and "82" with only the added one.
            Do(Confirm, "tap dialog_button2", "back", "back");

            Assert.Contains("[0] \\uE06D | Tom J Becker", Screen);
            Assert.DoesNotContain("Maria Lopez", Screen);
            var details = InvitationDA.GetOneInvitation("71").ResponseObject.invitationDetails;
            Assert.Equal(new[] { "41", "42" }, details.Single(d => d.invitationDetailKey == "81").invitedContacts.Select(c => c.contactKey));
            Assert.Equal(new[] { "42" }, details.Single(d => d.invitationDetailKey == "82").invitedContacts.Select(c => c.contactKey));
        }

        [Fact]
        public void NotesAreWrittenEditedCompletedAndDeleted()
        {
            // Dates relative to today keep the test valid on any day. The picker takes yyyy-MM-dd,
            // while the screen shows MM-dd-yyyy.
            DateTime followUp = DateTime.Today.AddDays(9);
            OpenInvitation("Cast-in-Place", "Granite Peak Concrete (Denver)", "Notes");
            Do("tap floatingButton", "type editTextNote Ask about the rebar lead time", Confirm);
            Pick("recyclerView", "rebar lead time");
            // The note text is changed, a follow-up date is picked, and one confirm saves both.
            Do("type editTextNote Ask about rebar lead times", "tap textViewSimulateSpinnerFollowUp", "type datePicker " + followUp.ToString("yyyy-MM-dd"), "dialog OK", Confirm);
            Assert.Contains("Ask about rebar lead times | Follow up " + followUp.ToString("MM-dd-yyyy"), Screen);
            Pick("recyclerView", "rebar lead times");
            // Marking the note complete asks for confirmation and stamps today's date.
            Assert.Contains("textViewCompletedValue (TextView): " + DateTime.Today.ToString("MM-dd-yyyy"), Do("tap buttonSetAsCompleted", "dialog Confirm"));

            Do("back");
            // A long press selects one note, a tap adds a second, and a confirmed delete removes
            // both, leaving only the new note.
            Do("holditem recyclerView " + Row("recyclerView", "Call Maria"));
            Do("item recyclerView " + Row("recyclerView", "geotechnical"), Confirm, "dialog Confirm");
            Assert.Contains("recyclerView (RecyclerView): 1 items", Screen);

            ProjectNote note = InvitationDA.GetProjectInvitationNotes("71").ResponseObject.Single();
            // The tuple comparison checks the text, the follow-up date and the completion date
            // together. The .Date calls drop the time parts.
            Assert.Equal(("Ask about rebar lead times", followUp, DateTime.Today), (note.Note, note.FollowUpDate.Value.Date, note.CompletedDate.Value.Date));
        }

        [Fact]
        public void ANoteNeedsItsTextAndAFollowUpFromToday()
        {
            OpenInvitation("Structural Steel", "Summit Steel Erectors", "Notes");
            // Confirming an empty new note shows a toast instead of saving.
            Assert.Contains("toast: Please write a note.", Do("tap floatingButton", Confirm));
            Do("tap textViewSimulateSpinnerFollowUp", "type datePicker " + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"), "dialog OK");
            // A date before today is refused, and the field falls back to today.
            Assert.Contains("toast: The date can't be in the past.", Screen);
            Assert.Contains("textViewSimulateSpinnerFollowUp (TextView): " + DateTime.Today.ToString("MM-dd-yyyy"), Screen);

            Do("back");
            Pick("recyclerView", "Raj asked");
            // Clearing an existing note's text is refused as well, and the stored note keeps its
            // text.
            Assert.Contains("toast: Please write a note.", Do("type editTextNote \\n", Confirm));
            Assert.Equal("Raj asked for the connection details.", InvitationDA.GetProjectInvitationNotes("72").ResponseObject.Single().Note);
        }

        [Fact]
        public void ACommentIsSavedWhenChangedAndNeverEmpty()
        {
            OpenInvitation("Cast-in-Place", "Granite Peak Concrete (Denver)", "Invitation comment");
            // No confirm button shows until the comment has been changed.
            Assert.DoesNotContain("linearLayoutMasterRightButtons.0", Screen);
            // A blank comment is refused with a toast.
            Assert.Contains("toast: Please write a comment.", Do("type invitationComment_EditText \\n", Confirm));

            Do("type invitationComment_EditText Send the slab alternate by Friday.", Confirm);
            Assert.Contains("toast: Comment saved.", Screen);
            Assert.Contains("Invitation comment: Send the slab alternate by Friday.", Screen);
            // The saved comment is stored on the invitation itself, not on a detail.
            Assert.Equal("Send the slab alternate by Friday.", InvitationDA.GetOneInvitation("71").ResponseObject.comment);
        }
    }
}
