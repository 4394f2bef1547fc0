/*
 * Shows an invitation's notes as one section of rows, with selection kept on each note's Selected
 * flag.
 */
using System.Collections.Generic;
using TalriTix.Core;

namespace TalriTix.Droid
{
    /// <summary>
    /// The notes of an invitation: the text, the follow-up date, the user and the contact; a note can be selected.
    /// </summary>
    public class InvitationNotesAdapter : SectionedListAdapter<ProjectNote>
    {
        public InvitationNotesAdapter(InvitationNotesActivity context, List<ProjectNote> notes)
            : base(context, new Dictionary<string, List<ProjectNote>> { { string.Empty, notes } })
        {
        }

        protected override bool IsSelected(ProjectNote note)
        {
            return note.Selected;
        }

        protected override void SetSelected(ProjectNote note, bool selected)
        {
            note.Selected = selected;
        }

        protected override void Bind(ViewHolderItem row, ProjectNote note)
        {
            row.tvItemName.Text = note.Note;
            // The info line starts with the labelled follow-up date and adds the user, the contact
            // and the labelled completion date only when each is present, all joined by a middle
            // dot.
            var info = new List<string> { InvitationString.LabelFollowUp + " " + UtilitiesHelper.ConvertDateToString(note.FollowUpDate) };
            if (note.User != null)
            {
                info.Add(note.User.FullName);
            }
            if (note.Contact != null)
            {
                info.Add(note.Contact.GetFullName());
            }
            if (note.CompletedDate != null)
            {
                info.Add(InvitationString.LabelNoteCompleted + " " + UtilitiesHelper.ConvertDateToString(note.CompletedDate));
            }
            row.tvItemInfo.Text = string.Join(" · ", info);
            // Completed notes get one glyph; open notes get the text "1".
            row.tvLeftIcon.Text = note.CompletedDate != null ? "\uE02E" : "1";
        }
    }
}
