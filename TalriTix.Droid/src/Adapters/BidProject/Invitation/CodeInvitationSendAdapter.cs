/*
 * Fills a RecyclerView with one flat list that mixes section header rows and checkbox rows for two
 * lists of codes. Position 0 is a header and positions 1 through codesForBid.Count hold those
 * codes. The next position is either a header for the added codes or a row that reveals them,
 * depending on showAddCodesForBids. GetItemViewType maps each position to a view type,
 * OnCreateViewHolder inflates the matching holder, and OnBindViewHolder fills it, reading checked
 * state and labels from the activity's invitationSendFragment. Row clicks are passed on as
 * positions through ItemClick and ItemClickSection.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using TalriTix.Core;
using Android.Widget;
using Android.Graphics;
using Android.Views;
using Android.Views.Animations;
using TalriTix.Droid.Helpers;
using System.Linq;
namespace TalriTix.Droid.Adapters.BidProject.Invitation
{
	class CodeInvitationSendAdapter : RecyclerView.Adapter
	{
		InvitationCreationActivity invitationCreationContext;
		public event EventHandler<int> ItemClick;
		public event EventHandler<int> ItemClickSection;
		/// <summary>
		/// Codes listed first, at positions 1 to Count, just after the top header.
		/// </summary>
		List<Code> codesForBid;
		/// <summary>
		/// Codes listed after the second header; they are counted and bound only while
		/// showAddCodesForBids is true.
		/// </summary>
		List<Code> addCodesForBids;
		bool showAddCodesForBids = false;

		public CodeInvitationSendAdapter(InvitationCreationActivity invitationCreationContext, List<Code> codesForBid, List<Code> addCodesForBids, bool showAddCodesForBids)
		{
			this.invitationCreationContext = invitationCreationContext;
			this.codesForBid = codesForBid;
			this.addCodesForBids = addCodesForBids;
			this.showAddCodesForBids = showAddCodesForBids;
		}

		void OnClick(int position)
		{
			if (ItemClick != null)
				ItemClick(this, position);
		}

		void OnClickSection(int position)
		{
			if (ItemClickSection != null)
				ItemClickSection(this, position);
		}

		/// <summary>
		/// Maps a list position back to its code. Positions 1 through codesForBid.Count index
		/// codesForBid with one subtracted for the top header. Later positions skip both headers,
		/// so with 3 first codes position 5 gives addCodesForBids[0].
		/// </summary>
		public Code GetCode(int position)
		{
            if(position < codesForBid.Count + 1)
            {
				return codesForBid[position - 1];
			}
            else
            {
				return addCodesForBids[(position - codesForBid.Count) - 2];
            }
		}
		public override int ItemCount
		{
			get
			{
				// The two extra rows are the top header and the row after the first list. With 3
				// first codes and 2 added codes this gives 5 rows while hidden and 7 while shown.
				if (showAddCodesForBids == false)
					return (codesForBid.Count + 2);
				else
					return codesForBid.Count + addCodesForBids.Count + 2;
			}
		}

		public Java.Lang.Object GetItem(int position)
		{
			return position;
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public void SetItemChecked(int position, bool isChecked)
		{
		}

		void setItemChecked(int position, bool isChecked)
		{
			
        }

		bool isItemChecked(int position)
		{
			return false;
		}

		bool mIsSelectable = false;

		void setSelectable(bool selectable)
		{
			mIsSelectable = selectable;
		}

		bool isSelectable()
		{
			return mIsSelectable;
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			var type = holder.ItemViewType;
			switch (type)
			{
				case 0:
					CodeInvitationSendViewHolder vh = holder as CodeInvitationSendViewHolder;
					StylesManager.Instance.Set01_Subheadline(vh.codeName);
					vh.ItemView.SetBackgroundResource(Resource.Color.cell_selection_static);
					vh.ItemView.SetPadding(10, 18, 0, 18);
					// Guards the lookup, which subtracts one from the position to step over the
					// top header.
					if (position < codesForBid.Count + 1)
					{
						vh.codeName.Text = codesForBid[position - 1].GetCodeName();
						vh.checkbox.Checked = invitationCreationContext.invitationSendFragment.IsCodeSelected(codesForBid[position - 1]);
					}
					break;
				case 2:
					CodeInvitationSendViewHolder projectCodeHolder = holder as CodeInvitationSendViewHolder;
					StylesManager.Instance.Set01_Subheadline(projectCodeHolder.codeName);
					projectCodeHolder.ItemView.SetBackgroundResource(Resource.Color.cell_selection_static);
					projectCodeHolder.ItemView.SetPadding(10, 18, 0, 18);
					if (position < addCodesForBids.Count + codesForBid.Count + 2)
					{
						// Added codes start two positions after the last first-list index,
						// covering the top header and the second header row.
						projectCodeHolder.codeName.Text = addCodesForBids[position - codesForBid.Count - 2].GetCodeName();
						projectCodeHolder.checkbox.Checked = invitationCreationContext.invitationSendFragment.IsCodeSelected(addCodesForBids[position - codesForBid.Count - 2]);
					}
					break;
				case 1:
					CodeInvitationSectionViewHolder vh1 = holder as CodeInvitationSectionViewHolder;
					StylesManager.Instance.Set01_Body2Menu(vh1.name);
					vh1.row.SetBackgroundColor(invitationCreationContext.Resources.GetColor(Resource.Color.main));
					vh1.name.Text = BidProjectDetailString.LabelSelectCodesToInvite + invitationCreationContext.invitationSendFragment.companyLocationInfoObject.GetCompanyLocationName();
					// An empty first list replaces the location-specific title with the no-codes
					// label.
					if (codesForBid.Count == 0)
						vh1.name.Text = BidProjectDetailString.LabelNoCodesToInvite;
					break;
				case 3:
					CodeInvitationSectionViewHolder projectCodesSectionHolder = holder as CodeInvitationSectionViewHolder;
					projectCodesSectionHolder.row.SetBackgroundColor(invitationCreationContext.Resources.GetColor(Resource.Color.main));
					projectCodesSectionHolder.name.Text = BidProjectDetailString.LabelProjectCodes;
					StylesManager.Instance.Set01_Body2Menu(projectCodesSectionHolder.name);
					if (addCodesForBids.Count == 0)
						projectCodesSectionHolder.name.Text = BidProjectDetailString.LabelNoProjectCodes;
					break;
				case 4:
					CodeInvitationSectionViewHolder showProjectCodesHolder = holder as CodeInvitationSectionViewHolder;
					showProjectCodesHolder.row.SetBackgroundColor(invitationCreationContext.Resources.GetColor(Resource.Color.main));
					showProjectCodesHolder.name.Text = BidProjectDetailString.LabelTitleShowProjectCodes;
					StylesManager.Instance.Set01_Body2Menu(showProjectCodesHolder.name);
					// Removing the handler before adding it keeps a recycled holder that is bound
					// again from calling ShowProjectCodes more than once per click.
					showProjectCodesHolder.ItemView.Click -= invitationCreationContext.invitationSendFragment.ShowProjectCodes;
					showProjectCodesHolder.ItemView.Click += invitationCreationContext.invitationSendFragment.ShowProjectCodes;
					break;
			}
		}

		public override RecyclerView.ViewHolder
			OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			RecyclerView.ViewHolder vh = null;
			switch (viewType)
			{
				// The view type numbers match GetItemViewType. Types 0 and 2 share the checkbox
				// cell layout, and types 1, 3 and 4 share the section layout.
				case 0:
					vh = new CodeInvitationSendViewHolder(invitationCreationContext.LayoutInflater.Inflate(Resource.Layout.code_invitation_send_cell_layout, parent, false), OnClick);
					break;
				case 2:
					vh = new CodeInvitationSendViewHolder(invitationCreationContext.LayoutInflater.Inflate(Resource.Layout.code_invitation_send_cell_layout, parent, false), OnClick);
					break;
				case 1:
					vh = new CodeInvitationSectionViewHolder(invitationCreationContext.LayoutInflater.Inflate(Resource.Layout.code_invitation_section_layout, parent, false), OnClickSection);
					break;
				case 3:
					vh = new CodeInvitationSectionViewHolder(invitationCreationContext.LayoutInflater.Inflate(Resource.Layout.code_invitation_section_layout, parent, false), OnClickSection);
					break;
				case 4:
					vh = new CodeInvitationSectionViewHolder(invitationCreationContext.LayoutInflater.Inflate(Resource.Layout.code_invitation_section_layout, parent, false), OnClickSection);
					break;
			}
			return vh;
		}

		/// <summary>
		/// Type 1 is position 0, and type 0 covers the first-list codes. Position codesForBid.Count
		/// + 1 is type 3 when added codes are shown, or type 4 otherwise. Positions after it are
		/// type 2, but only when added codes are shown.
		/// </summary>
		public override int GetItemViewType(int position)
		{
			if (position != 0 && position < codesForBid.Count + 1)
				return 0;
			if (position == 0)
				return 1;
			if (showAddCodesForBids == true)
			{
				if (position > codesForBid.Count + 1)
					return 2;
				if (position == (codesForBid.Count + 1))
					return 3;
			}
			else
			{
				if (position == codesForBid.Count + 1)
					return 4;
			}
			return -1;
		}

		public class CodeInvitationSendViewHolder : RecyclerView.ViewHolder
		{
			public TextView codeName { get; set; }
			public CheckBox checkbox { get; set; }
			public LinearLayout row { get; set; }

			public CodeInvitationSendViewHolder(View rowView, Action<int> listener) : base(rowView)
			{
				codeName = rowView.FindViewById<TextView>(Resource.Id.codeNameCL);
				checkbox = rowView.FindViewById<CheckBox>(Resource.Id.code_invitation_checkbox);
				row = rowView.FindViewById<LinearLayout>(Resource.Id.row);
				// Only the inner row reports clicks, passing the holder's position at click time
				// rather than at creation.
				row.Click += (sender, e) => listener(base.Position);
			}

		}

		public class CodeInvitationSectionViewHolder : RecyclerView.ViewHolder
		{
			public TextView name { get; set; }
			public LinearLayout row { get; set; }

			public CodeInvitationSectionViewHolder(View rowView, Action<int> listener) : base(rowView)
			{
				row = rowView.FindViewById<LinearLayout>(Resource.Id.top_row);
				name = rowView.FindViewById<TextView>(Resource.Id.sectionTextView);
				// Section rows listen on the whole item view, so a click on the type 4 row reaches
				// both this listener and ShowProjectCodes.
				rowView.Click += (sender, e) => listener(base.Position);
			}
		}
	}
}
