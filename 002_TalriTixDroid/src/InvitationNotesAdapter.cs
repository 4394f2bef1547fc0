using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using TalriTix.Core;

namespace TalriTix.Droid
{
    /// <summary>
    /// The notes of an invitation: the text, the follow-up date, the user and the contact; a note can be selected.
    /// </summary>
    public class InvitationNotesAdapter : RecyclerView.Adapter
    {
        readonly InvitationNotesActivity myContext;
        readonly List<ProjectNote> notes;

        public event EventHandler<int> ItemClick, ItemLongClick;

        public InvitationNotesAdapter(InvitationNotesActivity context, List<ProjectNote> notes)
        {
            myContext = context;
            this.notes = notes;
        }

        public override int ItemCount
        {
            get { return notes.Count; }
        }

        public ProjectNote GetItem(int position)
        {
            return notes[position];
        }

        public List<ProjectNote> GetSelectedItems()
        {
            return notes.FindAll(note => note.Selected);
        }

        public void SetItemState(int position, bool selected)
        {
            notes[position].Selected = selected;
            NotifyItemChanged(position);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View row = myContext.LayoutInflater.Inflate(Resource.Layout.ViewHolderItem, parent, false);
            return new ViewHolderItem(row, position => ItemClick?.Invoke(this, position), position => ItemLongClick?.Invoke(this, position));
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var row = (ViewHolderItem)holder;
            ProjectNote note = notes[position];
            row.tvItemName.Text = note.Note;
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
            row.tvLeftIcon.Text = note.Selected ? "\u2714" : note.CompletedDate != null ? "\uE02E" : "1";
            row.rowView.Selected = note.Selected;
            row.isSelected = note.Selected;
        }
    }
}
