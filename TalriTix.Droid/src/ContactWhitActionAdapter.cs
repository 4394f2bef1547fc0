/*
 * Shows the contacts invited to an invitation as plain rows, without sections. Each holder wires
 * the row and three of its views to separate events that carry the row's position.
 * OnBindViewHolder hides each action view whose contact data is missing.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using TalriTix.Core;

namespace TalriTix.Droid
{
    /// <summary>
    /// The contacts invited to an invitation detail: a row opens the contact; its icons call (mobile, else phone),
    /// send an SMS to the mobile, and its e-mail line sends an e-mail.
    /// </summary>
    public class ContactWhitActionAdapter : RecyclerView.Adapter
    {
        readonly InvitationDetailActivity myContext;
        /// <summary>
        /// Kept by reference, so ItemCount and GetItem read the caller's list directly.
        /// </summary>
        readonly List<Contact> invitedContacts;

        public event EventHandler<int> ItemClick, ItemClickFirst, ItemClickSecond, ItemClickThird;

        public ContactWhitActionAdapter(InvitationDetailActivity context, List<Contact> invitedContacts)
        {
            myContext = context;
            this.invitedContacts = invitedContacts;
        }

        public override int ItemCount
        {
            get { return invitedContacts.Count; }
        }

        public Contact GetItem(int position)
        {
            return invitedContacts[position];
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The long-tap callback does nothing.
            var row = new ViewHolderItem(myContext.LayoutInflater.Inflate(Resource.Layout.ViewHolderItem, parent, false), position => ItemClick?.Invoke(this, position), position => { });
            StylesManager.Instance.SetAppOrangeIcon_Headline(row.tvLeftIcon);
            StylesManager.Instance.SetAppOrangeIcon_Headline(row.rightArrow);
            // The handlers read row.Position when clicked, because the holder is reused for other
            // contacts.
            row.tvLeftIcon.Click += (sender, e) => ItemClickFirst?.Invoke(this, row.Position);
            row.rightArrow.Click += (sender, e) => ItemClickSecond?.Invoke(this, row.Position);
            row.tvItemInfo.Click += (sender, e) => ItemClickThird?.Invoke(this, row.Position);
            return row;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var row = (ViewHolderItem)holder;
            Contact contact = invitedContacts[position];
            row.tvItemName.Text = contact.GetFullName();
            row.tvItemInfo.Text = contact.email;
            row.tvItemInfo.Visibility = string.IsNullOrEmpty(contact.email) ? ViewStates.Gone : ViewStates.Visible;
            row.tvLeftIcon.Text = "\uE06D";
            // Invisible, rather than Gone, keeps the icon's space so that names stay aligned. The
            // call icon shows if either number exists.
            row.tvLeftIcon.Visibility = string.IsNullOrEmpty(contact.mobile) && string.IsNullOrEmpty(contact.phone) ? ViewStates.Invisible : ViewStates.Visible;
            row.rightArrow.Text = "\uE069";
            // The SMS icon shows only when a mobile number exists.
            row.rightArrow.Visibility = string.IsNullOrEmpty(contact.mobile) ? ViewStates.Invisible : ViewStates.Visible;
        }
    }
}
