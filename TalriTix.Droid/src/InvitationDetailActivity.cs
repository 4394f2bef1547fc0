/*
 * Shows one invitation detail of an invitation: its invited and updated dates, its code name, a
 * colored status button with a dropdown, and a list of invited contacts with call, SMS and email
 * actions. SetAndStartActivity packs the invitation and the full status list as JSON into intent
 * extras, and OnCreate reads them back, binds the views and calls LoadViews. LoadViews picks the
 * detail by key, fills the views, rebuilds the status manager and contact adapter, and is called
 * again whenever the invitation is replaced. The invitation is replaced from a result JSON in
 * OnActivityResult or, if that is absent, by a background refetch in RePopulate. A receiver
 * registered in OnCreate and unregistered in OnDestroy swaps an updated contact into the shown
 * list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using TalriTix.Core;
using TalriTix.Core.ViewModels.Global;
using TalriTix.Droid.Managers;

namespace TalriTix.Droid
{
    /// <summary>
    /// Declaring screen size and orientation changes means a rotation does not recreate the
    /// activity, so OnCreate, the receiver registration and the LoadViews call do not run again.
    /// </summary>
    [Activity(Label = "InvitationDetailInfoActivity", Icon = "@drawable/ic_launcher", Theme = "@style/CustomAppTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class InvitationDetailActivity : MasterActivity
    {

        /// <summary>
        /// Reference used by callbacks and the background thread; OnDestroy sets it to null, so the
        /// null-conditional call in RePopulate skips UI work once the activity is gone.
        /// </summary>
        private InvitationDetailActivity invitationDetailActivity_self;

        private RecyclerView recyclerViewContacts;

        private ContactWhitActionAdapter generalAdapterContact;

        /// <summary>
        /// SystemClock.ElapsedRealtime value, in milliseconds, of the last row click HandleRowClick
        /// accepted; starting at 0 lets the first click through.
        /// </summary>
        private long myLastClickTime;

        TextView textViewInvitedOnInfo;
        TextView textViewInvitedOnValue;
        TextView textViewUpdatedOnInfo;
        TextView textViewUpdatedOnValue;
        TextView textViewIconInvitedOn;
        TextView textViewIconUpdatedOn;
        TextView textViewStatusCodeName;
        Button spinnerButton;
        LinearLayout linearLayoutItemSecondLine;
        TextView tvTitleDetails;
        TextView tvTitleInvitedContacts;
        TextView tvTitleInvitedContactsEditIcon;
        View invitationDetailInfo;
        LinearLayout linearLayoutAllRow;

        /// <summary>
        /// Every status deserialized from the intent; UpdateStatus looks names up here and the
        /// spinner manager receives it.
        /// </summary>
        List<InvitationStatus> listStatus;
        public Invitation invitationSelected;
        /// <summary>
        /// Key of the entry in invitationSelected.invitationDetails that this screen shows;
        /// LoadViews searches by it on every reload.
        /// </summary>
        private String invitationDetailId;
        private String projectId;
        /// <summary>
        /// Detail chosen by the last LoadViews; Update edits its invitedContacts list in place.
        /// </summary>
        private InvitationDetail invitationDetailObject;
        private InvitationSpinnerManager invitationSpinnerManager;
        public Contact updatedContact;
        public BroadCastReceiverUpdateContact receiver;


        /// <summary>
        /// The extra keys written here must match those read in OnCreate character for character,
        /// including "keyInvitatioInfoObject", which OnActivityResult also reads. The shared menu
        /// flag is cleared first because OnBackPressed only closes the activity while that flag is
        /// false.
        /// </summary>
        public static void SetAndStartActivity(Android.App.Activity context , Invitation invitationSelected, string invitationDetailKey, string projectId, List<InvitationStatus> invitationAllStatusList)
        {
            MainMenu.Instance.menuOpen = false;
            Bundle invitationInfoBundle = new Bundle();


            string invitationSelectedString = JsonConvert.SerializeObject(invitationSelected);
            invitationInfoBundle.PutString("keyInvitatioInfoObject", invitationSelectedString);       
            invitationInfoBundle.PutString("KeyInvitationId", invitationDetailKey);
            string invitationAllStatusListString = JsonConvert.SerializeObject(invitationAllStatusList);
            invitationInfoBundle.PutString("keyInvitationAllStatusListJson", invitationAllStatusListString);
            invitationInfoBundle.PutString(ZALLENEXGlobal.ProjectId, projectId);
            Intent invitationDetailInfo = new Intent(context, typeof(InvitationDetailActivity));
            invitationDetailInfo.PutExtras(invitationInfoBundle);
            context.StartActivity(invitationDetailInfo);
        }




        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            invitationDetailActivity_self = this;

            string invitationSelectedString = this.Intent.GetStringExtra("keyInvitatioInfoObject");
            invitationSelected = JsonConvert.DeserializeObject<Invitation>(invitationSelectedString);

            //Broadcast

            receiver = new BroadCastReceiverUpdateContact(this);

            // Matches broadcasts with the action "updatedContact"; the receiver holds this
            // activity so OnReceive can call Update, and the registration must be paired with
            // UnregisterReceiver in OnDestroy.
            var intentFilter = new IntentFilter("updatedContact");

            invitationDetailActivity_self.RegisterReceiver(receiver, intentFilter);

            projectId = this.Intent.GetStringExtra(ZALLENEXGlobal.ProjectId);
            invitationDetailId = this.Intent.GetStringExtra("KeyInvitationId");

            HideFloatingButton(invitationDetailActivity_self);

            String invitationAllStatusListString = this.Intent.GetStringExtra("keyInvitationAllStatusListJson");
            listStatus = JsonConvert.DeserializeObject<List<InvitationStatus>>(invitationAllStatusListString);

            // The layout is added to the base class's content frame, so every FindViewById below
            // must run after AddView to find views inside it.
            invitationDetailInfo = this.LayoutInflater.Inflate(Resource.Layout.invitation_detail_info, null);
            contentFrame.AddView(invitationDetailInfo);

            TitleIcon = "\uE062";
            ZALLENEXTitle = InvitationString.LabelInvitationDetail;

            LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, this));

            textViewInvitedOnInfo = FindViewById<TextView>(Resource.Id.textViewInvitedOnInfo);
            textViewInvitedOnValue = FindViewById<TextView>(Resource.Id.textViewInvitedOnValue);

            textViewUpdatedOnInfo = FindViewById<TextView>(Resource.Id.textViewUpdatedOnInfo);
            textViewUpdatedOnValue= FindViewById<TextView>(Resource.Id.textViewUpdatedOnValue);

            textViewIconInvitedOn = FindViewById<TextView>(Resource.Id.textViewIconInvitedOn);
            textViewIconUpdatedOn = FindViewById<TextView>(Resource.Id.textViewIconUpdatedOn);

            textViewStatusCodeName = FindViewById<TextView>(Resource.Id.textViewStatusCodeName);

            spinnerButton = FindViewById<Button>(Resource.Id.spinnerButton);
            linearLayoutItemSecondLine = FindViewById<LinearLayout>(Resource.Id.linearLayoutItemSecondLine);

            StylesManager.Instance.Set01_Subheadline(spinnerButton);

            recyclerViewContacts = FindViewById<RecyclerView>(Resource.Id.contactRecyclerView);
            linearLayoutAllRow = FindViewById<LinearLayout>(Resource.Id.linearLayoutAllRow);

            tvTitleDetails = FindViewById<TextView>(Resource.Id.textViewNameInfoValue);
            tvTitleInvitedContacts = FindViewById<TextView>(Resource.Id.textViewInvitedContacts);
            tvTitleInvitedContactsEditIcon = FindViewById<TextView>(Resource.Id.textViewPencilButton);

            StylesManager.Instance.SetAppOrangeIcon_Headline(tvTitleInvitedContactsEditIcon);

            StylesManager.Instance.SetAppGrayIcon_Headline(textViewIconInvitedOn);

            StylesManager.Instance.SetAppGrayIcon_Headline(textViewIconUpdatedOn);

            textViewIconInvitedOn.Text = "\uE05F";

            textViewIconUpdatedOn.Text = "\uE05F";

            textViewInvitedOnInfo.Text = InvitationString.LabelInvitedOn;
            textViewUpdatedOnInfo.Text = InvitationString.LabelUpdatedOn;
            tvTitleInvitedContacts.Text = InvitationString.LabelInvitedContacts;


            StylesManager.Instance.Set02_Body1(textViewInvitedOnInfo);
            StylesManager.Instance.Set02_Body1(textViewUpdatedOnInfo);
            StylesManager.Instance.Set01_Subheadline(textViewStatusCodeName);
            StylesManager.Instance.Set01_Body2Menu(tvTitleDetails);
            StylesManager.Instance.Set01_Body2Menu(tvTitleInvitedContacts);

            StylesManager.Instance.Set01_Subheadline(textViewInvitedOnValue);
            StylesManager.Instance.Set01_Subheadline(textViewUpdatedOnValue);

            tvTitleDetails.Text = InvitationString.LabelDetails;

            tvTitleInvitedContactsEditIcon.Text = "\uE03A";

            // Opens the edit screen for the same invitation and detail key.
            tvTitleInvitedContactsEditIcon.Click += delegate (object sender, EventArgs e)
            {
                 InvitationDetailEditActivity.SetAndStartActivity(invitationDetailActivity_self, invitationSelected, invitationDetailId);
            };

            myLastClickTime = 0;

            // Must run last, after every view field above is assigned, because it writes to them.
            LoadViews();
        }


        /// <summary>
        /// Only acts when a network is available; otherwise it returns without any message. The
        /// fetch runs on a new thread and its result is applied on the UI thread: success replaces
        /// invitationSelected and reloads the views, while each failure status shows a toast. The
        /// progress dialog is hidden after every status.
        /// </summary>
        private void RePopulate(string invitationSelectedKey)
        {
            ProgressDialog progressDialog;
            if (UtilitiesHelper.CheckForNetwork(invitationDetailActivity_self))
            {
                progressDialog = CustomDialog.ShowProgressDialog(invitationDetailActivity_self, GeneralString.LabelPleaseWait);
                new Thread(new ThreadStart(() =>
               {
                   var invitationResponse = InvitationDA.GetOneInvitation(invitationSelectedKey);
                   // If OnDestroy has already run, the self reference is null and nothing runs on
                   // the UI thread, including hiding the dialog.
                   invitationDetailActivity_self?.RunOnUiThread(() =>
                   {
                       switch (invitationResponse.Status)
                       {
                           case StatusCode.Successful:
                               {
                                   this.invitationSelected = invitationResponse.ResponseObject;
                                   LoadViews();
                               }
                               break;
                           case StatusCode.SerializationError:
                               {
                                   Toast.MakeText(invitationDetailActivity_self, GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
                               }
                               break;
                           case StatusCode.NetworkError:
                               {
                                   Toast.MakeText(invitationDetailActivity_self, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                               }
                               break;
                           // A passport key error also sends the user to the login screen after
                           // the toast.
                           case StatusCode.PassportKeyError:
                               {
                                   Toast.MakeText(invitationDetailActivity_self, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                                   LoginActivity.GoToLogin(invitationDetailActivity_self);

                               }
                               break;
                           case StatusCode.AuthorizationError:
                               Toast.MakeText(invitationDetailActivity_self, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                               break;
                           case StatusCode.ClientError:
                               Toast.MakeText(invitationDetailActivity_self, GeneralString.LabelClientError, ToastLength.Long).Show();
                               break;
                           // Statuses not listed above show the server's message when an error
                           // object came back, otherwise the status name followed by the generic
                           // error label.
                           default:
                               {
                                   if (invitationResponse.ErrorResponseObject != null)
                                   {
                                       Toast.MakeText(invitationDetailActivity_self, invitationResponse.ErrorResponseObject.message, ToastLength.Long).Show();
                                   }
                                   else
                                   {
                                       Toast.MakeText(invitationDetailActivity_self, invitationResponse.Status.ToString() + " " + GeneralString.LabelError, ToastLength.Long).Show();

                                   }
                               }
                               break;
                       }
                       progressDialog.Hide();
                   });
               })).Start();
            }
        }

        /// <summary>
        /// Precondition: invitationDetails must contain an entry with invitationDetailId, and its
        /// InvitedOn and UpdatedOn must have values, because the lines below dereference them
        /// without checks. Dates use a two-digit month, two-digit day and four-digit year, joined
        /// by hyphens.
        /// </summary>
        public void LoadViews()
        {
            invitationDetailObject = invitationSelected.invitationDetails.Find(invitationDetail => invitationDetail.invitationDetailKey == invitationDetailId);

            textViewInvitedOnValue.Text = invitationDetailObject.InvitedOn.Value.ToString("MM-dd-yyyy");

            textViewUpdatedOnValue.Text = invitationDetailObject.UpdatedOn.Value.ToString("MM-dd-yyyy");

            textViewStatusCodeName.Text = invitationDetailObject.code.GetCodeName();

            // The edit icon is hidden when the company's smartInsight is not false; nothing here
            // makes it visible again, so it stays hidden across reloads.
            if(invitationSelected.location !=null &&invitationSelected.location.companyInformation !=null)
            {
                if(invitationSelected.location.companyInformation.smartInsight != false)
                {
                    tvTitleInvitedContactsEditIcon.Visibility = ViewStates.Gone; 
                }
            }

            spinnerButton.Text = invitationDetailObject.invitationStatus.name;

            // A fresh manager is built on every load so it carries the current detail key, status
            // enable flag and code key.
            invitationSpinnerManager = new InvitationSpinnerManager(invitationDetailActivity_self, invitationDetailObject.invitationDetailKey, invitationDetailObject.invitationStatus.InvitationStatusEnable, listStatus, projectId, invitationDetailObject.code.codeKey);

            // Removing before adding keeps exactly one ClickStatus handler, even though LoadViews
            // can run several times on the same button.
            spinnerButton.Click -= ClickStatus;
            spinnerButton.Click += ClickStatus;

            invitationSpinnerManager.SetBackgroundInvitationStatus(linearLayoutItemSecondLine, spinnerButton, invitationDetailObject.invitationStatus.invitationStatusKey);

            LoadInvitedContactList();
        }

        /// <summary>
        /// Builds a new adapter over the current detail's invitedContacts on every load; nested
        /// scrolling is off so the list scrolls with its enclosing layout rather than on its own.
        /// </summary>
        private void LoadInvitedContactList()
        {
            generalAdapterContact = new ContactWhitActionAdapter(invitationDetailActivity_self, invitationDetailObject.invitedContacts);
            LinearLayoutManager linearLayoutManager = new LinearLayoutManager(invitationDetailActivity_self);
            recyclerViewContacts.SetLayoutManager(linearLayoutManager);
            recyclerViewContacts.SetAdapter(generalAdapterContact);
            recyclerViewContacts.NestedScrollingEnabled = false;
            ItemHandler();
        }

        /// <summary>
        /// Recolors the status area and sets the button text to the matching status name; statusKey
        /// must exist in listStatus, since a failed Find yields null. The new invitation is stored,
        /// but LoadViews is not called, so the dates and contact list keep their old values until
        /// the next reload.
        /// </summary>
        public void UpdateStatus(string statusKey, Invitation invitation)
        {
            invitationSpinnerManager.SetBackgroundInvitationStatus(linearLayoutItemSecondLine, spinnerButton, statusKey);

            spinnerButton.Text = listStatus.Find(u => statusKey == u.invitationStatusKey).name;

            this.invitationSelected = invitation;
        }


        /// <summary>
        /// Opens the status dropdown anchored to the button.
        /// </summary>
        private void ClickStatus(object sender, EventArgs e)
        {
            invitationSpinnerManager.DropDownSpinner(spinnerButton);
        }



        // The View and Menu handling area!!!
        // The method that inflates the menu on the action bar
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.actions_search_sync, menu);

            // The search item is hidden, yet its action view still gets its hint and
            // customization.
            var searchItem = menu.FindItem(Resource.Id.action_search);
            searchItem.SetTitle(GeneralString.LabelSearchToolbarTitle);
            searchItem.SetVisible(false);

            var searchView = (Android.Support.V7.Widget.SearchView)menu.FindItem(Resource.Id.action_search).ActionView;
            searchView.QueryHint = GeneralString.LabelSearch;

            UtilitiesHelper.CustomizeFilterView(searchView);

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            return base.OnOptionsItemSelected(item);
        }

        // Yes, again the back button has to be defined
        public override void OnBackPressed()
        {
            // With the drawer closed, a fragment back stack deeper than one is popped first;
            // otherwise the activity finishes, and when it is the task root the dashboard is
            // started so the user lands there.
            if (MainMenu.Instance.menuOpen == false)
            {
                if (SupportFragmentManager.BackStackEntryCount > 1)
                {
                    base.OnBackPressed();
                }
                else
                {
                    if (IsTaskRoot)
                    {
                        Finish();
                        DashboardActivity.SetAndStartActivity(this);
                    }
                    else
                    {
                        Finish();
                    }
                }
            }
            else
            {
                // With the drawer open, Back only closes it.
                base.sceneView.CloseDrawer((int)GravityFlags.Start);
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent myResultIntent)
        {

            // Only request code 1 with an OK result is handled: a returned invitation JSON is used
            // directly, and without one the invitation is refetched from the server by its key.
            // Other results are ignored.
            if (requestCode == 1 && resultCode == Result.Ok)
            {

                var invitationKeySelectedString = myResultIntent.GetStringExtra("keyInvitatioInfoObject");
                if (invitationKeySelectedString != null)
                {
                    this.invitationSelected = JsonConvert.DeserializeObject<Invitation>(invitationKeySelectedString);
                    LoadViews();
                }
                else if(this.invitationSelected !=null)
                {
                    RePopulate(invitationSelected.invitationKey);
                }

            }
        }





        /// <summary>
        /// Each of the four adapter events is detached then attached so repeated loads never stack
        /// duplicate handlers: a plain row click opens the contact, the first action calls, the
        /// second sends an SMS and the third sends an email.
        /// </summary>
        private void ItemHandler()
        {
            generalAdapterContact.ItemClick -= HandleRowClick;
            generalAdapterContact.ItemClick += HandleRowClick;

            generalAdapterContact.ItemClickThird -= HandleThirdRowClick;
            generalAdapterContact.ItemClickThird += HandleThirdRowClick;

            generalAdapterContact.ItemClickFirst -= HandleFirstRowClick;
            generalAdapterContact.ItemClickFirst += HandleFirstRowClick;

            generalAdapterContact.ItemClickSecond -= HandleSecondRowClick;
            generalAdapterContact.ItemClickSecond += HandleSecondRowClick;
        }

        public void HandleRowClick(object sender, int position)
        {

            // Debounce: a click within 1000 ms of the last accepted one is dropped. For example,
            // with the last click at 5000, a click at 5600 gives 600 and is ignored, while one at
            // 6200 gives 1200, is accepted and sets the time to 6200. Only this handler is
            // debounced.
            if (SystemClock.ElapsedRealtime() - myLastClickTime < 1000)
            {
                return;
            }
            myLastClickTime = SystemClock.ElapsedRealtime();


            Contact invitedContact = generalAdapterContact.GetItem(position);

            ContactInfoActivity.SetAndStartActivity(this, invitedContact.contactKey, false);
        }

        public void HandleThirdRowClick(object sender, int position)
        {
            Contact invitedContact = generalAdapterContact.GetItem(position);
            UtilitiesHelper.SendEmail(this, invitedContact.email);
        }

        /// <summary>
        /// Prefers the mobile number, falls back to the landline, and does nothing if both are null
        /// or empty.
        /// </summary>
        public void HandleFirstRowClick(object sender, int position)
        {
            Contact invitedContact = generalAdapterContact.GetItem(position);
            if (!string.IsNullOrEmpty(invitedContact.mobile))
            {
                UtilitiesHelper.MakeACall(this, invitedContact.mobile);
            }
            else if (!string.IsNullOrEmpty(invitedContact.phone))
            {
                UtilitiesHelper.MakeACall(this, invitedContact.phone);
            }
        }

        public void HandleSecondRowClick(object sender, int position)
        {
            Contact invitedContact = generalAdapterContact.GetItem(position);
            UtilitiesHelper.SendSMS(this, invitedContact.mobile);
        }



        /// <summary>
        /// Finds the shown contact with the same contactKey and replaces it at the same index, so
        /// the row order is kept; FindIndex gives -1 for an unknown contact, and then nothing
        /// changes. The adapter is then told to redraw its rows.
        /// </summary>
        public void Update(Contact contact)
        {
            var invitedContactPos = invitationDetailObject.invitedContacts.FindIndex(o => o.contactKey == contact.contactKey);

            if (invitedContactPos >= 0 && invitedContactPos < invitationDetailObject.invitedContacts.Count)
            {
                invitationDetailObject.invitedContacts.RemoveAt(invitedContactPos);
                invitationDetailObject.invitedContacts.Insert(invitedContactPos, contact);
                generalAdapterContact.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Undoes the registration made in OnCreate and clears the self reference so pending
        /// background callbacks skip the UI.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            UnregisterReceiver(receiver);
            invitationDetailActivity_self = null;

        }

        //Broadcast
        [BroadcastReceiver]
        [IntentFilter(new[] { "updatedContact" }, Categories = new[] { "com.taltalin" })]

        public class BroadCastReceiverUpdateContact : BroadcastReceiver
        {
            InvitationDetailActivity invitationDetailActivity;

            // When an instance is created through this constructor, no activity is set, so
            // OnReceive ignores every broadcast.
            public BroadCastReceiverUpdateContact() { }

            public BroadCastReceiverUpdateContact(InvitationDetailActivity myActivity)
            {
                invitationDetailActivity = myActivity;
            }

            // Reads the contact JSON from the "updatedContact" extra, ignores a null or empty
            // value, and otherwise deserializes it and passes it to the activity's Update.
            public override void OnReceive(Context context, Intent intent)
            {


                string updatedContact = intent.GetStringExtra("updatedContact");
                if (!String.IsNullOrEmpty(updatedContact))
                {
                    if (invitationDetailActivity != null)
                    {
                        Contact contact = JsonConvert.DeserializeObject<Contact>(updatedContact);
                        invitationDetailActivity.Update(contact);
                    }
                }
            }
        }

        //End Broadcast

    }
}
