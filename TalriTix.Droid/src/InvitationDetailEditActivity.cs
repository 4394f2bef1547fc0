/*
 * Shows the contacts invited to one detail of an invitation and lets the user select some of them
 * and revoke their invitations, either for this code or for all codes of the invitation. The
 * caller passes the whole invitation as JSON plus the detail key. OnCreate restores the invitation
 * and builds the views, and LoadViews finds the detail and rebuilds the list. Row clicks switch
 * the toolbar between its normal and selection forms, and a confirmed delete runs on a worker
 * thread before reloading from the server's answer. The current invitation is handed back as JSON
 * on back press.
 */
namespace TalriTix.Droid
{
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using Android.App;
	using Android.Content;
	using Android.Content.PM;
	using Android.Graphics;
	using Android.OS;
	using Android.Runtime;
	using Android.Support.V4.Content;
	using Android.Support.V4.Widget;
	using Android.Support.V7.Widget;
	using Android.Views;
	using Android.Widget;
	using Newtonsoft.Json;
	using TalriTix.Core;
	using XamSvg;

	[Activity(Label = "TalriTix",
		Icon = "@drawable/ic_launcher",
		Theme = "@style/CustomAppTheme",
		ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]

	internal class InvitationDetailEditActivity : MasterActivity
	{
		/// <summary>
		/// Set to this in OnCreate and used as the Context for the list adapter and its layout
		/// manager.
		/// </summary>
		public InvitationDetailEditActivity invitationDetailEditActivity_self;

		private Invitation invitationSelected;
		private string invitationDetailId;
		private InvitationDetail invitationDetailObject;

		private SwipeRefreshLayout swipeToRefreshView;

		private List<GeneralItem> selectedGeneralContacts = new List<GeneralItem>();
		private List<GeneralItem> myGeneralContactsList = new List<GeneralItem>();

		public MasterActivity myActivity;

		/// <summary>
		/// These static fields are shared by every instance, so each OnCreate overwrites them with
		/// the views of the newest activity.
		/// </summary>
		static View emptyView;
		static TextView textViewEmptyMessage;
		static TextView textViewEmptyIcon;
		static TextView textViewLabelSection1;

		View editInvitedContacts;
		RecyclerView recyclerViewEditContacts;
		GeneralItemAdapter generalAdapterEditContact;

		/// <summary>
		/// Puts the whole invitation into the extras as JSON under the same key that OnCreate reads
		/// and OnBackPressed writes back, and starts the activity with request code 1 so the caller
		/// can pick up the result.
		/// </summary>
		public static void SetAndStartActivity(
			Activity myActivity, Invitation invitationObject, string invitationDetailKey)
		{
			Bundle extras = new Bundle();

			string keyInvitatioInfoObject_json
				= JsonConvert.SerializeObject(invitationObject);

			extras.PutString("keyInvitatioInfoObject", keyInvitatioInfoObject_json);
			extras.PutString("KeyInvitationId", invitationDetailKey);

			var intent = new Intent(myActivity, typeof(InvitationDetailEditActivity));
			intent.PutExtras(extras);

			myActivity.StartActivityForResult(intent, 1);
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			invitationDetailEditActivity_self = this;
			myActivity = this;

			sceneView.SetDrawerLockMode(DrawerLayout.LockModeLockedClosed);

			var keyInvitatioInfoObject_json = Intent.GetStringExtra("keyInvitatioInfoObject");
			// Depends on the extras written by SetAndStartActivity; this copy of the invitation is
			// replaced after a successful delete or when a result arrives.
			invitationSelected = (Invitation)JsonConvert.DeserializeObject(keyInvitatioInfoObject_json, typeof(Invitation));

			invitationDetailId = Intent.GetStringExtra("KeyInvitationId");

			editInvitedContacts = LayoutInflater.Inflate(Resource.Layout.inflater_invitation_detail_edit_invited_contact, null);

			contentFrame.AddView(editInvitedContacts);

			base.FindViewById<LinearLayout>(Resource.Id.linearLayoutSpacer).SetBackgroundColor(Resources.GetColor(Resource.Color.white));

			emptyView = base.FindViewById<RelativeLayout>(Resource.Id.emptyView);
			textViewEmptyMessage = base.FindViewById<TextView>(Resource.Id.textViewEmptyMessage);

			StylesManager.Instance.Set02_Body1(textViewEmptyMessage);

			textViewEmptyIcon = base.FindViewById<TextView>(Resource.Id.textViewEmptyIcon);
			StylesManager.Instance.SetAppGrayIcon_Headline(textViewEmptyIcon);

			swipeToRefreshView = base.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeToRefreshView);
			// The layout contains a refresh container, but pull-to-refresh is turned off here.
			swipeToRefreshView.Enabled = false;

			RecyclerView.ItemDecoration itemDecoration
				= new DividerItemDecoration(ContextCompat.GetDrawable(myActivity, Resource.Color.separator_line));

			recyclerViewEditContacts = base.FindViewById<RecyclerView>(Resource.Id.recyclerViewinvitationDetailEdit);
			recyclerViewEditContacts.AddItemDecoration(itemDecoration);

			textViewLabelSection1 = base.FindViewById<TextView>(Resource.Id.textViewLabelSection1);
			textViewLabelSection1.Text = InvitationString.LabelInvitedContacts;

			var iconBitmap = SvgFactory.GetBitmap(
				Resources,
				Resource.Drawable.svg_add,
				30,
				30);

			GetFloatingActionButton().SetImageBitmap(iconBitmap);
			// Removing the handler before adding it keeps exactly one onClickFab subscription on
			// the button.
			GetFloatingActionButton().Click -= onClickFab;
			GetFloatingActionButton().Click += onClickFab;

			GetFloatingActionButton().Show();

			// The toolbar is set before LoadViews, while the adapter is still null;
			// DeselectAllContacts copes with that, since its loop is empty and it checks for null
			// before notifying.
			SetGeneralToolbar();
			LoadViews();
		}

		/// <summary>
		/// Always returns Result.Ok with the current invitation, including any changes made by
		/// deletions, and skips the base back handling.
		/// </summary>
		public override void OnBackPressed()
		{
			Bundle extras = new Bundle();
			string keyInvitatioInfoObject_json = JsonConvert.SerializeObject(invitationSelected);

			extras.PutString("keyInvitatioInfoObject", keyInvitatioInfoObject_json);
			var resultIntent = new Intent();
			resultIntent.PutExtras(extras);

			this.SetResult(Result.Ok, resultIntent);

			this.Finish();
		}

		/// <summary>
		/// Needs invitationSelected to contain a detail whose key equals invitationDetailId,
		/// because the result of Find is used without a check.
		/// </summary>
		private void LoadViews()
		{
			// invitationDetailObject
			invitationDetailObject = invitationSelected.invitationDetails.Find(
				(invitationDetail) => { return invitationDetail.invitationDetailKey == this.invitationDetailId; });

			// Rebuilding the list hides the empty view, and the else branch shows it again when no
			// contacts remain.
			LoadInvitedContactEditList();
			if (invitationDetailObject.invitedContacts.Count > 0)
			{
				// The remove handler is only attached when there are rows to select.
				generalAdapterEditContact.ItemClick -= HandleSelectContactRow_ForRemove;
				generalAdapterEditContact.ItemClick += HandleSelectContactRow_ForRemove;
			}
			else
			{
				emptyView.Visibility = ViewStates.Visible;
				textViewEmptyMessage.Text
					= InvitationString.LabelNobodyhasbeeninvited;

				textViewEmptyIcon.Text
					= "1";
			}
		}

		/// <summary>
		/// Each call makes a new adapter, so any selection marks held by the old adapter are
		/// dropped along with it.
		/// </summary>
		private void LoadInvitedContactEditList()
		{
			List<GeneralItem> generalItemListToAdd =
				GeneralItem.ConvertList_Contact_To_GeneralItem(invitationDetailObject.invitedContacts);

			generalAdapterEditContact = new GeneralItemAdapter(invitationDetailEditActivity_self, generalItemListToAdd);

			LinearLayoutManager layoutManager = new LinearLayoutManager(this.invitationDetailEditActivity_self);

			recyclerViewEditContacts.SetLayoutManager(layoutManager);
			recyclerViewEditContacts.SetAdapter(generalAdapterEditContact);
			recyclerViewEditContacts.NestedScrollingEnabled = false;

			emptyView.Visibility = ViewStates.Gone;
		}

		void onClickFab(object sender, EventArgs e)
		{
			InvitationDetailEditAddContactActivity.SetAndStartActivity(
				myActivity,
				invitationSelected,
				invitationDetailId);
		}

		#region [ Delete functionality ]

		/// <summary>
		/// Toggles a row and mirrors the change in selectedGeneralContacts. The size of that list
		/// then picks the toolbar. For example, selecting two rows shows a count of 2 with a delete
		/// action, and deselecting both returns to the normal toolbar.
		/// </summary>
		void HandleSelectContactRow_ForRemove(object sender, int position)
		{
			GeneralItem item = generalAdapterEditContact.GetItem(position);
			generalAdapterEditContact.ChangeItemState(position);

			if (selectedGeneralContacts.Contains(item))
				selectedGeneralContacts.Remove(item);
			else
				selectedGeneralContacts.Add(item);

			if (selectedGeneralContacts.Count == 0)
				SetGeneralToolbar();
			else
				SetActionsInToolbar();
		}

		/// <summary>
		/// The toolbar is cleared first, so the count label is rebuilt on every toggle. Both left
		/// buttons cancel the selection through SetGeneralToolbar.
		/// </summary>
		private void SetActionsInToolbar()
		{
			ClearMasterToolbar();

			// Set Style in left buttons
			LeftButtons.Add(new NavigationBarButton(Convert.ToChar("I"), (sender, e) =>
			{
				SetGeneralToolbar();
			}, myActivity));

			LeftButtons.Add(new NavigationBarButton(
				selectedGeneralContacts.Count.ToString() + "   ", (sender, e) => { SetGeneralToolbar(); }, myActivity));

			RightButtons.Add(new NavigationBarButton(Convert.ToChar("\uE036"), HandleDeleteContacts_ShowDialog, myActivity));
		}

		/// <summary>
		/// Resets the selection in both the adapter and the list. It runs on resume and after a
		/// delete, so any selection is lost at those points.
		/// </summary>
		private void SetGeneralToolbar()
		{
			ClearMasterToolbar();
			DeselectAllContacts();
			selectedGeneralContacts.Clear();
			TitleIcon = "\uE062";
			
			ZALLENEXTitle = InvitationString.LabelEditContact;
			LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, this));
		}

		/// <summary>
		/// Clears IsSelected on each selected item by looking it up by key in the adapter. A
		/// NullReferenceException, for example when the adapter does not exist yet, is caught and
		/// ignored, and in that case the list is not replaced.
		/// </summary>
		public void DeselectAllContacts()
		{
			try
			{
				for (int i = 0; i < selectedGeneralContacts.Count; i++)
				{
					generalAdapterEditContact.GetItemByKey(selectedGeneralContacts[i].ItemKey).IsSelected = false;
				}
				selectedGeneralContacts = new List<GeneralItem>();
			}
			catch (NullReferenceException)
			{
			}

			if (generalAdapterEditContact != null)
				generalAdapterEditContact.NotifyDataSetChanged();
		}

		void HandleDeleteContacts_ShowDialog(object sender, EventArgs eventArgs)
		{
			Button buttonDeleteAlternative1 = null;
			Button buttonDeleteAlternative2 = null;
			string title = null;
			string message = null;

			// The wording follows the number of selected contacts. This action only appears in the
			// toolbar while at least one contact is selected.
			if (selectedGeneralContacts.Count == 1)
			{
				title = InvitationString.LabelRemoveSelected_One;
				message = InvitationString.LabelRevokeSelectedContactInvitationsFrom_One;
			}
			else if (selectedGeneralContacts.Count > 1)
			{
				title = InvitationString.LabelRemoveSelected_Many;
				message = InvitationString.LabelRevokeSelectedContactInvitationFrom_Many;
			}

			AlertDialog alertDialog = CustomDialog.ShowDialogWith2ButtonsAndCancel(
				myActivity, title, message, out buttonDeleteAlternative1, out buttonDeleteAlternative2);

			// The first choice revokes the contacts for this detail key (mode 0), and the second
			// revokes them for the parent invitation key across all codes (mode 1).
			buttonDeleteAlternative1.Text = InvitationString.LabelThisCode;
			buttonDeleteAlternative2.Text = InvitationString.LabelAllCodes;
			alertDialog.Show();

			buttonDeleteAlternative1.Click += delegate (object s, EventArgs e)
			{
				ExecuteDeleteContacts(invitationDetailObject.invitationDetailKey, 0);
				alertDialog.Dismiss();
			};

			buttonDeleteAlternative2.Click += delegate (object s, EventArgs e)
			{
				ExecuteDeleteContacts(invitationSelected.invitationKey, 1);
				alertDialog.Dismiss();
			};
		}

		/// <summary>
		/// Does nothing and shows no message when there is no network. Otherwise it shows a
		/// progress dialog and calls the data layer on a new thread. The mode picks the call: 0
		/// deletes by detail and any other value deletes by invitation.
		/// </summary>
		private void ExecuteDeleteContacts(string parentOrDetailKey, int allorThisCode)
		{
			if (UtilitiesHelper.CheckForNetwork(myActivity))
			{
				ProgressDialog progressDialog = CustomDialog.ShowProgressDialog(myActivity, GeneralString.LabelPleaseWait);

				new Thread(new ThreadStart(() =>
				{
					// The contacts to delete come from the adapter's selected items, not from
					// selectedGeneralContacts.
					List<Contact> selectedContactList = GeneralItem.ConvertList_GeneralItem_To_Contact(generalAdapterEditContact.GetSelectedItems());

					Tuple<Response<Invitation>, bool> deleteResult
						= allorThisCode == 0
						? InvitationDA.DeleteInvitationDetailContactBatch(parentOrDetailKey, selectedContactList)
						: InvitationDA.DeleteInvitationContactBatch(parentOrDetailKey, selectedContactList);

					Response<Invitation> responseInvitationObject = deleteResult.Item1;
					// Item2 reports a partial failure. Its toast can appear together with the
					// success toast, because the status is checked on its own.
					bool thereIsAnError = deleteResult.Item2;

					myActivity.RunOnUiThread(() =>
					{
						if (thereIsAnError)
						{
							Toast.MakeText(myActivity, InvitationString.LabelFailedToDeleteAllContactsSelected, ToastLength.Long).Show();
						}
						if (responseInvitationObject.Status == StatusCode.Successful)
						{
							Toast.MakeText(myActivity, GeneralString.ResponseMessageSuccess, ToastLength.Long).Show();
							// On success the server's invitation replaces the local copy and the
							// list is rebuilt from it.
							invitationSelected = responseInvitationObject.ResponseObject;
							LoadViews();
						}
						else
						{
							Toast.MakeText(myActivity, responseInvitationObject.Status.ToString() + responseInvitationObject.Message, ToastLength.Long).Show();
						}

						SetGeneralToolbar();

						progressDialog.Hide();
						SetGeneralToolbar();
					});
				})).Start();
			}
		}

		#endregion

		/// <summary>
		/// Returning to this screen, for example from the add-contact screen, resets the toolbar
		/// and drops any selection.
		/// </summary>
		protected override void OnResume()
		{
			base.OnResume();
			SetGeneralToolbar();
		}

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent myResultIntent)
        {
            /* In some cases when we applied this method the access to the extras from Bundle was NULL, 
             * it means this method was a signal to refresh layouts but not for change the data 
             *  */

            if (requestCode == 1)
            {
                // Only a non-empty JSON extra replaces the invitation and reloads. Otherwise the
                // current data is kept.
                var keyInvitatioInfoObject_json = myResultIntent.GetStringExtra("keyInvitatioInfoObject");

                if (!string.IsNullOrEmpty(keyInvitatioInfoObject_json))
                {
                    invitationSelected = (Invitation)JsonConvert.DeserializeObject(keyInvitatioInfoObject_json, typeof(Invitation));
                    LoadViews();
                }
            }
        }
    }
}
