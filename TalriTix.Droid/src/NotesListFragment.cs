/*
 * Lists the notes of the invitation held by the hosting InvitationNotesActivity and drives
 * selecting, reading, creating, editing and deleting them. Populate fetches the notes on a worker
 * thread and builds a new adapter on the UI thread. A tap opens a read view unless a selection is
 * active, in which case it toggles that note. A long press starts a selection. The selection lives
 * in the adapter's item state plus positionOfNotesSelected, and every change rebuilds the host
 * activity's toolbar with a count, an edit button for exactly one note and a delete button.
 * Create, read and update each replace the content with a new NoteInfoFragment, stored on the
 * activity so its back handler can dismiss it.
 */
namespace TalriTix.Droid
{
	using System;
	using Android.OS;
	using Android.Content;
	using Android.Views;
	using Android.Graphics;
	using TalriTix.Core;
	using XamSvg;
	using Android.Widget;
    using System.Collections.Generic;
    using Android.Support.V7.Widget;
    using Android.App;
    using System.Threading;
    using Newtonsoft.Json;

	public class NotesListFragment : MasterFragment_ListAndSearchWithFab
	{
		public NotesListFragment myNotesListFragment;
		public InvitationNotesActivity myInvitationNotesContext;
		private List<ProjectNote> projectInvitationNotes;
		public Response<List<ProjectNote>> projectInvitationNotesResponse;
		public InvitationNotesAdapter invitationNotesAdapter;
		/// <summary>
		/// Adapter positions selected via SelectNote; DeselectAllNotes walks them to clear each
		/// item's Selected flag, and refresh and delete reset the list.
		/// </summary>
		private List<int> positionOfNotesSelected = new List<int>();
		/// <summary>
		/// The note last tapped or long-pressed, which ReadInvitationNote serializes.
		/// </summary>
		private ProjectNote invitationNoteSelected;
		private Response deleteInvitationNoteResponse;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			linearLayoutSearch.Visibility = ViewStates.Gone;

			this.myNotesListFragment = this;
			this.myInvitationNotesContext = (InvitationNotesActivity)this.Activity;

			floatingButton.Visibility = ViewStates.Visible;
			Bitmap bmRecordsList = SvgFactory.GetBitmap(this.myInvitationNotesContext.Resources, Resource.Drawable.ZALLENEX_AddRecord, 30, 30, new ColorMapperWhite (), XamSvg.Shared.Cross.SvgFillMode.MaintainRatio);
			floatingButton.SetImageBitmap(bmRecordsList);
			// Removing before adding keeps a single click subscription when the view is created
			// again.
			floatingButton.Click -= CreateInvitationNote;
			floatingButton.Click += CreateInvitationNote;

			fastScroller.Visibility = ViewStates.Gone;

			projectInvitationNotes = new List<ProjectNote>();

			textViewEmptyMessage.Text = InvitationString.LabelEmptyInvitationNotes;
			textViewEmptyIcon.Text = "1";

			searchView.SetQueryHint(CompaniesListString.LabelSearchHint);

			linearLayoutManager = new LinearLayoutManager(this.Activity);
			recyclerView.SetLayoutManager(linearLayoutManager);

			return rootView;
		}

		/// <summary>
		/// Restores the plain toolbar and forgets recorded positions before reloading, so no stale
		/// selection survives a refresh.
		/// </summary>
		public override void SwipeToRefresh_Refresh(object sender, EventArgs e)
		{
			myInvitationNotesContext.ClearMasterToolbar();
			myInvitationNotesContext.TitleIcon = GeneralString.IconBack;
			myInvitationNotesContext.LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, myInvitationNotesContext));
			myInvitationNotesContext.ZALLENEXTitle = GeneralString.LabelNotes;
			positionOfNotesSelected = new List<int>();
			Populate();
		}

        public override void Populate()
        {
			// During a pull-to-refresh the previous response is dropped before a new fetch.
			if (swipeToRefreshLayout.Refreshing)
            {
				projectInvitationNotesResponse = null;
            }
			connectionON = UtilitiesHelper.CheckForNetwork(Activity);
			if (connectionON)
			{
				ProgressDialog progressDialogPopulate = CustomDialog.ShowProgressDialog(Activity, GeneralString.LabelPleaseWait);
				new System.Threading.Thread(new ThreadStart(delegate
				{
					// Runs on the worker thread; the switch below reads the stored response only
					// after control returns to the UI thread.
					projectInvitationNotesResponse = InvitationDA.GetProjectInvitationNotes(myInvitationNotesContext.invitationSelected.invitationKey);
					Activity.RunOnUiThread(() =>
					{
						switch (projectInvitationNotesResponse.Status)
						{
							case StatusCode.Successful:
								projectInvitationNotes = projectInvitationNotesResponse.ResponseObject;
								// Every successful load builds a fresh adapter, so any
								// adapter-held selection is dropped; the remove-then-add pattern
								// keeps one subscription per event.
								invitationNotesAdapter = new InvitationNotesAdapter(myInvitationNotesContext, projectInvitationNotes);
								recyclerView.SetAdapter(invitationNotesAdapter);
								invitationNotesAdapter.ItemClick -= HandleNoteRowClick;
								invitationNotesAdapter.ItemLongClick -= HandleNoteRowLongClick;
								invitationNotesAdapter.ItemClick += HandleNoteRowClick;
								invitationNotesAdapter.ItemLongClick += HandleNoteRowLongClick;
								break;
							// An empty result shows the empty view instead of an adapter.
							case StatusCode.EmptyResponseException:
								projectInvitationNotes = new List<ProjectNote>();
								emptyView.Visibility = ViewStates.Visible;
								break;
							// A session-key error sends the user to the login screen after the
							// toast.
							case StatusCode.PassportKeyError:
								Toast.MakeText(myInvitationNotesContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
								LoginActivity.GoToLogin(myInvitationNotesContext);
								break;
							case StatusCode.AuthorizationError:
								Toast.MakeText(myInvitationNotesContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
								break;
							case StatusCode.ClientError:
								Toast.MakeText(myInvitationNotesContext, GeneralString.LabelClientError, ToastLength.Long).Show();
								break;
							default:
								if (projectInvitationNotesResponse.ErrorResponseObject != null)
								{
									Toast.MakeText(myInvitationNotesContext, projectInvitationNotesResponse.ErrorResponseObject.message, ToastLength.Long).Show();
								}
								else
								{
									Toast.MakeText(myInvitationNotesContext, projectInvitationNotesResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
								}
								break;
						}
						// Reached after every status branch, so the dialog, search focus and
						// refresh spinner are always reset.
						progressDialogPopulate.Hide();
						searchView.ClearFocus();
						swipeToRefreshLayout.Refreshing = false;
					});
				})).Start();
			}
			else
			{
				// Offline, no request is sent but the refresh spinner still stops.
				swipeToRefreshLayout.Refreshing = false;
			}
		}

		/// <summary>
		/// With no selection active, a tap opens the note read-only. Otherwise it toggles
		/// membership: with two notes selected, tapping a third selects it and the toolbar shows a
		/// count of 3.
		/// </summary>
		public void HandleNoteRowClick(object sender, int position)
		{
			invitationNoteSelected = ((InvitationNotesAdapter)sender).GetItem(position);
			List<ProjectNote> projectInvitationNotesSelected = invitationNotesAdapter.GetSelectedItems();
			if (projectInvitationNotesSelected.Count > 0)
			{
				if (projectInvitationNotesSelected.Contains(invitationNoteSelected))
				{
					DeselectNote(linearLayoutManager.FindViewByPosition(position), position);
				}
				else
				{
					SelectNote(linearLayoutManager.FindViewByPosition(position), position);
				}
			}
			else
			{
				ReadInvitationNote();
			}
		}

		/// <summary>
		/// Exactly one left button means the toolbar is in the plain back state, because selection
		/// mode adds two. So a long press only starts a selection and never alters an existing one.
		/// </summary>
		public void HandleNoteRowLongClick(object sender, int position)
		{
			invitationNoteSelected = invitationNotesAdapter.GetItem(position);
			List<ProjectNote> projectInvitationNotesSelected = invitationNotesAdapter.GetSelectedItems();
			if (myInvitationNotesContext.LeftButtons.Count == 1 && !projectInvitationNotesSelected.Contains(invitationNoteSelected))
			{
				SelectNote(linearLayoutManager.FindViewByPosition(position), position);
			}
		}

		/// <summary>
		/// Cancel only disposes the builder; confirm runs DeleteInvitationNote on all selected
		/// notes.
		/// </summary>
		public void ShowDeleteAlert(object sender, System.EventArgs e)
		{
			AlertDialog.Builder alertDialog = new AlertDialog.Builder(myInvitationNotesContext);

			alertDialog.SetTitle(InvitationString.LabelDeleteNoteConfirmation);
			alertDialog.SetNegativeButton(GeneralString.LabelCancel, (senderAlert, args) =>
			{
				alertDialog.Dispose();
			});

			alertDialog.SetPositiveButton(GeneralString.LabelConfirm, DeleteInvitationNote);
			alertDialog.Show();
		}

		/// <summary>
		/// Deletes the selected notes one request at a time on a worker thread. A failure sets a
		/// flag but does not stop the loop. Only notes deleted successfully leave the local list:
		/// with three selected and one failing, that one stays and the error toast is shown.
		/// </summary>
		public void DeleteInvitationNote(object sender, System.EventArgs e)
		{
			connectionON = UtilitiesHelper.CheckForNetwork(myInvitationNotesContext);
			if (connectionON)
			{
				progressDialog = CustomDialog.ShowProgressDialog(myInvitationNotesContext, GeneralString.LabelPleaseWait);
				new System.Threading.Thread(new ThreadStart(() =>
				{
					List<ProjectNote> invitationNotesSelected = invitationNotesAdapter.GetSelectedItems();
					bool errorDeletingNotes = false;

					foreach (ProjectNote projectNote in invitationNotesSelected)
					{
						deleteInvitationNoteResponse = InvitationDA.DeleteProjectInvitationNote(myInvitationNotesContext.invitationSelected.invitationKey, projectNote);
						if (deleteInvitationNoteResponse.Status == StatusCode.Successful)
						{
							projectInvitationNotes.Remove(projectNote);
						}
						else
						{
							errorDeletingNotes = true;
						}
					}

					myInvitationNotesContext.RunOnUiThread(() =>
					{
						// The adapter is rebuilt from the remaining notes, which also drops every
						// selection state. When nothing remains, an empty adapter is still set and
						// the empty view is shown.
						if (projectInvitationNotes.Count > 0)
						{
							invitationNotesAdapter = new InvitationNotesAdapter(myInvitationNotesContext, projectInvitationNotes);
							recyclerView.SetAdapter(invitationNotesAdapter);
							invitationNotesAdapter.ItemClick -= HandleNoteRowClick;
							invitationNotesAdapter.ItemLongClick -= HandleNoteRowLongClick;
							invitationNotesAdapter.ItemClick += HandleNoteRowClick;
							invitationNotesAdapter.ItemLongClick += HandleNoteRowLongClick;
						}
						else
						{
							recyclerView.SetAdapter(invitationNotesAdapter = new InvitationNotesAdapter(myInvitationNotesContext, projectInvitationNotes));
							emptyView.Visibility = ViewStates.Visible;
						}

						// The selection bookkeeping and toolbar are reset after each delete,
						// whatever its outcome.
						positionOfNotesSelected = new List<int>();
						invitationNotesSelected = new List<ProjectNote>();

						myInvitationNotesContext.ClearMasterToolbar();
						myInvitationNotesContext.TitleIcon = GeneralString.IconBack;
						myInvitationNotesContext.LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, myInvitationNotesContext));
						myInvitationNotesContext.ZALLENEXTitle = GeneralString.LabelNotes;

						if (errorDeletingNotes)
						{
							Toast.MakeText(myInvitationNotesContext, InvitationString.LabelErrorDeletingNotes, ToastLength.Long).Show();
						}
						else
						{
							Toast.MakeText(myInvitationNotesContext, InvitationString.LabelNoteDeleted, ToastLength.Long).Show();
						}

						progressDialog.Hide();
					});
				})).Start();
			}
		}

		/// <summary>
		/// Marks the row view and the adapter item as selected and records the position. It then
		/// rebuilds the toolbar: the close icon and the count label both clear the selection.
		/// </summary>
		public void SelectNote(View viewSelected, int position)
		{
			List<ProjectNote> projectInvitationNotesSelected = invitationNotesAdapter.GetSelectedItems();
			linearLayoutManager.FindViewByPosition(position).Selected = true;
			invitationNotesAdapter.SetItemState(position, true);
			projectInvitationNotesSelected = invitationNotesAdapter.GetSelectedItems();
			positionOfNotesSelected.Add(position);

			myInvitationNotesContext.ClearMasterToolbar();
			myInvitationNotesContext.LeftButtons.Add(new NavigationBarButton(Convert.ToChar(GeneralString.IconTimes), new System.EventHandler((s, args) =>
			{
				DeselectAllNotes();
			}), myInvitationNotesContext));
			myInvitationNotesContext.LeftButtons.Add(new NavigationBarButton(projectInvitationNotesSelected.Count.ToString() + "   " + CompanyDetailString.LabelToolbarSelected, new System.EventHandler((s, args) =>
			{
				DeselectAllNotes();
			}), myInvitationNotesContext));
			// Editing is offered only for a single note; with two selected, only delete remains.
			if (projectInvitationNotesSelected.Count == 1)
			{
				myInvitationNotesContext.RightButtons.Add(new NavigationBarButton(Convert.ToChar(GeneralString.IconEdit), UpdateInvitationNote, myInvitationNotesContext));
			}
			myInvitationNotesContext.RightButtons.Add(new NavigationBarButton(Convert.ToChar(GeneralString.IconDelete), ShowDeleteAlert, myInvitationNotesContext));
		}

		/// <summary>
		/// Clears the row and item state. If no note remains selected, the plain back toolbar
		/// returns. Otherwise the selection toolbar is rebuilt with the new count, and an edit
		/// button appears when the count is one.
		/// </summary>
		void DeselectNote(View viewSelected, int position)
		{
			List<ProjectNote> projectInvitationNotesSelected = invitationNotesAdapter.GetSelectedItems();
			linearLayoutManager.FindViewByPosition(position).Selected = false;
			invitationNotesAdapter.SetItemState(position, false);
			projectInvitationNotesSelected = invitationNotesAdapter.GetSelectedItems();
			if (projectInvitationNotesSelected.Count == 0)
			{
				myInvitationNotesContext.ClearMasterToolbar();
				myInvitationNotesContext.TitleIcon = GeneralString.IconBack;
				myInvitationNotesContext.LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, myInvitationNotesContext));
				myInvitationNotesContext.ZALLENEXTitle = GeneralString.LabelNotes;
			}
			else
			{
				myInvitationNotesContext.ClearMasterToolbar();
				myInvitationNotesContext.LeftButtons.Add(new NavigationBarButton(Convert.ToChar(GeneralString.IconTimes), new System.EventHandler((s, args) =>
				{
					DeselectAllNotes();
				}), myInvitationNotesContext));
				myInvitationNotesContext.LeftButtons.Add(new NavigationBarButton(projectInvitationNotesSelected.Count.ToString() + "   " + CompanyDetailString.LabelToolbarSelected, new System.EventHandler((s, args) =>
				{
					DeselectAllNotes();
				}), myInvitationNotesContext));
				if (projectInvitationNotesSelected.Count == 1)
				{
					myInvitationNotesContext.RightButtons.Add(new NavigationBarButton(Convert.ToChar(GeneralString.IconEdit), UpdateInvitationNote, myInvitationNotesContext));
				}
				myInvitationNotesContext.RightButtons.Add(new NavigationBarButton(Convert.ToChar(GeneralString.IconDelete), ShowDeleteAlert, myInvitationNotesContext));
			}
		}

		/// <summary>
		/// Clears the Selected flag on each recorded item, redraws the list and restores the plain
		/// back toolbar and title.
		/// </summary>
		public void DeselectAllNotes()
		{
			for (int x = 0; x < positionOfNotesSelected.Count; x++)
			{
				invitationNotesAdapter.GetItem(positionOfNotesSelected[x]).Selected = false;
			}
			if (invitationNotesAdapter != null)
			{
				invitationNotesAdapter.NotifyDataSetChanged();
			}
			positionOfNotesSelected = new List<int>();
			myInvitationNotesContext.ClearMasterToolbar();
			myInvitationNotesContext.TitleIcon = GeneralString.IconBack;
			myInvitationNotesContext.LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, myInvitationNotesContext));
			myInvitationNotesContext.ZALLENEXTitle = GeneralString.LabelNotes;
		}

		void CreateInvitationNote(object sender, System.EventArgs e)
		{
			// Only the create action is passed; unlike read and update, no note JSON goes with it.
			var bundle = new Bundle();
			bundle.PutString(NoteInfoFragment.KEY_INVITATION_NOTE_ACTION, NoteInfoFragment.ACTION_CREATE_NOTE);
			myInvitationNotesContext.noteInfoFragment = new NoteInfoFragment();
			myInvitationNotesContext.noteInfoFragment.Arguments = bundle;

			// Added to the back stack, so the activity's back handler sees more than one entry and
			// dismisses this fragment.
			Activity
			   .SupportFragmentManager
			   .BeginTransaction()
			   .Replace(Resource.Id.supportFragmentContent, myInvitationNotesContext.noteInfoFragment)
			   .AddToBackStack("NoteInfoFragment")
			   .Commit();

			// Any selection is cleared, so the toolbar is back in its plain state behind the new
			// fragment.
			DeselectAllNotes();
		}

		void ReadInvitationNote()
		{
			// Passes the tapped note as JSON with the read action.
			string invitationNote = JsonConvert.SerializeObject(invitationNoteSelected);
			Bundle bundle = new Bundle();
			bundle.PutString(NoteInfoFragment.KEY_INVITATION_NOTE, invitationNote);
			bundle.PutString(NoteInfoFragment.KEY_INVITATION_NOTE_ACTION, NoteInfoFragment.ACTION_READ_NOTE);
			myInvitationNotesContext.noteInfoFragment = new NoteInfoFragment();
			myInvitationNotesContext.noteInfoFragment.Arguments = bundle;

			Activity
			   .SupportFragmentManager
			   .BeginTransaction()
			   .Replace(Resource.Id.supportFragmentContent, myInvitationNotesContext.noteInfoFragment)
			   .AddToBackStack("NoteInfoFragment")
			   .Commit();
		}

		void UpdateInvitationNote(object sender, System.EventArgs e)
		{
			// Takes the first selected note, which is the only one because the edit button appears
			// only when exactly one note is selected.
			string invitationNote = JsonConvert.SerializeObject(invitationNotesAdapter.GetSelectedItems()[0]);
			Bundle bundle = new Bundle();
			bundle.PutString(NoteInfoFragment.KEY_INVITATION_NOTE, invitationNote);
			bundle.PutString(NoteInfoFragment.KEY_INVITATION_NOTE_ACTION, NoteInfoFragment.ACTION_UPDATE_NOTE);
			myInvitationNotesContext.noteInfoFragment = new NoteInfoFragment();
			myInvitationNotesContext.noteInfoFragment.Arguments = bundle;

			Activity
			   .SupportFragmentManager
			   .BeginTransaction()
			   .Replace(Resource.Id.supportFragmentContent, myInvitationNotesContext.noteInfoFragment)
			   .AddToBackStack("NoteInfoFragment")
			   .Commit();

			// The selection is cleared after the fragment transaction is committed, so the toolbar
			// returns to its plain state.
			DeselectAllNotes();
		}
	}
}
