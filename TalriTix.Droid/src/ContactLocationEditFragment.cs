/*
 * Lets the user pick a company location for a contact from a searchable, indexed list hosted by a
 * ContactInfoEditActivity. When the view is created with a network connection, locations are
 * fetched on a worker thread, and the UI-thread callback either builds an adapter from the grouped
 * dictionary or reacts to the failure status. Search text changes filter the flat location list
 * and rebuild the grouped dictionary and adapter. Tapping a row goes back and writes the chosen
 * location into the host activity's contactInfoEditFragment.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using TalriTix.Core;

namespace TalriTix.Droid
{
    public class ContactLocationEditFragment : MasterFragment_ListAndSearchWithFab
    {
        /// <summary>
        /// Set to this in OnCreateView; null until then.
        /// </summary>
        public ContactLocationEditFragment self;
        private CompanyLocationsAdapter companyLocationsAdapter;
        /// <summary>
        /// Grouped data the adapter is built from; replaced on every successful load and every
        /// non-empty filter.
        /// </summary>
        private Dictionary<string, List<LocationForList>> dictionaryCompanyLocations = new Dictionary<string, List<LocationForList>>();
        /// <summary>
        /// Flat source list for DoFilter; filtering never shrinks it, so each search starts from
        /// the full set.
        /// </summary>
        private List<LocationForList> companyLocationsList = new List<LocationForList>();

        private ContactInfoEditActivity contactInfoEditContext;

        /// <summary>
        /// Written on the worker thread and read only inside the RunOnUiThread callback that
        /// follows it.
        /// </summary>
        public Response<List<LocationForList>, LocationForList> companyLocationsByAlphaResponse;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // The cast throws InvalidCastException if the fragment is hosted by any other activity
            // type.
            contactInfoEditContext = (ContactInfoEditActivity)Activity;
            self = this;
            contactInfoEditContext.ClearLeftAndRightButtons(false, true);

            searchView.Iconified = false;
            searchView.ClearFocus();
            searchView.SetQueryHint(GeneralString.LabelSearch);
            UtilitiesHelper.CustomizeSearch_ForWhiteBackground(linearLayoutSearch, Activity, searchView, true);
            textViewEmptyMessage.Text = GeneralString.LabelFeedbackEmptySearch;
            connectionON = UtilitiesHelper.CheckForNetwork(contactInfoEditContext);

            // Without a connection nothing loads and the search listeners are never attached, so
            // typing does nothing.
            if (connectionON)
            {
                LoadContactLocationEditViews();
            }

            // Pull-to-refresh stays off, so the list loads once per view creation.
            swipeToRefreshLayout.Enabled = false;

            return rootView;
        }

        private void LoadContactLocationEditViews()
        {

            progressDialog = CustomDialog.ShowProgressDialog(contactInfoEditContext, GeneralString.LabelPleaseWait);

            // The fetch runs off the UI thread; all view changes wait for RunOnUiThread.
            new System.Threading.Thread(new System.Threading.ThreadStart(delegate {

                companyLocationsByAlphaResponse = LocationDA.GetCompanyLocationsByAlpha();

                contactInfoEditContext.RunOnUiThread(() => {

                    switch (companyLocationsByAlphaResponse.Status)
                    {
                        case StatusCode.Successful:
                            dictionaryCompanyLocations = companyLocationsByAlphaResponse.Dictionary;
                            companyLocationsList = companyLocationsByAlphaResponse.ResponseObject;

                            companyLocationsAdapter = new CompanyLocationsAdapter(contactInfoEditContext, dictionaryCompanyLocations);
                            companyLocationsAdapter.ItemClick += HandleContactLocationRowClick;
                            recyclerView.SetAdapter(companyLocationsAdapter);
                            fastScroller.SetRecyclerView(recyclerView);
                            break;

                        // Resetting the list makes any later search fall into the no-match branch
                        // and show the empty view.
                        case StatusCode.EmptyResponseException:
                            companyLocationsList = new List<LocationForList>();
                            emptyView.Visibility = ViewStates.Visible;
                            break;

                        // A passport key error sends the user back to login after the toast.
                        case StatusCode.PassportKeyError:
                            Toast.MakeText(contactInfoEditContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                            LoginActivity.GoToLogin(contactInfoEditContext);
                            break;

                        case StatusCode.AuthorizationError:
                            Toast.MakeText(contactInfoEditContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                            break;

                        case StatusCode.ClientError:
                            Toast.MakeText(contactInfoEditContext, GeneralString.LabelClientError, ToastLength.Long).Show();
                            break;

                        // Shows the server's message when one came back, otherwise the status name
                        // followed by the error label.
                        default:
                            if (companyLocationsByAlphaResponse.ErrorResponseObject != null)
                            {
                                Toast.MakeText(contactInfoEditContext, companyLocationsByAlphaResponse.ErrorResponseObject.message, ToastLength.Long).Show();
                            }
                            else
                            {
                                Toast.MakeText(contactInfoEditContext, companyLocationsByAlphaResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
                            }
                            break;
                    }

                    // The dialog closes after every status branch, success or failure.
                    progressDialog.Hide();
                    progressDialog.Dismiss();
                    searchView.ClearFocus();
                });

            })).Start();

            // Typing "Ma" calls DoFilter with "ma"; if this fires before the load finishes, the
            // list is still empty and the empty view appears.
            searchView.QueryTextChange += delegate (object sender, Android.Widget.SearchView.QueryTextChangeEventArgs e) {
                string filter = e.NewText.ToLower();
                DoFilter(filter);
            };

            searchView.QueryTextSubmit += delegate (object sender, Android.Widget.SearchView.QueryTextSubmitEventArgs e)
            {
                searchView.ClearFocus();
                UtilitiesHelper.CustomizeSearch_ForWhiteBackground(linearLayoutSearch, contactInfoEditContext, searchView, false);
            };
        }

        /// <summary>
        /// Case-insensitive substring match on "company (location)": for company "Acme" and
        /// location "North" the title becomes "acme (north)", which matches "nor"; an empty filter
        /// matches every location.
        /// </summary>
        public void DoFilter(string filter)
        {
            List<LocationForList> newFilteredList = companyLocationsList.FindAll(companyLocation => {
                String locationTitle = companyLocation.companyName + " (" + companyLocation.locationName + ")";
                filter = filter.ToLower();
                return locationTitle.ToLower().Contains(filter);
            });

            // With no matches the adapter is removed rather than emptied, and the dictionary keeps
            // its previous contents.
            if (newFilteredList.Count == 0)
            {
                emptyView.Visibility = ViewStates.Visible;
                recyclerView.SetAdapter(null);
                return;
            }
            else
            {
                emptyView.Visibility = ViewStates.Gone;
            }

            // The filter text is passed along with the matches when the grouped table is rebuilt.
            dictionaryCompanyLocations = LocationDA.GetCompanyLocationsIndexedTable(newFilteredList, filter);

            // A fresh adapter is created each time, so the click handler must be attached again.
            companyLocationsAdapter = new CompanyLocationsAdapter(contactInfoEditContext, dictionaryCompanyLocations);
            companyLocationsAdapter.ItemClick += HandleContactLocationRowClick;
            recyclerView.SetAdapter(companyLocationsAdapter);
            fastScroller.SetRecyclerView(recyclerView);

        }

        private void HandleContactLocationRowClick(object sender, int position)
        {
            // The position is resolved through the current adapter, so it refers to the filtered
            // list on screen.
            LocationForList clickedLocation = companyLocationsAdapter.GetItem(position);
            // Goes back before writing the fields, so the change targets the edit fragment the
            // user returns to.
            contactInfoEditContext.OnBackPressed();

            contactInfoEditContext.contactInfoEditFragment.linearLayoutChooseLocationOption.Visibility = ViewStates.Visible;
            contactInfoEditContext.contactInfoEditFragment.textViewChooseLocation.Text = ContactInfoString.LabelNewContactFor + clickedLocation.GetCompanyLocationName();
            contactInfoEditContext.contactInfoEditFragment.buttonChooseLocation.Text = ContactInfoString.LabelChooseLocation;
            // The location key becomes myLocationId, alongside the display name stored on the next
            // line.
            contactInfoEditContext.contactInfoEditFragment.myLocationId = clickedLocation.locationKey;
            contactInfoEditContext.contactInfoEditFragment.myCompanyLocationName = clickedLocation.GetCompanyLocationName();
        }

    }
}
