/*
 * Shows one location's contacts as a name-indexed list and lets the user call, text, email, open,
 * select, edit and delete them. The contacts come either from the hosting location detail screen
 * or from a server text search. OnCreateView reads the mode and the search text from the fragment
 * arguments, and Populate then fills the list for that mode. Server calls run on a new thread and
 * post their results back with RunOnUiThread; each path then builds a new ContactsAdapter and
 * rewires the row handlers through ItemHandler. Taps and long-presses drive selection and rebuild
 * the toolbar, DeselectAllContacts restores the normal list and toolbar, and OnPageSelected wires
 * the floating button when the contacts page becomes current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using XamSvg;
using Android.Support.V4.View;
using System.Timers;
using TalriTix.Core;

namespace TalriTix.Droid
{
    /// <summary>
    /// Works with the list, search, refresh and empty-state views used below, and implements
    /// ViewPager.IOnPageChangeListener so the host's pager can tell it which page is shown.
    /// </summary>
    public class LocationContactsListFragment : MasterFragment_ListAndSearchWithFab, ViewPager.IOnPageChangeListener
    {
        /// <summary>
        /// Result of the last DoFilter call; only DoFilter reads it.
        /// </summary>
        List<TalriTix.Core.Contact> companyContactsFilterList;
        /// <summary>
        /// Set only when the host is exactly a LocationDetailActivity, so the "FromList" paths that
        /// use it rely on that host.
        /// </summary>
        LocationDetailActivity locationDetailActivity_self;
        /// <summary>
        /// Working list behind the adapter. DeselectAllContacts iterates it without a null check,
        /// so it must hold a list before that method runs.
        /// </summary>
        List<TalriTix.Core.Contact> locationContactsList;
        /// <summary>
        /// Kept as a field so the UI-thread callback can read the result the background thread
        /// stored.
        /// </summary>
        TalriTix.Core.Response<List<TalriTix.Core.Contact>, TalriTix.Core.Contact> contactsByTextResponse;
        /// <summary>
        /// Same pattern as the search response; written on the worker thread and read in the
        /// RunOnUiThread callback.
        /// </summary>
        TalriTix.Core.Response<List<TalriTix.Core.Contact>, TalriTix.Core.Contact> contactsByLocationIdResponse;
        /// <summary>
        /// Overwritten for each contact deleted, so after the loop it holds the status of the last
        /// attempt, and that status picks the toast.
        /// </summary>
        TalriTix.Core.Response deleteContactResponse;
        /// <summary>
        /// Keyed lists that each ContactsAdapter is built from; either built locally by
        /// GetContactsIndexedTable or taken from a server response.
        /// </summary>
        Dictionary<string, List<TalriTix.Core.Contact>> contactDictionary;
        public LocationContactsListFragment myLocationContactsListFragment;

        /// <summary>
        /// Mode string from the arguments; code compares it with "keyCompanyContactsActionFromList"
        /// and "keyCompanyContactsActionFromSearch", and any other value makes Populate do nothing.
        /// </summary>
        public string locationContactsAction;
        public bool isEditButtonActivated;

        /// <summary>
        /// Replaced by a new instance on every rebuild, so handlers must be subscribed again each
        /// time (see ItemHandler).
        /// </summary>
        public ContactsAdapter contactsAdapter;

        /// <summary>
        /// SystemClock.ElapsedRealtime value, in milliseconds, of the last accepted click. Both the
        /// tap and long-press handlers share it, so a tap shortly after a long-press is also
        /// ignored.
        /// </summary>
        private long myLastContactClickTime;

        /// <summary>
        /// Calls the base first, then keeps the mode and search text from the arguments and hooks
        /// into the host's pager when the host is a location detail screen.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            myLocationContactsListFragment = this;
            locationContactsAction = Arguments.GetString("keyCompanyContactsAction");
            textForSearch = Arguments.GetString("keyCompanyContactsTextForSearch");
            svgImgAdd = SvgFactory.GetBitmap(Resources, Resource.Drawable.AddNew, 30, 30);
            // Compares exact types, so a subclass of LocationDetailActivity would not be treated
            // as one here.
            if (this.myMasterActivity.GetType() == typeof(LocationDetailActivity))
            {
                locationDetailActivity_self = (LocationDetailActivity)this.myMasterActivity;
                // Removing before adding keeps a single registration when the view is created
                // again for the same fragment.
                this.locationDetailActivity_self.viewPager.RemoveOnPageChangeListener(this);
                this.locationDetailActivity_self.viewPager.AddOnPageChangeListener(this);
            }
            // Since ElapsedRealtime counts from boot, a zero here lets the first click after
            // creation pass the 1000 ms check.
            this.myLastContactClickTime = 0; //Reinicio el contador para evitar doble click

            return rootView;
        }

        /// <summary>
        /// Chooses the data source from the mode: in list mode it uses the host's cached contacts
        /// or refetches them during a pull-to-refresh, and in search mode it shows the search bar
        /// and runs the search.
        /// </summary>
        public override void Populate()
        {
            if (locationContactsAction == "keyCompanyContactsActionFromList") //coming the list
            {
                // The search bar is hidden in list mode; the activity's search menu item is used
                // instead.
                linearLayoutSearch.Visibility = ViewStates.Gone;

                // A refresh in progress means the user pulled to refresh, so the contacts are
                // fetched from the server instead of reusing the host's cached list.
                if (swipeToRefreshLayout.Refreshing)
                {
                    GetContactsByLocationId();
                }
                else
                {
                    // Casts the host without checking, so list mode needs a LocationDetailActivity
                    // host.
                    locationContactsList = ((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).myCompanyAndLocationDetail.Contacts;
                    if (locationContactsList.Count > 0)
                    {
                        emptyView.Visibility = ViewStates.Gone;
                        
                        foreach(TalriTix.Core.Contact contact in locationContactsList)
                        {
                            contact.GetFullName();
                        }
                        // Passes an empty filter, unlike DoFilter, which passes the typed filter
                        // to the same builder.
                        contactDictionary = TalriTix.Core.ContactDA.GetContactsIndexedTable(((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).myCompanyAndLocationDetail.Contacts, string.Empty);
                        contactsAdapter = new ContactsAdapter((myMasterActivity), contactDictionary);

                        recyclerView.SetAdapter(contactsAdapter);
                        fastScroller.SetRecyclerView(recyclerView);
                        
                        // Subscribes the row handlers to the adapter created just above; the
                        // earlier adapter's subscriptions do not carry over.
                        this.ItemHandler();

                        // Long-press is what enters selection mode, so users who cannot manage
                        // contacts at this location never reach the edit and delete buttons.
                        if (TalriTix.Core.User.Instance.CanManageContact(((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).myCompanyAndLocationDetail.LocationInformation.locationKey))
                        {
                            // Unsubscribing first keeps exactly one subscription even if this code
                            // runs again on the same adapter.
                            contactsAdapter.ItemLongClick -= HandleContactRowLongClick;
                            contactsAdapter.ItemLongClick += HandleContactRowLongClick;
                        }

                        // Stops the pull-to-refresh spinner in the cached path; the fetch path
                        // stops it in its own callback.
                        this.swipeToRefreshLayout.Refreshing = false;
                    }
                    else
                    {
                        // An empty cached list shows the empty view with the no-contacts message
                        // and leaves the previous adapter in place.
                        this.emptyView.Visibility = ViewStates.Visible;
                        
                        textViewEmptyMessage.Text = ContactListString.LabelFeedbackNoContacts;

                        this.swipeToRefreshLayout.Refreshing = false;
                    }
                }

                // Inside this branch the mode is always "FromList", so the host's search item is
                // picked and collapsed.
                searchItem = locationContactsAction == "keyCompanyContactsActionFromList" ? locationDetailActivity_self.searchItem : (this.Activity as ContactsListActivity).searchItem;
                if (searchItem != null)
                    searchItem.CollapseActionView();
                
            }
            else if (locationContactsAction == "keyCompanyContactsActionFromSearch") //coming from serach
            {
                // Search mode shows the in-fragment search bar instead of relying on the toolbar
                // item.
                linearLayoutSearch.Visibility = ViewStates.Visible;

                // Iconified = false expands the search field, and ClearFocus stops it taking focus
                // and raising the keyboard straight away.
                searchView.Iconified = false;
                searchView.ClearFocus();
                UtilitiesHelper.CustomizeSearch_ForWhiteBackground(linearLayoutSearch, myMasterActivity, searchView);
                
                // SetQuery with false only fills the field without submitting, so the search is
                // started directly with the argument text.
                if (textForSearch != null)
                {
                    searchView.SetQuery(textForSearch, false);
                    this.SearchContactsByText(textForSearch);
                }


                if (!searchView.HasOnClickListeners)
                {
                    // Each submit stores the query in textForSearch as well, so the last search
                    // text remains available to the fragment.
                    searchView.QueryTextSubmit += (sender, e) =>
                    {
                        string localTextForSearch = e.Query;
                        textForSearch = e.Query;
                        // Handled = false reports the submit as not consumed, so the search view
                        // keeps its own default submit handling.
                        e.Handled = false;
                        this.SearchContactsByText(localTextForSearch);
                    };
                }
            }
            
        }

        /// <summary>
        /// Floating button handler on the location page: it opens the contact editor for a new
        /// contact attached to this location. The display name joins company and location, so
        /// company "Alpha" and location "Main" give "Alpha (Main)".
        /// </summary>
        void onClickFabCreateWithLocation(object sender, System.EventArgs e)
        {
            // Clears any selection first so the list and toolbar are back to normal when the user
            // returns.
            this.DeselectAllContacts();
            TalriTix.Core.CompanyLocationDetails myCompanyLocationDetails = ((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).myCompanyAndLocationDetail;
            string mycompanyLocationName = myCompanyLocationDetails.CompanyInformation.name + " (" + ((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).myCompanyAndLocationDetail.LocationInformation.name + ")";

            TalriTix.Core.Contact newContact = new TalriTix.Core.Contact();
            ContactInfoEditActivity.SetAndStartActivity(myMasterActivity, newContact, myCompanyLocationDetails.LocationInformation, mycompanyLocationName, TalriTix.Core.ContactEditActions.csNewInLocationChild, false);
        }
        
        /// <summary>
        /// Floating button handler for search mode: it opens the editor with csAdd, an empty
        /// location and an empty name, so the new contact is tied to no location.
        /// </summary>
        void onClickFab(object sender, System.EventArgs e)
        {
            this.DeselectAllContacts();
            TalriTix.Core.Contact editContact = new TalriTix.Core.Contact();

            ContactInfoEditActivity.SetAndStartActivity(myMasterActivity, editContact, string.Empty, string.Empty, TalriTix.Core.ContactEditActions.csAdd, false);
        }

        /// <summary>
        /// Filters the working list locally by a case-insensitive substring match on full name,
        /// then rebuilds the adapter only when something matches.
        /// </summary>
        public void DoFilter(string filter)
        {
            this.companyContactsFilterList = this.locationContactsList.FindAll(
                delegate (TalriTix.Core.Contact companyContacts)
                {
                    string companyContactName = companyContacts.GetFullName().ToLower();
                    // Lowercases the captured parameter inside the delegate; repeating this per
                    // contact gives the same value. Example: "AN" becomes "an" and keeps any
                    // contact whose lowercased full name contains "an".
                    filter = filter.ToLower();

                    return companyContactName.Contains(filter);
                }
            );

            // With no matches the empty view is shown, but the previous adapter stays attached
            // behind it.
            if (this.companyContactsFilterList.Count == 0)
            {
                this.emptyView.Visibility = ViewStates.Visible;
            }
            else
            {
                this.emptyView.Visibility = ViewStates.Gone;

                // The lowered filter is passed to the index builder together with the matching
                // contacts.
                contactDictionary = TalriTix.Core.ContactDA.GetContactsIndexedTable(this.companyContactsFilterList, filter);

                contactsAdapter = new ContactsAdapter((myMasterActivity), contactDictionary);

                recyclerView.SetAdapter(contactsAdapter);
                fastScroller.SetRecyclerView(recyclerView);

                this.ItemHandler();
            }
        }

        /// <summary>
        /// Runs a server search for the lowercased text on a background thread, then rebuilds the
        /// list or reports the error on the UI thread.
        /// </summary>
        void SearchContactsByText(string localTextForSearch)
        {
            localTextForSearch = localTextForSearch.ToLower();
            // In search mode the list may not exist yet, and DeselectAllContacts iterates it, so
            // the call is skipped until a first result arrives.
            if (locationContactsList != null)
            {
                DeselectAllContacts();
            }
            // Without a network connection the method returns silently: no dialog and no message.
            connectionON = UtilitiesHelper.CheckForNetwork(myMasterActivity);
            if (connectionON)
            {
                // Kept in a local variable, unlike GetContactsByLocationId, which stores its
                // dialog in the progressDialog field.
                var myProgressDialog = CustomDialog.ShowProgressDialog(myMasterActivity, TalriTix.Core.GeneralString.LabelPleaseWait);
                // The network call runs off the UI thread; every view change is posted back
                // through RunOnUiThread below.
                new Thread(new ThreadStart(delegate
                {
                    contactsByTextResponse = TalriTix.Core.ContactDA.GetContactsByText(localTextForSearch);

                    myMasterActivity.RunOnUiThread(() =>
                    {
                        if (contactsByTextResponse.Status == TalriTix.Core.StatusCode.Successful)
                        {
                            emptyView.Visibility = ViewStates.Gone;

                            // On success the server result becomes the working list, so later
                            // selection, filtering and deletion act on the search results.
                            locationContactsList = contactsByTextResponse.ResponseObject;
                            // Sorts by full name; DeselectAllContacts at the end of this branch
                            // rebuilds the shown table from this sorted list.
                            locationContactsList = locationContactsList.OrderBy(contact => contact.GetFullName()).ToList();

                            // The first adapter uses the dictionary sent with the response, not
                            // one built locally.
                            contactDictionary = contactsByTextResponse.Dictionary;

                            contactsAdapter = new ContactsAdapter((myMasterActivity), contactDictionary);

                            recyclerView.SetAdapter(contactsAdapter);
                            fastScroller.SetRecyclerView(recyclerView);

                            this.ItemHandler();
                            // Rebuilds the adapter from locationContactsList with an empty filter
                            // and resets the toolbar, replacing the adapter created a few lines
                            // up.
                            this.DeselectAllContacts();
                        }
                        else
                        {
                            switch (contactsByTextResponse.Status)
                            {
                                // An empty result replaces the working list with the response
                                // object and detaches the adapter so no stale rows remain.
                                case TalriTix.Core.StatusCode.EmptyResponseException:
                                    locationContactsList = contactsByTextResponse.ResponseObject;
                                    emptyView.Visibility = ViewStates.Visible;
                                    recyclerView.SetAdapter(null);
                                    break;
                                case TalriTix.Core.StatusCode.SerializationError:
                                    Toast.MakeText(myMasterActivity, TalriTix.Core.GeneralString.LabelFeedbackSerializationError, ToastLength.Short).Show();
                                    break;
                                // A key error sends the user back to the login screen after the
                                // toast.
                                case TalriTix.Core.StatusCode.PassportKeyError:
                                    Toast.MakeText(myMasterActivity, TalriTix.Core.GeneralString.LabelPassportkeyError, ToastLength.Short).Show();
                                    LoginActivity.GoToLogin(myMasterActivity);
                                    break;
                                case TalriTix.Core.StatusCode.AuthorizationError:
                                    Toast.MakeText(myMasterActivity, TalriTix.Core.GeneralString.LabelForbiddenError, ToastLength.Short).Show();
                                    break;
                                case TalriTix.Core.StatusCode.ClientError:
                                    Toast.MakeText(myMasterActivity, TalriTix.Core.GeneralString.LabelClientError, ToastLength.Short).Show();
                                    break;
                                // Unmapped statuses show the server's message when one came back,
                                // otherwise the status name followed by the generic error label.
                                default:
                                    if (contactsByTextResponse.ErrorResponseObject != null)
                                    {
                                        Toast.MakeText(myMasterActivity, contactsByTextResponse.ErrorResponseObject.message, ToastLength.Short).Show();
                                    }
                                    else {
                                        Toast.MakeText(myMasterActivity, contactsByTextResponse.Status.ToString() + TalriTix.Core.GeneralString.LabelError, ToastLength.Short).Show();
                                    }
                                    break;
                            }
                        }
                        // Runs after both success and failure, collapsing the active search item
                        // and stopping the refresh spinner.
                        searchItem = locationContactsAction == "keyCompanyContactsActionFromList" ? locationDetailActivity_self.searchItem : (this.Activity as ContactsListActivity).searchItem;
                        if (searchItem != null)
                        {
                            searchItem.CollapseActionView();
                        }
                        this.swipeToRefreshLayout.Refreshing = false;
                        // Hides and then dismisses the dialog created for this search.
                        myProgressDialog.Hide();
                        myProgressDialog.Dismiss();
                        searchView.ClearFocus();
                    });
                })).Start();
            }
        }

        /// <summary>
        /// Refetches the contacts of the host's location from the server, rebuilds the list on
        /// success, and writes the result back into the host's model.
        /// </summary>
        public void GetContactsByLocationId()
        {
            connectionON = UtilitiesHelper.CheckForNetwork(myMasterActivity);
            if (connectionON)
            {
                // Stored in the shared progressDialog field, which ExecuteDeleteContacts also
                // uses.
                progressDialog = CustomDialog.ShowProgressDialog(myMasterActivity, TalriTix.Core.GeneralString.LabelPleaseWait);
                new Thread(new ThreadStart(() =>
                {
                    contactsByLocationIdResponse = TalriTix.Core.LocationDA.GetCompanyLocationContacts(((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).myCompanyAndLocationDetail.LocationInformation.locationKey);

                    myMasterActivity.RunOnUiThread(() =>
                    {
                        if (contactsByLocationIdResponse.Status == TalriTix.Core.StatusCode.Successful)
                        {

                            emptyView.Visibility = ViewStates.Gone;

                            // GetFullName is called for each contact with its result discarded, as
                            // in Populate.
                            foreach (TalriTix.Core.Contact contact in contactsByLocationIdResponse.ResponseObject)
                            {
                                contact.GetFullName();
                            }

                            contactDictionary = contactsByLocationIdResponse.Dictionary;
                            // The fetched list becomes both the working list and the host's
                            // Contacts, so a later Populate without refresh shows the same data.
                            locationContactsList = contactsByLocationIdResponse.ResponseObject;

                            ((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).myCompanyAndLocationDetail.Contacts = contactsByLocationIdResponse.ResponseObject;

                            contactsAdapter = new ContactsAdapter((myMasterActivity), contactDictionary);

                            recyclerView.SetAdapter(contactsAdapter);
                            fastScroller.SetRecyclerView(recyclerView);

                            this.ItemHandler();

                            // Like Populate, long-press selection is wired only when the user can
                            // manage contacts at this location.
                            if (TalriTix.Core.User.Instance.CanManageContact(((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).myCompanyAndLocationDetail.LocationInformation.locationKey))
                            {
                                contactsAdapter.ItemLongClick -= HandleContactRowLongClick;
                                contactsAdapter.ItemLongClick += HandleContactRowLongClick;
                            }

                        }
                        else
                        {
                            // Same status-to-message mapping as the text search, except the empty
                            // case leaves the current adapter attached.
                            switch (contactsByLocationIdResponse.Status)
                            {
                                case TalriTix.Core.StatusCode.EmptyResponseException:
                                    locationContactsList = contactsByLocationIdResponse.ResponseObject;
                                    emptyView.Visibility = ViewStates.Visible;
                                    break;
                                case TalriTix.Core.StatusCode.SerializationError:
                                    Toast.MakeText(myMasterActivity, TalriTix.Core.GeneralString.LabelFeedbackSerializationError, ToastLength.Short).Show();
                                    break;
                                case TalriTix.Core.StatusCode.PassportKeyError:
                                    Toast.MakeText(myMasterActivity, TalriTix.Core.GeneralString.LabelPassportkeyError, ToastLength.Short).Show();
                                    LoginActivity.GoToLogin(myMasterActivity);
                                    break;
                                case TalriTix.Core.StatusCode.AuthorizationError:
                                    Toast.MakeText(myMasterActivity, TalriTix.Core.GeneralString.LabelForbiddenError, ToastLength.Short).Show();
                                    break;
                                case TalriTix.Core.StatusCode.ClientError:
                                    Toast.MakeText(myMasterActivity, TalriTix.Core.GeneralString.LabelClientError, ToastLength.Short).Show();
                                    break;
                                default:
                                    if (contactsByLocationIdResponse.ErrorResponseObject != null)
                                    {
                                        Toast.MakeText(myMasterActivity, contactsByLocationIdResponse.ErrorResponseObject.message, ToastLength.Short).Show();
                                    }
                                    else {
                                        Toast.MakeText(myMasterActivity, contactsByLocationIdResponse.Status.ToString() + TalriTix.Core.GeneralString.LabelError, ToastLength.Short).Show();
                                    }
                                    break;
                            }
                        }

                        // Runs on both success and failure, so the list is rebuilt from
                        // locationContactsList and the toolbar reset either way.
                        this.DeselectAllContacts();
                        this.swipeToRefreshLayout.Refreshing = false;
                        // Hides and dismisses the dialog that this call stored in the field.
                        progressDialog.Hide();
                        progressDialog.Dismiss();
                        searchView.ClearFocus();
                    });
                })).Start();
            }
        }

        /// <summary>
        /// Long-press handler that enters selection mode. Presses within 1000 ms of the last
        /// accepted click are ignored: a click at 5000 ms then 5600 ms gives 600, which is dropped,
        /// while 6100 ms gives 1100, which is accepted.
        /// </summary>
        public void HandleContactRowLongClick(System.Object sender, int position)
        {
            //Preventing double click
            if ((SystemClock.ElapsedRealtime() - myLastContactClickTime) < 1000)
            {
                return;
            }
            // The time is recorded before the selection check, so an ignored long-press during
            // selection still restarts the 1000 ms window.
            myLastContactClickTime = SystemClock.ElapsedRealtime();
            //End of double click

            if (contactsAdapter.GetSelectedItems().Count == 0)
            {
                // Only the first selection starts here; later rows are added or removed by plain
                // taps through HandleContactRowClick.
                this.SelectContact(position);
            }
        }

        /// <summary>
        /// Tap handler with the same 1000 ms debounce. While any row is selected, a tap toggles
        /// that row; otherwise it opens the contact's detail screen.
        /// </summary>
        public void HandleContactRowClick(System.Object sender, int position)
        {
            //Preventing double click
            if ((SystemClock.ElapsedRealtime() - myLastContactClickTime) < 1000)
            {
                return;
            }
            myLastContactClickTime = SystemClock.ElapsedRealtime();
            //End of double click

            TalriTix.Core.Contact myContact = contactsAdapter.GetItem(position);

            // Read from the adapter, so selection state lives in the adapter rather than in this
            // fragment.
            List<TalriTix.Core.Contact> itemSelected = contactsAdapter.GetSelectedItems();
            if (itemSelected.Count > 0)
            {
                // Contains uses the Contact type's equality to decide whether the tapped contact
                // is already selected.
                if (itemSelected.Contains(myContact))
                {
                    this.DeselectContact(position);
                }
                else {
                    SelectContact(position);
                }
            }
            else {
                //Calling intent contact information
                ContactInfoActivity.SetAndStartActivity(myMasterActivity, myContact.contactKey, false);
            }

        }

        /// <summary>
        /// Third row action: opens email to the contact's address; no empty check is made here.
        /// </summary>
        public void HandleThirdRowClick(System.Object sender, int position)
        {
            TalriTix.Core.Contact myContact = contactsAdapter.GetItem(position);
            UtilitiesHelper.SendEmail(myMasterActivity, myContact.email);

        }

        /// <summary>
        /// First row action: calls the mobile number when present, falls back to the phone number,
        /// and does nothing when both are null or empty.
        /// </summary>
        public void HandleFirstRowClick(System.Object sender, int position)
        {
            TalriTix.Core.Contact myContact = contactsAdapter.GetItem(position);
            if (!string.IsNullOrEmpty(myContact.mobile))
            {
                UtilitiesHelper.MakeACall(myMasterActivity, myContact.mobile);
            }
            else {
                if (!string.IsNullOrEmpty(myContact.phone))
                {
                    UtilitiesHelper.MakeACall(myMasterActivity, myContact.phone);
                }
            }
        }

        /// <summary>
        /// Second row action: texts the mobile number only, with no fallback to the phone number.
        /// </summary>
        public void HandleSecondRowClick(System.Object sender, int position)
        {
            TalriTix.Core.Contact myContact = contactsAdapter.GetItem(position);
            UtilitiesHelper.SendSMS(myMasterActivity, myContact.mobile);
        }

        /// <summary>
        /// Marks a row selected and rebuilds the toolbar for selection mode. It hides search, adds
        /// edit only for a single selection, always adds delete, and shows a back icon plus a count
        /// label that both act as back.
        /// </summary>
        void SelectContact(int position)
        {
            searchItem = locationContactsAction == "keyCompanyContactsActionFromList" ? locationDetailActivity_self.searchItem : (this.Activity as ContactsListActivity).searchItem;
            if (searchItem != null)
            {
                searchItem.SetVisible(false);
                
            }

            // FindViewByPosition returns only a laid-out view; the position comes from a tap on a
            // visible row.
            linearLayoutManager.FindViewByPosition(position).Selected = true;
            // The view's Selected flag sets how the row looks, and the adapter state is what
            // GetSelectedItems reports.
            contactsAdapter.SetItemState(position, true);

            List<TalriTix.Core.Contact> itemSelected = contactsAdapter.GetSelectedItems();
            // Clears both sides first so buttons from earlier selections do not pile up.
            this.myMasterActivity.ClearLeftAndRightButtons(true, true);
            this.myMasterActivity.RemoveTitle();
            if (itemSelected.Count == 1)
            {
                // Edit is offered only for one selected contact, because HandleEditContact opens
                // just the first selected item.
                this.myMasterActivity.RightButtons.Add(new NavigationBarButton('\uE03A', HandleEditContact, this.myMasterActivity));
            }
            this.myMasterActivity.RightButtons.Add(new NavigationBarButton('\uE036', HandleDeleteContacts, this.myMasterActivity));
            this.myMasterActivity.LeftButtons.Add(new NavigationBarButton('I', (object sender, EventArgs args) =>
            {
                this.myMasterActivity.OnBackPressed();

            }, this.myMasterActivity));
            // The label is the count, three spaces, then the "selected" text, so three selected
            // rows show "3" followed by that label.
            this.myMasterActivity.LeftButtons.Add(new NavigationBarButton(itemSelected.Count.ToString() + "   " + CompanyDetailString.LabelToolbarSelected, (object sender, EventArgs e) =>
            {
                this.myMasterActivity.OnBackPressed();
            }, this.myMasterActivity));
        }

        /// <summary>
        /// Unmarks a row. When none remain it restores the normal toolbar for the mode; otherwise
        /// it rebuilds the selection toolbar with the new count.
        /// </summary>
        void DeselectContact(int position)
        {
      
            // Same visible-row assumption as SelectContact, since the position comes from a tap.
            linearLayoutManager.FindViewByPosition(position).Selected = false;
            contactsAdapter.SetItemState(position, false);

            List<TalriTix.Core.Contact> itemSelected = contactsAdapter.GetSelectedItems();

            if (itemSelected.Count == 0)
            {
                this.myMasterActivity.ClearLeftAndRightButtons(true, true);
                // List mode restores the location title, icon, back button and search item by
                // hand; search mode asks ContactsListActivity to rebuild its own toolbar.
                if (locationContactsAction == "keyCompanyContactsActionFromList")
                {
                    this.myMasterActivity.ZALLENEXTitle = ((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).companyLocationName;
                    this.myMasterActivity.TitleIcon = "p";
                    this.myMasterActivity.LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, this.myMasterActivity));
                    this.locationDetailActivity_self.searchItem.SetVisible(true);
                }
                else {
                    (this.Activity as ContactsListActivity).SetMasterToolbar();
                }
            }
            else {

                this.myMasterActivity.ClearLeftAndRightButtons(true, true);
                this.myMasterActivity.RemoveTitle();
                this.myMasterActivity.LeftButtons.Add(new NavigationBarButton('I', (object sender, EventArgs args) =>
                {
                    this.myMasterActivity.OnBackPressed();

                }, this.myMasterActivity));
                // Unlike SelectContact, tapping the count label here does nothing.
                this.myMasterActivity.LeftButtons.Add(new NavigationBarButton(itemSelected.Count.ToString() + "   " + CompanyDetailString.LabelToolbarSelected, (object sender, EventArgs e) =>
                {

                }, this.myMasterActivity));
                // Edit returns when the selection drops back to exactly one.
                if (itemSelected.Count == 1)
                {
                    this.myMasterActivity.RightButtons.Add(new NavigationBarButton('\uE03A', HandleEditContact, this.myMasterActivity));
                }
                this.myMasterActivity.RightButtons.Add(new NavigationBarButton('\uE036', HandleDeleteContacts, this.myMasterActivity));
            }

        }

        /// <summary>
        /// Leaves selection mode: clears every contact's selected flag, rebuilds the adapter so no
        /// row keeps its selected state, rewires handlers and restores the normal toolbar.
        /// </summary>
        public void DeselectAllContacts()
        {
            // Throws if the list is null, which is why SearchContactsByText checks it before
            // calling.
            foreach (TalriTix.Core.Contact contact in locationContactsList)
            {
                contact.selected = false;
            }

            // An empty list detaches the adapter and shows the empty view instead of building an
            // empty table.
            if (this.locationContactsList.Count > 0)
            {
                this.emptyView.Visibility = ViewStates.Gone;
                contactDictionary = TalriTix.Core.ContactDA.GetContactsIndexedTable(locationContactsList, "");
                contactsAdapter = new ContactsAdapter((myMasterActivity), contactDictionary);

                recyclerView.SetAdapter(contactsAdapter);
                fastScroller.SetRecyclerView(recyclerView);

                this.ItemHandler();
                // Checks the host type here because in search mode the host may not be a
                // LocationDetailActivity and the cast would fail.
                if (this.myMasterActivity.GetType() == typeof(LocationDetailActivity) && TalriTix.Core.User.Instance.CanManageContact(((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).myCompanyAndLocationDetail.LocationInformation.locationKey)) {
                    contactsAdapter.ItemLongClick -= HandleContactRowLongClick;
                    contactsAdapter.ItemLongClick += HandleContactRowLongClick;
                }
            }
            else {
                this.emptyView.Visibility = ViewStates.Visible;
                recyclerView.SetAdapter(null);
            }
            // The toolbar is restored even when the list is empty, so the selection buttons never
            // outlive the selection.
            if (locationContactsAction == "keyCompanyContactsActionFromList")
            {
                this.locationDetailActivity_self.searchItem.SetVisible(true);
                this.myMasterActivity.ClearLeftAndRightButtons(true, true);
                this.myMasterActivity.ZALLENEXTitle = ((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).companyLocationName;
                this.myMasterActivity.TitleIcon = "p";
                this.myMasterActivity.LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, this.myMasterActivity));
            }
            else {
                (this.Activity as ContactsListActivity).SetMasterToolbar();
            }
        }

        /// <summary>
        /// Subscribes the four row events on the current adapter. Each rebuild creates a new
        /// adapter, so this must run after every rebuild; the -= before += keeps one subscription
        /// each.
        /// </summary>
        void ItemHandler()
        {
            this.contactsAdapter.ItemClick -= HandleContactRowClick;
            this.contactsAdapter.ItemClick += HandleContactRowClick;


            this.contactsAdapter.ItemClickThird -= HandleThirdRowClick;
            this.contactsAdapter.ItemClickThird += HandleThirdRowClick;

            this.contactsAdapter.ItemClickFirst -= HandleFirstRowClick;
            this.contactsAdapter.ItemClickFirst += HandleFirstRowClick;

            this.contactsAdapter.ItemClickSecond -= HandleSecondRowClick;
            this.contactsAdapter.ItemClickSecond += HandleSecondRowClick;
        }

        /// <summary>
        /// Opens the editor for the first selected contact. In list mode it passes the location key
        /// and "Company (Location)" name; in search mode both stay empty, and the action is csEdit
        /// either way.
        /// </summary>
        public void HandleEditContact(System.Object sender, System.EventArgs e)
        {
            // Sorts the working list by full name; the selected contact is read from the adapter,
            // not from this list.
            this.locationContactsList = this.locationContactsList.OrderBy(contact => contact.GetFullName()).ToList();

            string mycompanyLocationName = string.Empty;
            string locationKey = string.Empty;
            ContactEditActions currentAction = ContactEditActions.csEdit;

            if (this.locationContactsAction == "keyCompanyContactsActionFromList")
            {
                mycompanyLocationName = ((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).myCompanyAndLocationDetail.CompanyInformation.name + " (" + ((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).myCompanyAndLocationDetail.LocationInformation.name + ")";
                locationKey = ((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).myCompanyAndLocationDetail.LocationInformation.locationKey;
                currentAction = TalriTix.Core.ContactEditActions.csEdit;
            }

            // Must read the selection before DeselectAllContacts, which replaces the adapter and
            // clears every selected flag.
            ContactInfoEditActivity.SetAndStartActivity(myMasterActivity, contactsAdapter.GetSelectedItems()[0], locationKey, mycompanyLocationName, currentAction, false);
            this.DeselectAllContacts();

        }

        /// <summary>
        /// Asks for confirmation; only OK starts the deletion, and Cancel disposes the builder.
        /// </summary>
        public void HandleDeleteContacts(System.Object sender, System.EventArgs e)
        {
            AlertDialog.Builder alertDialog = CustomDialog.ShowAlertDialog(myMasterActivity, TalriTix.Core.ContactListString.LabelDeleteMessage, TalriTix.Core.GeneralString.LabelAlert);
            alertDialog.SetPositiveButton(TalriTix.Core.GeneralString.LabelOk, (senderAlert, args) =>
            {
                this.ExecuteDeleteContacts();
            });
            //Setting alert dialog no
            alertDialog.SetNegativeButton(TalriTix.Core.GeneralString.LabelCancel, (senderAlert, args) =>
            {
                alertDialog.Dispose();
            });
            //Showing the alert dialog
            alertDialog.Show();
        }

        /// <summary>
        /// Deletes the selected contacts one at a time on a background thread, stopping at the
        /// first failure. It then reports the outcome and leaves selection mode on the UI thread.
        /// </summary>
        private void ExecuteDeleteContacts()
        {
            this.locationContactsList = this.locationContactsList.OrderBy(contact => contact.GetFullName()).ToList();


            // Copies the reference, not the list, so the removals below change
            // locationContactsList directly.
            List<TalriTix.Core.Contact> auxLocationContactsList = this.locationContactsList;

            connectionON = UtilitiesHelper.CheckForNetwork(myMasterActivity);
            if (connectionON)
            {
                progressDialog = CustomDialog.ShowProgressDialog(myMasterActivity, TalriTix.Core.GeneralString.LabelPleaseWait);
                new Thread(new ThreadStart(delegate
                {
                    // Selection is read on the worker thread from the adapter that is current when
                    // the thread runs.
                    List<TalriTix.Core.Contact> contactsToDelete = contactsAdapter.GetSelectedItems();
                    for (int i = 0; i < contactsToDelete.Count; i++)
                    {
                        this.deleteContactResponse = TalriTix.Core.ContactDA.DeleteContact(contactsToDelete[i].contactKey);
                        if (this.deleteContactResponse.Status != TalriTix.Core.StatusCode.Successful)
                        {
                            // Stops at the first failure; contacts already deleted stay removed
                            // from the list, while the toast reports an error.
                            break;
                        }
                        else {
                            // Removal uses Contact equality; only contacts the server confirmed
                            // deleted are removed.
                            auxLocationContactsList.Remove(contactsToDelete[i]);
                        }
                    }
                    myMasterActivity.RunOnUiThread(() =>
                    {
                        // Decided by the status of the last attempted deletion, so a failure
                        // partway through shows the error toast.
                        if (this.deleteContactResponse.Status == TalriTix.Core.StatusCode.Successful)
                        {
                            Toast.MakeText(myMasterActivity, TalriTix.Core.ContactListString.LabelActionSuccessful, ToastLength.Short).Show();
                            this.locationContactsList = auxLocationContactsList;
                            // In list mode the host's cached contacts are updated so other views
                            // of this location stop showing deleted entries.
                            if (locationContactsAction == "keyCompanyContactsActionFromList")
                            {
                                ((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).myCompanyAndLocationDetail.Contacts = this.locationContactsList;
                            }
                        }
                        else
                        {
                            Toast.MakeText(myMasterActivity, TalriTix.Core.ContactListString.LabelActionError, ToastLength.Short).Show();
                        }
                        progressDialog.Hide();
                        // Rebuilds the list from the updated contacts and restores the normal
                        // toolbar.
                        this.DeselectAllContacts();
                    });
                })).Start();
            }
        }

        /// <summary>
        /// Left empty; the interface requires it and only page selection matters here.
        /// </summary>
        public void OnPageScrollStateChanged(int state)
        {
            
        }

        /// <summary>
        /// Left empty for the same reason.
        /// </summary>
        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            
        }

        /// <summary>
        /// Runs when the pager settles on a page. If the current page's fragment type is this
        /// class, it sets the add icon, shows search, and for non-public locations wires the
        /// floating button and row handlers; on any other page it unsubscribes both floating button
        /// handlers.
        /// </summary>
        public void OnPageSelected(int position)
        {
            // GetFragment is compared with a Type, so any page of this fragment type matches, not
            // only this instance.
            if (locationDetailActivity_self.companiesViewPagerAdapter.GetFragment(locationDetailActivity_self.viewPager.CurrentItem) == typeof(LocationContactsListFragment))
            {
                this.locationDetailActivity_self.fabInMaster.SetImageBitmap(svgImgAdd);
                locationDetailActivity_self.searchItem.SetVisible(true);

                // For public locations the floating button is neither shown nor wired here.
                if (!(((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).myCompanyAndLocationDetail.LocationInformation.isPublic))
                {
                    if (TalriTix.Core.User.Instance.CanManageContact(((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).myCompanyAndLocationDetail.LocationInformation.locationKey))
                    {
                        ((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).fabInMaster.Visibility = Android.Views.ViewStates.Visible;
                        ((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).fabInMaster.Show();
                        ((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).fabInMaster.Click -= new EventHandler(onClickFabCreateWithLocation);
                        ((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).fabInMaster.Click += new EventHandler(onClickFabCreateWithLocation);
                    }
                    // List mode re-wires tap and long-press handlers, since the adapter may have
                    // been rebuilt while another page was shown.
                    if (locationContactsAction == "keyCompanyContactsActionFromList")
                    {
                        if (TalriTix.Core.User.Instance.CanManageContact(((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).myCompanyAndLocationDetail.LocationInformation.locationKey))
                        {
                            ((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).fabInMaster.Visibility = Android.Views.ViewStates.Visible;
                            ((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).fabInMaster.Show();
                            ((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).fabInMaster.Click -= new EventHandler(onClickFabCreateWithLocation);
                            ((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).fabInMaster.Click += new EventHandler(onClickFabCreateWithLocation);
                        }
                        // The adapter may still be null if Populate has not built one yet.
                        if (contactsAdapter != null)
                        {
                            this.contactsAdapter.ItemClick -= HandleContactRowClick;
                            this.contactsAdapter.ItemClick += HandleContactRowClick;

                            if (TalriTix.Core.User.Instance.CanManageContact(((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).myCompanyAndLocationDetail.LocationInformation.locationKey))
                            {
                                contactsAdapter.ItemLongClick -= HandleContactRowLongClick;
                                contactsAdapter.ItemLongClick += HandleContactRowLongClick;
                            }
                        }
                    }
                    else if(locationContactsAction == "keyCompanyContactsActionFromSearch")
                    {
                        ((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).fabInMaster.Click -= new EventHandler(onClickFab);
                        ((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).fabInMaster.Click += new EventHandler(onClickFab);
                    }
                    // Shows the button in both modes, including search mode, where it uses the
                    // plain add handler.
                    this.locationDetailActivity_self.fabInMaster.Show();
                }
            }
            else
            {
                ((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).fabInMaster.Click -= new EventHandler(onClickFabCreateWithLocation);
                ((TalriTix.Droid.LocationDetailActivity)this.myMasterActivity).fabInMaster.Click -= new EventHandler(onClickFab);
            }
        }

        /// <summary>
        /// Clase que control el evento Scroll en RecyclerView
        /// </summary>
        class MyScrollListener : RecyclerView.OnScrollListener
        {
            /// <summary>
            /// When scrolling stops (state 0, RecyclerView's idle state), tells the adapter that
            /// all rows changed so they are redrawn.
            /// </summary>
            public override void OnScrollStateChanged(RecyclerView recyclerView, int newState)
            {
                if (newState == 0)
                {
                    recyclerView.GetAdapter().NotifyDataSetChanged();
                }
            }
        }

    }

}
