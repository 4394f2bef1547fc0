/*
 * Shows the contacts that can be added to one detail of an invitation, in two lists, and sends the
 * ones the user picks to the server. A caller starts it through SetAndStartActivity with a JSON
 * invitation and a detail key, and OnCreate reads both back and builds the views. LoadViews
 * fetches the two lists by detail key on a worker thread and binds them on the UI thread. Row taps
 * build up a shared selection that switches the toolbar into action mode. Confirming posts the
 * selection for this detail or for the whole invitation, replaces the invitation with the server's
 * copy and reloads. Back returns that invitation to the caller.
 */
namespace TalriTix.Droid
{
    using Android.App;
    using Android.Content;
    using Android.OS;
    using Android.Support.V4.Content;
    using Android.Support.V4.Widget;
    using Android.Support.V7.Widget;
    using Android.Views;
    using Android.Widget;
    using Newtonsoft.Json;
    using TalriTix.Core;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using static Android.Widget.AdapterView;
    using static Android.Widget.ExpandableListView;
    using static TalriTix.Core.ApiConstants;
    using static TalriTix.Core.GeneralItem;

    /// <summary>
    /// ConfigurationChanges covers orientation and screen size, so a rotation does not recreate the
    /// activity and the loaded lists and current selection stay in memory.
    /// </summary>
    [Activity(Label = "TalriTix", Icon = "@drawable/ic_launcher", Theme = "@style/CustomAppTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class InvitationDetailEditAddContactActivity : MasterActivity
    {
        #region "Variables"

        /// <summary>
        /// Items tapped in either list; a second tap on the same item removes it. Its count picks
        /// the toolbar mode and the dialog wording, and its contents are what gets posted.
        /// </summary>
        private List<GeneralItem> selectedGeneralContacts = new List<GeneralItem>();

        // Data object
        public MasterActivity myActivity;
        /// <summary>
        /// Read from the intent, replaced by the server's copy after a successful add, and
        /// serialized back to the caller in OnBackPressed.
        /// </summary>
        private Invitation invitationSelected;        
        /// <summary>
        /// Detail key from the intent; it finds the detail object and is sent with both
        /// contact-list requests.
        /// </summary>
        private string invitationDetailId;
        /// <summary>
        /// Looked up in LoadViews; its key is what the "this code" choice posts to.
        /// </summary>
        private InvitationDetail invitationDetailObject;

        // Empty msg and icons
        private static View emptyView;
        /// <summary>
        /// These views are static, so all instances share them and each OnCreate reassigns them to
        /// its own layout.
        /// </summary>
        private static TextView textViewLabelSection1, textViewLabelSection2, textViewEmptyMessage, textViewEmptyIcon;

        // Add and Remove conatacs
        private View addContacts;
        private RecyclerView recyclerViewAddContacts_PreviouslyRemoved;
        private GeneralItemAdapter generalAdapterAddContact_PreviouslyRemoved;
        /// <summary>
        /// Replaced on every load; DeselectAllContacts tests membership here to know which adapter
        /// holds a selected item.
        /// </summary>
        private List<GeneralItem> myGeneralContactsList_PreviouslyRemoved = new List<GeneralItem>();

        private RecyclerView recyclerViewAddContacts_NotProjectRecipients;
        private GeneralItemAdapter generalAdapterAddContact_NotProjectRecipients;
        private List<GeneralItem> myGeneralContactsList_NotProjectRecipients = new List<GeneralItem>();

        private SwipeRefreshLayout swipeToRefreshView;

        #endregion

        #region "Methods"

        /// <summary>
        /// Packs the invitation as JSON and the detail key under the extra names OnCreate reads,
        /// and starts for a result with request code 1, so the caller gets the invitation that
        /// OnBackPressed returns.
        /// </summary>
        public static void SetAndStartActivity(Activity myActivity, Invitation invitationObject, string invitationDetailKey)
        {
            Bundle bundle = new Bundle();

            string serializedInfoObject = JsonConvert.SerializeObject(invitationObject);
            bundle.PutString("keyInvitatioInfoObject", serializedInfoObject);
            bundle.PutString("KeyInvitationId", invitationDetailKey);

            Intent intent = new Intent(myActivity, typeof(InvitationDetailEditAddContactActivity));
            intent.PutExtras(bundle);
            myActivity.StartActivityForResult(intent, 1);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            myActivity = this;

            // The side drawer is locked closed so it cannot be opened on this screen.
            sceneView.SetDrawerLockMode(DrawerLayout.LockModeLockedClosed);
            
            // The extra names must match those written in SetAndStartActivity.
            this.invitationSelected = (Invitation)JsonConvert.DeserializeObject(Intent.GetStringExtra("keyInvitatioInfoObject"), typeof(Invitation));
            this.invitationDetailId = Intent.GetStringExtra("KeyInvitationId");

            // The screen's layout is inflated into the content frame provided by MasterActivity.
            addContacts = LayoutInflater.Inflate(TalriTix.Droid.Resource.Layout.InvitationDetailEdit_AddContactList, null);
            contentFrame.AddView(addContacts);
            FindViewById<LinearLayout>(TalriTix.Droid.Resource.Id.linearLayout).SetBackgroundColor(Resources.GetColor(TalriTix.Droid.Resource.Color.appLightGrayBack));
            
            emptyView = FindViewById<RelativeLayout>(TalriTix.Droid.Resource.Id.empty_view);            
            textViewEmptyMessage = FindViewById<TextView>(TalriTix.Droid.Resource.Id.textViewEmptyMessage);
            textViewEmptyIcon = FindViewById<TextView>(TalriTix.Droid.Resource.Id.textViewEmptyIcon);
            StylesManager.Instance.Set02_Body1(textViewEmptyMessage);
            textViewEmptyIcon = FindViewById<TextView>(TalriTix.Droid.Resource.Id.textViewEmptyIcon);
            StylesManager.Instance.SetAppGrayIcon_Headline(textViewEmptyIcon);

            // One divider decoration instance is shared by both lists.
            RecyclerView.ItemDecoration myDividerItemDecoration = new DividerItemDecoration(ContextCompat.GetDrawable(myActivity, Resource.Drawable.divider));
            recyclerViewAddContacts_PreviouslyRemoved = FindViewById<RecyclerView>(TalriTix.Droid.Resource.Id.recyclerViewAddContacts_PreviouslyRemoved);
            recyclerViewAddContacts_PreviouslyRemoved.AddItemDecoration(myDividerItemDecoration);
            recyclerViewAddContacts_NotProjectRecipients = FindViewById<RecyclerView>(TalriTix.Droid.Resource.Id.recyclerViewAddContacts_NotProjectRecipients);
            recyclerViewAddContacts_NotProjectRecipients.AddItemDecoration(myDividerItemDecoration);

            textViewLabelSection1 = FindViewById<TextView>(TalriTix.Droid.Resource.Id.textViewLabelSection1);
            textViewLabelSection2 = FindViewById<TextView>(TalriTix.Droid.Resource.Id.textViewLabelSection2);
            textViewLabelSection1.Text = InvitationString.LabelPreviouslyRemoved;            
            textViewLabelSection2.Text = InvitationString.LabelNoProjectRecipients;

            swipeToRefreshView = FindViewById<SwipeRefreshLayout>(TalriTix.Droid.Resource.Id.swipeToRefreshView);
            // Pull-to-refresh is switched off; the lists are reloaded only by LoadViews, after a
            // successful add.
            swipeToRefreshView.Enabled = false;

            // At this point the adapters are still null and the selection is empty, so
            // DeselectAllContacts inside SetGeneralToolbar skips its loop and its null checks skip
            // the refresh.
            this.SetGeneralToolbar();
            this.LoadViews();
        }

        /// <summary>
        /// Returns the current invitation, which may be the server's updated copy, with Result.Ok
        /// under the same extra name used for the input. The toolbar back button also calls this.
        /// </summary>
        public override void OnBackPressed()
        {
            string serializedInfoObject = JsonConvert.SerializeObject(invitationSelected);

            Intent result = new Intent();
            result.PutExtra("keyInvitatioInfoObject", serializedInfoObject);
            SetResult(Result.Ok, result);
            Finish();
        }

        #endregion

        #region "Private Methods"

        /// <summary>
        /// Find returns null when no detail has the key. Without a network nothing is fetched and
        /// nothing is shown.
        /// </summary>
        private void LoadViews()
        {
            // Find my invitation detail
            this.invitationDetailObject = this.invitationSelected.invitationDetails.Find(invitationDetail => invitationDetail.invitationDetailKey == this.invitationDetailId);

            // Comprobar si tenemos internet
            if (UtilitiesHelper.CheckForNetwork(this.myActivity))
            {
                //Starting a new async task
                ProgressDialog progressDialog = CustomDialog.ShowProgressDialog(myActivity, GeneralString.LabelPleaseWait);
                new Thread(new ThreadStart(delegate
                {
                    // Both requests run one after the other on the worker thread, and both results
                    // are converted before either status is checked.
                    Response<List<Contact>> responseExcludeContactList = InvitationDA.GetInvitationDetailExcludedContact(invitationDetailId);
                    Response<List<Contact>> responseRemovedContactList = InvitationDA.GetInvitationDetailRemovedContact(invitationDetailId);
                    this.myGeneralContactsList_PreviouslyRemoved = GeneralItem.ConvertList_Contact_To_GeneralItem(responseRemovedContactList.ResponseObject);
                    this.myGeneralContactsList_NotProjectRecipients = GeneralItem.ConvertList_Contact_To_GeneralItem(responseExcludeContactList.ResponseObject);

                    //Hide progress and draw the names
                    myActivity.RunOnUiThread(() =>
                    {
                        // If either request fails, only a toast is shown and the previous lists,
                        // adapters and visibility stay as they were.
                        if (responseExcludeContactList.Status != StatusCode.Successful || responseRemovedContactList.Status != StatusCode.Successful)
                        {
                            Toast.MakeText(myActivity, GeneralString.LabelError, ToastLength.Long).Show();
                        }
                        else
                        {
                            // Example: 0 previously removed and 3 others gives a total of 3, so
                            // section one's label and list are hidden, section two's label is
                            // shown, and both adapters are still built.
                            if (this.myGeneralContactsList_PreviouslyRemoved.Count + this.myGeneralContactsList_NotProjectRecipients.Count > 0)
                            {
                                if (this.myGeneralContactsList_PreviouslyRemoved.Count == 0)
                                {
                                    textViewLabelSection1.Visibility = ViewStates.Gone;
                                    this.recyclerViewAddContacts_PreviouslyRemoved.Visibility = ViewStates.Gone;
                                } 
                                else if (this.myGeneralContactsList_PreviouslyRemoved.Count > 0)
                                {
                                    textViewLabelSection1.Visibility = ViewStates.Visible;
                                    this.recyclerViewAddContacts_PreviouslyRemoved.Visibility = ViewStates.Visible;
                                }
                                // Only section two's label is toggled; its list stays visible and
                                // is simply empty when the count is zero.
                                if (this.myGeneralContactsList_NotProjectRecipients.Count == 0) 
                                {
                                    textViewLabelSection2.Visibility = ViewStates.Gone;
                                }
                                else if (this.myGeneralContactsList_NotProjectRecipients.Count > 0)
                                {
                                    textViewLabelSection2.Visibility = ViewStates.Visible;
                                }
                                // New adapters are built on every load, so row selection from an
                                // earlier load does not carry over.
                                this.generalAdapterAddContact_PreviouslyRemoved = new GeneralItemAdapter(this.myActivity, myGeneralContactsList_PreviouslyRemoved);
                                this.generalAdapterAddContact_NotProjectRecipients = new GeneralItemAdapter(this.myActivity, myGeneralContactsList_NotProjectRecipients);
                                
                                LinearLayoutManager mLayoutManager1 = new LinearLayoutManager(myActivity);
                                LinearLayoutManager mLayoutManager2 = new LinearLayoutManager(myActivity);
                                this.recyclerViewAddContacts_PreviouslyRemoved.SetLayoutManager(mLayoutManager1);
                                this.recyclerViewAddContacts_NotProjectRecipients.SetLayoutManager(mLayoutManager2);
                                // Nested scrolling is turned off so neither list dispatches nested
                                // scroll events to a scrolling parent.
                                this.recyclerViewAddContacts_PreviouslyRemoved.NestedScrollingEnabled = false;
                                this.recyclerViewAddContacts_NotProjectRecipients.NestedScrollingEnabled = false;
                                this.recyclerViewAddContacts_PreviouslyRemoved.SetAdapter(this.generalAdapterAddContact_PreviouslyRemoved);
                                this.recyclerViewAddContacts_NotProjectRecipients.SetAdapter(this.generalAdapterAddContact_NotProjectRecipients);

                                // The adapter is brand new, so the removal finds nothing to
                                // remove; the handler ends up attached exactly once.
                                this.generalAdapterAddContact_PreviouslyRemoved.ItemClick -= HandleSelectContactRow_ForAdd_PreviouslyRemoved;
                                this.generalAdapterAddContact_PreviouslyRemoved.ItemClick += HandleSelectContactRow_ForAdd_PreviouslyRemoved;
                                this.generalAdapterAddContact_NotProjectRecipients.ItemClick -= HandleSelectContactRow_ForAdd_NotProjectRecipients;
                                this.generalAdapterAddContact_NotProjectRecipients.ItemClick += HandleSelectContactRow_ForAdd_NotProjectRecipients;
                            }
                            else
                            {
                                // The chained assignment sets all four views to Gone in one
                                // statement.
                                textViewLabelSection1.Visibility = textViewLabelSection2.Visibility = recyclerViewAddContacts_PreviouslyRemoved.Visibility = recyclerViewAddContacts_NotProjectRecipients.Visibility = ViewStates.Gone;
                                emptyView.Visibility = ViewStates.Visible;
                                textViewEmptyMessage.Text = TalriTix.Core.InvitationString.LabelThereAreNoContactsToInvite;
                                textViewEmptyIcon.Text = "1";
                            }
                        }
                        // Runs after success and failure alike, and SetGeneralToolbar clears any
                        // selection made while the request was running.
                        progressDialog.Hide();
                        SetGeneralToolbar();
                    });
                })).Start();
            }
        }

        /// <summary>
        /// The adapter first toggles the row's own state, then the same item updates the shared
        /// selection.
        /// </summary>
        private void HandleSelectContactRow_ForAdd_PreviouslyRemoved(object sender, int position)
        {
            this.generalAdapterAddContact_PreviouslyRemoved.ChangeItemState(position);

            this.HandleContactTouch(this.generalAdapterAddContact_PreviouslyRemoved.GetItem(position));
        }

        private void HandleSelectContactRow_ForAdd_NotProjectRecipients(object sender, int position)
        {
            this.generalAdapterAddContact_NotProjectRecipients.ChangeItemState(position);

            this.HandleContactTouch(this.generalAdapterAddContact_NotProjectRecipients.GetItem(position));
        }

        /// <summary>
        /// Toggles the item in the shared selection, then rebuilds the toolbar. Example: tapping A,
        /// then B, gives a count of 2 and shows action mode with the label "2"; tapping A again
        /// drops it to 1; tapping B again reaches 0, and the general toolbar returns.
        /// </summary>
        private void HandleContactTouch(GeneralItem contactTouched)
        {
            if (this.selectedGeneralContacts.Contains(contactTouched))
            {
                this.selectedGeneralContacts.Remove(contactTouched);
            }
            else
            {
                this.selectedGeneralContacts.Add(contactTouched);
            }

            if (this.selectedGeneralContacts.Count == 0)
            {
                this.SetGeneralToolbar();
            }
            else
            {
                this.SetActionsInToolbar();
            }
        }

        /// <summary>
        /// Rebuilt from scratch on every tap so the count label matches the selection. Both left
        /// buttons cancel through SetGeneralToolbar, and the right button opens the confirmation.
        /// </summary>
        private void SetActionsInToolbar()
        {
            // Esconder las accions actuales en el menú superior
            this.ClearMasterToolbar();

            // Botones izquierda
            LeftButtons.Add(new NavigationBarButton(Convert.ToChar("I"), (s, a) =>
            {
                this.SetGeneralToolbar();
            }, myActivity));
            // The label is the count, three spaces, then the "selected" text, for example "3   "
            // followed by that text.
            LeftButtons.Add(new NavigationBarButton((this.selectedGeneralContacts.Count.ToString() + "   " + TalriTix.Core.GeneralString.LabelSelected), (se, ev) =>
            {
                this.SetGeneralToolbar();
            }, myActivity));

            // Botones derecha
            RightButtons.Add(new NavigationBarButton(Convert.ToChar("|"), new EventHandler(HandleConfirmAddContact_ShowDialog), myActivity));
        }

        /// <summary>
        /// Every reset of the toolbar also drops the selection: after load, after an add, and on
        /// cancel. DeselectAllContacts must run first because it reads the selection to find the
        /// rows to unmark.
        /// </summary>
        private void SetGeneralToolbar()
        {
            // Esconder les accions actuales en el menú superior
            this.ClearMasterToolbar();
            this.DeselectAllContacts();
            this.selectedGeneralContacts.Clear();

            // Titulo
            this.TitleIcon = "\uE062";
            this.ZALLENEXTitle = TalriTix.Core.InvitationString.LabelAddContacts;

            // Botones izquierda
            LeftButtons.Add(new NavigationBarButton(Convert.ToChar("m"), (sender, args) =>
            {
                this.myActivity.OnBackPressed();
            }, myActivity));
        }

        /// <summary>
        /// For each selected item, clears IsSelected in whichever list holds it, found by ItemKey.
        /// Then it refreshes both adapters, null-checked for before the first load, and starts a
        /// new empty selection. The loop uses the adapters without a null check; it only has items
        /// after LoadViews has built them.
        /// </summary>
        public void DeselectAllContacts()
        {
            foreach (GeneralItem contact in this.selectedGeneralContacts)
            {
                if (this.myGeneralContactsList_PreviouslyRemoved.Contains(contact))
                {
                    this.generalAdapterAddContact_PreviouslyRemoved.GetItemByKey(contact.ItemKey).IsSelected = false;
                }
                if (this.myGeneralContactsList_NotProjectRecipients.Contains(contact))
                {
                    this.generalAdapterAddContact_NotProjectRecipients.GetItemByKey(contact.ItemKey).IsSelected = false;
                }
            }
            if (this.generalAdapterAddContact_PreviouslyRemoved != null)
            {
                this.generalAdapterAddContact_PreviouslyRemoved.NotifyDataSetChanged();
            }
            if (this.generalAdapterAddContact_NotProjectRecipients != null)
            {
                this.generalAdapterAddContact_NotProjectRecipients.NotifyDataSetChanged();
            }
            this.selectedGeneralContacts = new List<GeneralItem>();
        }

        /// <summary>
        /// The confirm button exists only in action mode, so one of the two count branches applies.
        /// </summary>
        private void HandleConfirmAddContact_ShowDialog(object sender, EventArgs eventArgs)
        {
            Button posButton;
            Button negButton;
            string title = null;
            string message = null;
            if (this.selectedGeneralContacts.Count == 1)
            {
                title = InvitationString.LabelAddContact;
                message = InvitationString.LabelTheSelectedContactWillBeAddedTo;
            }
            else if (this.selectedGeneralContacts.Count > 1)
            {
                title = InvitationString.LabelAddContacts;
                message = InvitationString.LabelSelectedContactsWillBeAddedTo;
            }

            // Mostrar el cuadro de dialogo
            var alert = CustomDialog.ShowDialogWith2ButtonsAndCancel(myActivity, title, message, out posButton, out negButton);
            // The positive button posts to this detail only; the negative button posts to the
            // whole invitation. The handlers are attached after Show, and each one dismisses the
            // dialog after starting the add.
            posButton.Text = InvitationString.LabelThisCode;
            negButton.Text = InvitationString.LabelAllCodes;
            alert.Show();

            posButton.Click += (s, e) =>
            {
                this.ExecuteAddContacts(this.invitationDetailObject.invitationDetailKey, 0);
                alert.Dismiss();
            };
            negButton.Click += (s, e) =>
            {
                this.ExecuteAddContacts(this.invitationSelected.invitationKey, 1);
                alert.Dismiss();
            };
        }

        /// <summary>
        /// Mode 0 posts to the detail identified by the key; any other value posts to the
        /// invitation. Without a network nothing is sent.
        /// </summary>
        private void ExecuteAddContacts(string parentOrDetailKey, int allorThisCode)
        {
            // Comprobar si tenemos internet
            if (UtilitiesHelper.CheckForNetwork(this.myActivity))
            {
                //Starting a new async task
                ProgressDialog progressDialog = CustomDialog.ShowProgressDialog(myActivity, GeneralString.LabelPleaseWait);
                new Thread(new ThreadStart(delegate
                {
                    // The selection is read on the worker thread, at the moment the thread runs.
                    List<Contact> contactList = GeneralItem.ConvertList_GeneralItem_To_Contact(this.selectedGeneralContacts);
                    Tuple <Response<Invitation>, bool> addResult;
                    if (allorThisCode == 0) 
                    {
                        addResult = InvitationDA.PostInvitationDetailContactBatch(parentOrDetailKey, contactList);
                    } else
                    {
                        addResult = InvitationDA.PostInvitationContactBatch(parentOrDetailKey, contactList);
                    }
                    Response<Invitation> responseInvitationObject = addResult.Item1;
                    // The flag reports that some contacts failed. Its toast is independent of the
                    // status, so an error toast and the success toast can both appear.
                    bool thereIsAnError = addResult.Item2;

                    //Hide progress and draw the names
                    myActivity.RunOnUiThread(() =>
                    {
                        if (thereIsAnError)
                        {
                            Toast.MakeText(myActivity, InvitationString.LabelFailedToAddAllContactsSelected, ToastLength.Long).Show();
                        }

                        if (responseInvitationObject.Status == StatusCode.Successful)
                        {
                            Toast.MakeText(myActivity, GeneralString.ResponseMessageSuccess, ToastLength.Long).Show();
                            
                            // This must be replaced before LoadViews, which looks up the detail in
                            // this new object; OnBackPressed then returns it.
                            this.invitationSelected = responseInvitationObject.ResponseObject;
                            this.LoadViews();
                        }
                        else
                        {
                            Toast.MakeText(myActivity, responseInvitationObject.Status.ToString() + responseInvitationObject.Message, ToastLength.Long).Show();
                        }
                        progressDialog.Hide();
                        // Clears the selection whatever the outcome; after a success, LoadViews
                        // resets the toolbar again when its own fetch finishes.
                        this.SetGeneralToolbar();
                    });
                })).Start();
            }
        }

        #endregion
    }
}
