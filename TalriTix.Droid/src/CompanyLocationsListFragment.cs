/*
 * Shows a searchable list of company locations in an Android fragment. It loads the locations in
 * one of several modes, chosen by the "keyCompanyAction" argument. OnCreateView reads the
 * arguments and wires the add button. Populate then, only when a network is available, sets up the
 * search bar and add button for that mode and starts the matching loader. Each loader fetches on a
 * background thread, then uses RunOnUiThread to store the list, build a new
 * CompanyLocationsAdapter from a dictionary of location lists, and attach row handlers. Error
 * statuses become toasts, and a passport-key error also sends the user to login.
 */
using System;
using System.Threading;
using System.Collections.Generic;

using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.App;
using Android.Views;
using Android.Widget;

using TalriTix.Core;
using TalriTix.Core.ViewModels.Global;

using XamSvg;

namespace TalriTix.Droid
{
	/// <summary>
	/// Views such as recyclerView, searchView, floatingButton, emptyView, swipeToRefreshLayout,
	/// progressDialog and rootView are used unqualified here, so they come from the base fragment,
	/// as do myContext, myMasterActivity, textForSearch, searchItem and connectionON.
	/// </summary>
	public class CompanyLocationsListFragment : MasterFragment_ListAndSearchWithFab
	{
        /// <summary>
        /// Full set from the most recent load. Every successful or empty load replaces it rather
        /// than merging into it. DoFilter searches it, and DeselectLocation rebuilds the list from
        /// it when no search is expanded.
        /// </summary>
        private List<LocationForList> companyLocationList;
        /// <summary>
        /// Subset produced by DoFilter. The by-code and by-group loaders point it at the same
        /// instance as companyLocationList, so DeselectLocation has a list to rebuild from before
        /// any filter runs.
        /// </summary>
        private List<LocationForList> companyLocationFilterList;
		/// <summary>
		/// Row that the edit and delete dialog actions act on. It starts as an empty
		/// LocationForList, and DeselectLocation resets it to a new empty one.
		/// </summary>
		private LocationForList locationSelected = new LocationForList();
        /// <summary>
        /// Set to this in OnCreateView so Populate can register the fragment on the
        /// LocationsListActivity host in the by-code and by-group modes.
        /// </summary>
        private CompanyLocationsListFragment myCompanyLocationsListFragment_self;
        /// <summary>
        /// Mode string read from the arguments. Populate switches on it, and DoFilter and
        /// DoLocalSearch compare it to choose row handlers.
        /// </summary>
        private string companiesAction;
        private string projectKey;
        /// <summary>
        /// Filled only in the by-code and send-communication modes; it stays null otherwise.
        /// </summary>
        private string codeId;
        private string groupId;
        /// <summary>
        /// Kept in a field so the UI-thread callback in HandleButtonDeleteLocationClick can read
        /// the result of the background delete.
        /// </summary>
        private Response responseDeleteLocation;
        /// <summary>
        /// Cached response for ShowCompanyLocationByProjectAndByCode. It is reused on later calls
        /// until a pull-to-refresh clears it.
        /// </summary>
        private Response<List<LocationForList>, LocationForList> companyLocationByProjectAndByCode;
        /// <summary>
        /// Row picked by the last click or long click. A long click copies it into locationSelected
        /// only when the action dialog is actually shown.
        /// </summary>
        private LocationForList newLocationSelected;
        /// <summary>
        /// Rebuilt on every load, filter and deselect. The click handlers map positions through
        /// GetItem on this field, so a position always refers to the adapter attached most
        /// recently.
        /// </summary>
        private CompanyLocationsAdapter companyLocationsAdapter;
        private SearchItemListener searchItemListener;


        /// <summary>
        /// Runs the base implementation first, then returns the inherited rootView rather than the
        /// value the base call returns. Loading is left to Populate.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            myCompanyLocationsListFragment_self = this;

            projectKey = Arguments.GetString(ZALLENEXGlobal.ProjectId);
            companiesAction = Arguments.GetString("keyCompanyAction");

			// Only the modes that need an extra value read one; alphabetical mode needs none. An
			// unknown action reads nothing, and Populate later matches no case, so no list is
			// loaded. Each key is read exactly as spelled, so callers must use the same casing,
			// including "KeyGroupId".
			switch (companiesAction)
			{
				case "CompaniesByAlphaAction":
					break;
				case "CompaniesByTextSearchAction":
					textForSearch = Arguments.GetString("keyCompanyTextForSearch");
					break;
				case "CompaniesByCodeAction":
					codeId = Arguments.GetString("keyCodeId");
					break;
				case "CompaniesByGroupAction":
					groupId = Arguments.GetString("KeyGroupId");
					break;
                // Send-communication mode reads the same code key as by-code mode.
                case "keyCompanyLocationFromSendCommunication":
                    codeId = Arguments.GetString("keyCodeId");
                    break;
			}

            // Renders the SVG drawable to a 30 by 30 bitmap for the floating action button.
            Bitmap addIcon = SvgFactory.GetBitmap(this.Resources, Resource.Drawable.round_add_white_36, 30, 30, null, default(XamSvg.Shared.Cross.SvgFillMode));
            floatingButton.SetImageBitmap(addIcon);
            // Opens the location editor in ADD mode with empty details. Whether the button is
            // visible at all is decided later, in Populate.
            floatingButton.Click += delegate(object sender, EventArgs e)
            {
                CompanyLocationEditActivity.SetAndStartActivity(myContext, CompanyEditActions.ADD, new CompanyLocationDetails(), false);
            };
            
			// Starts empty, so a filter run before any load finishes searches an empty list rather
			// than a null one.
			companyLocationList = new List<LocationForList>();

			return rootView;
        }


		/// <summary>
		/// Called to load or reload the list, including after a successful delete. With no network
		/// it does nothing: no toast, and the current list stays as it is.
		/// </summary>
		public override void Populate()
		{
			connectionON = UtilitiesHelper.CheckForNetwork(myContext);
			if (connectionON)
			{
				switch (companiesAction)
				{
					// The search bar is hidden. The add button appears only when the user may add
					// both a company and a location; this same check repeats in each
					// LocationsListActivity mode.
					case "CompaniesByAlphaAction":

						linearLayoutSearch.Visibility = ViewStates.Gone;
                        if (User.Instance.CanAddCompany () && User.Instance.CanAddLocation ())
                        {
                            floatingButton.Visibility = ViewStates.Visible;
                        }
                        else 
                        {
                            floatingButton.Visibility = ViewStates.Gone;
                        }

						ShowCompanyLocationsByAlpha();
						break;
					
                    // The search bar is shown and prefilled with textForSearch. Passing false to
                    // SetQuery fills the box without firing a submit, so the server search is
                    // started directly through DoLocalSearch instead.
                    case "CompaniesByTextSearchAction":
					
					    linearLayoutSearch.Visibility = ViewStates.Visible;
						UtilitiesHelper.CustomizeSearch_ForWhiteBackground(linearLayoutSearch, myContext, searchView, false);
						searchView.Iconified = false;
						searchView.ClearFocus();
						searchView.SetQuery(textForSearch, false);

						DoLocalSearch(textForSearch);

                        if (User.Instance.CanAddCompany() && User.Instance.CanAddLocation())
                        {
                            floatingButton.Visibility = ViewStates.Visible;
                        }
                        else 
                        {
                            floatingButton.Visibility = ViewStates.Gone;
                        }
					
				        // Removing before adding keeps exactly one subscription, because delegates
				        // to the same method on the same instance compare equal. Repeated Populate
				        // calls therefore do not run the search twice per submit.
				        searchView.QueryTextSubmit -= new EventHandler<SearchView.QueryTextSubmitEventArgs>(OnQueryTextSubmit);
				        searchView.QueryTextSubmit += new EventHandler<SearchView.QueryTextSubmitEventArgs>(OnQueryTextSubmit);
					
				        // Cleared here because DoLocalSearch never resets the refresh indicator
				        // itself.
				        swipeToRefreshLayout.Refreshing = false;
						break;
					
                    // The cast below requires the host to be LocationsListActivity. The fragment
                    // registers itself there before the load starts; the by-group case does the
                    // same.
                    case "CompaniesByCodeAction":

						linearLayoutSearch.Visibility = ViewStates.Gone;
                        if (User.Instance.CanAddCompany() && User.Instance.CanAddLocation())
                        {
                            floatingButton.Visibility = ViewStates.Visible;
                        }
                        else 
                        {
                            floatingButton.Visibility = ViewStates.Gone;
                        }

						((LocationsListActivity)myContext).companyLocationsListFragment = myCompanyLocationsListFragment_self;

                        ShowCompanyLocationsByCode();
						break;
					
                    case "CompaniesByGroupAction":

						linearLayoutSearch.Visibility = ViewStates.Gone;
                        if (User.Instance.CanAddCompany() && User.Instance.CanAddLocation())
                        {
                            floatingButton.Visibility = ViewStates.Visible;
                        }
                        else 
                        {
                            floatingButton.Visibility = ViewStates.Gone;
                        }

						((LocationsListActivity)myContext).companyLocationsListFragment = myCompanyLocationsListFragment_self;
						ShowCompanyLocationsByGroup();
						break;
					
                    // Acts only when the host's runtime type is exactly
                    // InvitationCreationActivity, since GetType equality does not match
                    // subclasses. Otherwise this mode shows nothing.
                    case "keyCompanyLocationFromSendCommunication":
					
						if (myContext.GetType() == typeof(InvitationCreationActivity))
						{
							InvitationCreationActivity myInvitationActivity = (InvitationCreationActivity)myContext;
							
							linearLayoutSearch.Visibility = ViewStates.Visible;
							searchView.RequestFocus();

							// The empty view with the prompt to search for a company is shown by
							// default. It is hidden only if the host activity already holds
							// locations.
							emptyView.Visibility = ViewStates.Visible;
							myMasterActivity.ZALLENEXTitle = BidProjectDetailString.LabelTitleSendInvitation;
							textViewEmptyMessage.Text = BidProjectDetailString.LabelPleaseSearchCompany;
							
							// When the host already holds results, the fragment reuses its list
							// and dictionary instead of fetching. Taps then go to the invitation
							// flow rather than to location details.
							if (myInvitationActivity.companyLocationList.Count > 0)
							{
								emptyView.Visibility = ViewStates.Gone;

								companyLocationList = myInvitationActivity.companyLocationList;
								companyLocationsAdapter = new CompanyLocationsAdapter(myContext, myInvitationActivity.companyLocationsDictionary);
								recyclerView.SetAdapter(companyLocationsAdapter);

								companyLocationsAdapter.ItemClick += HandleLocationRowClickFromInvited;
							}
							
							searchView.QueryTextSubmit -= new EventHandler<SearchView.QueryTextSubmitEventArgs>(OnQueryTextSubmit);
							searchView.QueryTextSubmit += new EventHandler<SearchView.QueryTextSubmitEventArgs>(OnQueryTextSubmit);
						}
						
                        break;
				}
			}
		}


        /// <summary>
        /// Submitting a query runs a new server search, not a local filter. Handled is set to false
        /// so the SearchView's own submit handling still runs.
        /// </summary>
        void OnQueryTextSubmit(object sender, SearchView.QueryTextSubmitEventArgs e)
        {
            var text = e.Query;
            e.Handled = false;

            DoLocalSearch(text);
        }


        /// <summary>
        /// Shows a progress dialog and fetches all locations on a new thread. It then handles the
        /// status on the UI thread and always hides the dialog, clears focus and stops the refresh
        /// indicator.
        /// </summary>
        public void ShowCompanyLocationsByAlpha()
        {
            progressDialog = CustomDialog.ShowProgressDialog(myContext, GeneralString.LabelPleaseWait);

            new Thread(() =>
            {
                // Blocking data call; it runs here so the UI thread is not held while it waits.
                Response<List<LocationForList>, LocationForList> companyLocationsByAlphaResponse = LocationDA.GetCompanyLocationsByAlpha();

                // Views may only be changed on the UI thread, so all handling of the result is
                // posted there.
                myContext.RunOnUiThread(() =>
                {
                    switch (companyLocationsByAlphaResponse.Status)
                    {
                        case StatusCode.Successful:
                            // The adapter is built from the response's prepared Dictionary. The
                            // flat list is kept only so DoFilter and DeselectLocation can work
                            // from it later.
                            companyLocationList = companyLocationsByAlphaResponse.ResponseObject;
                            companyLocationsAdapter = new CompanyLocationsAdapter(myContext, companyLocationsByAlphaResponse.Dictionary);
                            recyclerView.SetAdapter(companyLocationsAdapter);
                            companyLocationsAdapter.ItemClick += HandleLocationRowClick;
                            companyLocationsAdapter.ItemLongClick += HandleLocationRowLongClick;
                            break;

                        // An empty result replaces the list with an empty one, so later filtering
                        // finds nothing, and shows the empty view.
                        case StatusCode.EmptyResponseException:
                            companyLocationList = new List<LocationForList>();
                            emptyView.Visibility = ViewStates.Visible;
                            break;
                        case StatusCode.PassportKeyError:
                            Toast.MakeText(myContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                            LoginActivity.GoToLogin(myContext);
                            break;
                        case StatusCode.AuthorizationError:
                            Toast.MakeText(myContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                            break;
                        case StatusCode.ClientError:
                            Toast.MakeText(myContext, GeneralString.LabelClientError, ToastLength.Long).Show();
                            break;
                        // Statuses without their own case land here. The server's message is shown
                        // when there is an error object. Otherwise the status name is shown; for
                        // example, a NetworkError with no error object shows "NetworkError"
                        // followed by GeneralString.LabelError.
                        default:
                            if (companyLocationsByAlphaResponse.ErrorResponseObject != null)
                            {
                                Toast.MakeText(myContext, companyLocationsByAlphaResponse.ErrorResponseObject.message, ToastLength.Long).Show();
                            }
                            else
                            {
                                Toast.MakeText(myContext, companyLocationsByAlphaResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
                            }
                            break;
                    }

                    progressDialog.Hide();
                    searchView.ClearFocus();
                    swipeToRefreshLayout.Refreshing = false;

                    // Casts the host to LocationsListActivity and collapses its search action view
                    // if that item exists.
                    if (((LocationsListActivity)myContext).searchItem != null)
                    {
                        ((LocationsListActivity)myContext).searchItem.CollapseActionView();
                    }
                });
            }).Start();

            // Subscribed when the method is called, not when the load finishes. Typing before the
            // data arrives filters whatever companyLocationList holds at that moment, which at
            // first is the empty list set in OnCreateView.
            searchView.QueryTextChange += (sender, e) =>
            {
                string text = e.NewText.ToLower();
                DoFilter(text);
            };

            // In this mode a submit only drops focus and reapplies the white-background search
            // style; no server search runs.
            searchView.QueryTextSubmit += (sender, e) =>
            {
                searchView.ClearFocus();
                UtilitiesHelper.CustomizeSearch_ForWhiteBackground(linearLayoutSearch, myContext, searchView, false);
            };
        }


        /// <summary>
        /// Same flow as the alphabetical loader, with two differences: the fetch is wrapped in a
        /// FormatException handler, and live filtering is attached only after a successful load.
        /// </summary>
        public void ShowCompanyLocationsByCode()
        {
            progressDialog = CustomDialog.ShowProgressDialog(myContext, GeneralString.LabelPleaseWait);

            new Thread(() =>
            {
                // The try covers only code running on the worker thread. Exceptions thrown later
                // inside the RunOnUiThread callback run on the UI thread and are not caught here.
                try
                {
                    Response<List<LocationForList>, LocationForList> companyLocationsByCodeResponse = LocationDA.GetCompanyLocationsByCode(codeId);
                    
                    myContext.RunOnUiThread(() =>
                    {
                        if (companyLocationsByCodeResponse.Status == StatusCode.Successful)
                        {
                            emptyView.Visibility = ViewStates.Gone;

                            companyLocationList = companyLocationsByCodeResponse.ResponseObject;
                            // Both fields refer to the same list instance until DoFilter assigns a
                            // new filtered list.
                            companyLocationFilterList = companyLocationList;

                            companyLocationsAdapter = new CompanyLocationsAdapter(myContext, companyLocationsByCodeResponse.Dictionary);

                            recyclerView.SetAdapter(companyLocationsAdapter);
                            companyLocationsAdapter.ItemClick += HandleLocationRowClick;
                            companyLocationsAdapter.ItemLongClick += HandleLocationRowLongClick;

                            // Filtering is wired only once a successful load has provided data to
                            // filter.
                            searchView.QueryTextChange += (sender, e) =>
                            {
                                string text = e.NewText.ToLower();
                                DoFilter(text);
                            };
                        }
                        else
                        {
                            switch (companyLocationsByCodeResponse.Status)
                            {
                                // Besides the empty case, this switch handles errors the same way
                                // as the alphabetical loader.
                                case StatusCode.EmptyResponseException:
                                    companyLocationList = new List<LocationForList>();
                                    companyLocationFilterList = companyLocationList;
                                    emptyView.Visibility = ViewStates.Visible;
                                    break;
                                case StatusCode.PassportKeyError:
                                    Toast.MakeText(myContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                                    LoginActivity.GoToLogin(myContext);
                                    break;
                                case StatusCode.AuthorizationError:
                                    Toast.MakeText(myContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                                    break;
                                case StatusCode.ClientError:
                                    Toast.MakeText(myContext, GeneralString.LabelClientError, ToastLength.Long).Show();
                                    break;
                                default:
                                    if (companyLocationsByCodeResponse.ErrorResponseObject != null)
                                    {
                                        Toast.MakeText(myContext, companyLocationsByCodeResponse.ErrorResponseObject.message, ToastLength.Long).Show();
                                    }
                                    else
                                    {
                                        Toast.MakeText(myContext, companyLocationsByCodeResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
                                    }
                                    break;
                            }
                        }
                        
                        progressDialog.Hide();
                        searchView.ClearFocus();
                        swipeToRefreshLayout.Refreshing = false;
                        
                        if (((LocationsListActivity)myContext).searchItem != null)
                        {
                            ((LocationsListActivity)myContext).searchItem.CollapseActionView();
                        }
                    });
                }
                catch (FormatException)
                {
                    // On a FormatException from the fetch, the failure is reported as a
                    // serialization error. The progress dialog and refresh indicator are cleared,
                    // but the search action view is left as it is.
                    myContext.RunOnUiThread(() =>
                    {
                        Toast.MakeText(myContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
                        progressDialog.Hide();
                        swipeToRefreshLayout.Refreshing = false;
                    });
                }
            }).Start();
        }


		/// <summary>
		/// Loads the locations of the group given by groupId. This response carries only a flat
		/// list, with no prepared dictionary.
		/// </summary>
		public void ShowCompanyLocationsByGroup()
		{
			progressDialog = CustomDialog.ShowProgressDialog(myContext, GeneralString.LabelPleaseWait);
			
			new Thread(() =>
			           {
				try
				{
					Response<List<LocationForList>> companyLocationsByGroupResponse = CompanyGroupDA.GetCompanyGroupsLocation(groupId);

					myContext.RunOnUiThread(() =>
					                        {
						if (companyLocationsByGroupResponse.Status == StatusCode.Successful)
						{
							emptyView.Visibility = ViewStates.Gone;
							// Builds the dictionary locally with an empty filter string, where the
							// other loaders take it from the response.
							Dictionary <string, List<LocationForList>> companyLocationsDictionary = LocationDA.GetCompanyLocationsIndexedTable(companyLocationsByGroupResponse.ResponseObject, String.Empty);
							companyLocationList = companyLocationsByGroupResponse.ResponseObject;
							companyLocationFilterList = companyLocationList;

							companyLocationsAdapter = new CompanyLocationsAdapter(myContext, companyLocationsDictionary);
							recyclerView.SetAdapter(companyLocationsAdapter);
							companyLocationsAdapter.ItemClick += HandleLocationRowClick;
							companyLocationsAdapter.ItemLongClick += HandleLocationRowLongClick;

							searchView.QueryTextChange += (sender, e) =>
							{
								string text = e.NewText.ToLower();
								DoFilter(text);
							};
						}
						else
						{
							// Error statuses are handled the same way as in the by-code loader.
							switch (companyLocationsByGroupResponse.Status)
							{
								case StatusCode.EmptyResponseException:
									companyLocationList = new List<LocationForList>();
									companyLocationFilterList = companyLocationList;
									emptyView.Visibility = ViewStates.Visible;
									break;
								case StatusCode.PassportKeyError:
									Toast.MakeText(myContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
									LoginActivity.GoToLogin(myContext);
									break;
								case StatusCode.AuthorizationError:
									Toast.MakeText(myContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
									break;
								case StatusCode.ClientError:
									Toast.MakeText(myContext, GeneralString.LabelClientError, ToastLength.Long).Show();
									break;
								default:
									if (companyLocationsByGroupResponse.ErrorResponseObject != null)
									{
										Toast.MakeText(myContext, companyLocationsByGroupResponse.ErrorResponseObject.message, ToastLength.Long).Show();
									}
									else
									{
										Toast.MakeText(myContext, companyLocationsByGroupResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
									}
									break;
							}
						}

						progressDialog.Hide();
						searchView.ClearFocus();
						swipeToRefreshLayout.Refreshing = false;

						if (((LocationsListActivity)myContext).searchItem != null)
						{
							((LocationsListActivity)myContext).searchItem.CollapseActionView();
						}
					});
				}
				catch (FormatException)
				{
					// Same recovery as the by-code loader: toast, then hide the progress dialog
					// and stop refreshing.
					myContext.RunOnUiThread(() =>
					{
						Toast.MakeText(myContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
						progressDialog.Hide();
						swipeToRefreshLayout.Refreshing = false;
					});
				}
			}).Start();
		}


        /// <summary>
        /// Loads the locations for projectKey and codeId, reusing the cached response when it can.
        /// A pull-to-refresh clears the cache and forces a new fetch. With a cached empty result
        /// the empty view is shown; any other cached status is rendered through
        /// LoadViewsOfCompanyLocationByProjectAndByCode without a network call.
        /// </summary>
        private void ShowCompanyLocationByProjectAndByCode()
        {
            linearLayoutSearch.Visibility = ViewStates.Gone;

            if (swipeToRefreshLayout.Refreshing)
            {
                companyLocationByProjectAndByCode = null;
            }
            
            if (companyLocationByProjectAndByCode != null)
            {
                if (companyLocationByProjectAndByCode.Status == StatusCode.EmptyResponseException)
                {
                    companyLocationList = new List<LocationForList>();
                    emptyView.Visibility = ViewStates.Visible;
                }
                else
                {
                    LoadViewsOfCompanyLocationByProjectAndByCode();
                }

                return;
            }

            progressDialog = CustomDialog.ShowProgressDialog(myContext, GeneralString.LabelPleaseWait);

            new Thread(() =>
                {
                    // Stored in the field rather than a local, so the next call can reuse this
                    // response.
                    companyLocationByProjectAndByCode = LocationDA.GetCompanyLocationCodes(projectKey, codeId);

                    myContext.RunOnUiThread(() =>
                    {
                        // Reset before the switch, so a failed status leaves an empty list rather
                        // than data from an earlier load.
                        companyLocationList = new List<LocationForList>();

                        switch (companyLocationByProjectAndByCode.Status)
                        {
                            case StatusCode.Successful:
                                LoadViewsOfCompanyLocationByProjectAndByCode();
                                break;

                            case StatusCode.EmptyResponseException:
                                companyLocationList = new List<LocationForList>();
                                emptyView.Visibility = ViewStates.Visible;
                                break;
                            // Unlike the other loaders, this switch reports serialization and
                            // network errors with their own messages.
                            case StatusCode.SerializationError:
                                Toast.MakeText(myContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
                                break;
                            case StatusCode.NetworkError:
                                Toast.MakeText(myContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                                break;
                            case StatusCode.PassportKeyError:
                                Toast.MakeText(myContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                                LoginActivity.GoToLogin(myContext);
                                break;
                            case StatusCode.AuthorizationError:
                                Toast.MakeText(myContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                                break;
                            case StatusCode.ClientError:
                                Toast.MakeText(myContext, GeneralString.LabelClientError, ToastLength.Long).Show();
                                break;
                            default:
                                if (companyLocationByProjectAndByCode.ErrorResponseObject != null)
                                {
                                    Toast.MakeText(myContext, companyLocationByProjectAndByCode.ErrorResponseObject.message, ToastLength.Long).Show();
                                }
                                else
                                {
                                    Toast.MakeText(myContext, companyLocationByProjectAndByCode.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
                                }

                                break;
                        }

                        // Only the dialog and refresh indicator are cleared here; search focus and
                        // the action view are not touched.
                        progressDialog.Hide();
                        swipeToRefreshLayout.Refreshing = false;

                    });
                }).Start();
        }


        /// <summary>
        /// Shows the list and prepared dictionary from the cached project-and-code response. Unlike
        /// the other loaders, it subscribes no row click handlers.
        /// </summary>
        private void LoadViewsOfCompanyLocationByProjectAndByCode()
        {
            emptyView.Visibility = ViewStates.Gone;
            companyLocationList = companyLocationByProjectAndByCode.ResponseObject;
            
            companyLocationsAdapter = new CompanyLocationsAdapter(myContext, companyLocationByProjectAndByCode.Dictionary);
            recyclerView.SetAdapter(companyLocationsAdapter);
        }


		/// <summary>
		/// Matches locations by a case-insensitive substring of the text "companyName
		/// (locationName)". For example, "acme (n" matches a company "ACME" with location "North",
		/// because the combined lowercase text is "acme (north)". An empty filter matches every
		/// location.
		/// </summary>
		public void DoFilter(string filter)
		{
			// Realiza el filtro del texto en las celdas de la tabla
            companyLocationFilterList = companyLocationList.FindAll(companyLocation =>
            {
                filter = filter.ToLower();
                return (companyLocation.companyName + " (" + companyLocation.locationName + ")").ToLower().Contains(filter);
            });

            // With no matches, the empty-search message is shown and the previous adapter stays
            // attached behind the empty view.
            if (companyLocationFilterList.Count == 0)
			{
				textViewEmptyMessage.Text = GeneralString.LabelFeedbackEmptySearch;
				emptyView.Visibility = ViewStates.Visible;
			}
			else
			{
				emptyView.Visibility = ViewStates.Gone;
				// The filter string is passed to GetCompanyLocationsIndexedTable here, while
				// DeselectLocation passes String.Empty.
				companyLocationsAdapter = new CompanyLocationsAdapter(myContext, LocationDA.GetCompanyLocationsIndexedTable(companyLocationFilterList, filter));
				recyclerView.SetAdapter(companyLocationsAdapter);

                // Each new adapter starts with no subscribers, so removing a handler it does not
                // have changes nothing. This branch ensures send-communication rows lead only to
                // the invitation flow, and all other modes lead to details and the long-press
                // menu.
                if (companiesAction == "keyCompanyLocationFromSendCommunication")
                {
                    companyLocationsAdapter.ItemClick -= HandleLocationRowClick;
                    companyLocationsAdapter.ItemLongClick -= HandleLocationRowLongClick;
                    companyLocationsAdapter.ItemClick += HandleLocationRowClickFromInvited;
                }
                else
                {
                    companyLocationsAdapter.ItemClick += HandleLocationRowClick;
                    companyLocationsAdapter.ItemLongClick += HandleLocationRowLongClick;
                    companyLocationsAdapter.ItemClick -= HandleLocationRowClickFromInvited;
                }
			}
		}

		
		/// <summary>
		/// Runs a server-side text search with the lowercased query and replaces the list with the
		/// results. With no network it does nothing and shows no message.
		/// </summary>
		private void DoLocalSearch(string localTextForSearch)
		{
			localTextForSearch = localTextForSearch.ToLower();

			connectionON = UtilitiesHelper.CheckForNetwork(myContext);
			if (connectionON)
            {
                progressDialog = CustomDialog.ShowProgressDialog(myContext, GeneralString.LabelPleaseWait);

				new Thread(() =>
				           {
					// Blocking server search on the worker thread; only the UI updates are posted
					// back.
					Response<List<LocationForList>, LocationForList> companyLocationsByTextResponse = LocationDA.GetCompanyLocationsByText(localTextForSearch);

					myContext.RunOnUiThread(() =>
					                        {
						switch (companyLocationsByTextResponse.Status)
						{
							case StatusCode.Successful:
								emptyView.Visibility = ViewStates.Gone;
								companyLocationList = companyLocationsByTextResponse.ResponseObject;
								companyLocationsAdapter = new CompanyLocationsAdapter(myContext, companyLocationsByTextResponse.Dictionary);
								recyclerView.SetAdapter(companyLocationsAdapter);

                                // Row handlers are chosen the same way as in DoFilter, based on
                                // the current mode.
                                if (companiesAction == "keyCompanyLocationFromSendCommunication")
                                {
									companyLocationsAdapter.ItemClick -= HandleLocationRowClick;
                                    companyLocationsAdapter.ItemLongClick -= HandleLocationRowLongClick;
                                    companyLocationsAdapter.ItemClick += HandleLocationRowClickFromInvited;
                                }
                                else
                                {
                                    companyLocationsAdapter.ItemClick += HandleLocationRowClick;
                                    companyLocationsAdapter.ItemLongClick += HandleLocationRowLongClick;
                                    companyLocationsAdapter.ItemClick -= HandleLocationRowClickFromInvited;
                                }
								
                                break;

							// An empty result shows the empty-search message, not the generic
							// empty view text.
							case StatusCode.EmptyResponseException:
								companyLocationList = new List<LocationForList>();
								emptyView.Visibility = ViewStates.Visible;
								textViewEmptyMessage.Text = GeneralString.LabelFeedbackEmptySearch;
								break;
							case StatusCode.PassportKeyError:
								Toast.MakeText(myContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
								LoginActivity.GoToLogin(myContext);
								break;
							case StatusCode.AuthorizationError:
								Toast.MakeText(myContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
								break;
							case StatusCode.ClientError:
								Toast.MakeText(myContext, GeneralString.LabelClientError, ToastLength.Long).Show();
								break;
							default:
								if (companyLocationsByTextResponse.ErrorResponseObject != null)
								{
									Toast.MakeText(myContext, companyLocationsByTextResponse.ErrorResponseObject.message, ToastLength.Long).Show();
								}
								else
								{
									Toast.MakeText(myContext, companyLocationsByTextResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
								}
								break;
						}

						progressDialog.Hide();
						searchView.ClearFocus();

                        // Only send-communication mode with a null textForSearch casts the host to
                        // InvitationCreationActivity. Every other combination casts it to
                        // LocationsListActivity, so the host must be of that type.
                        IMenuItem searchItem = (companiesAction == "keyCompanyLocationFromSendCommunication" && textForSearch == null) ? ((InvitationCreationActivity)myContext).searchItem : ((LocationsListActivity)myContext).searchItem;
						if (searchItem != null)
						{
							searchItem.CollapseActionView();
						}
					});
				}).Start();
			}
		}


		/// <summary>
		/// Maps the tapped position through the current adapter and passes the chosen location to
		/// the invitation host, which opens its send fragment.
		/// </summary>
		public void HandleLocationRowClickFromInvited(object sender, int position)
		{
			newLocationSelected = companyLocationsAdapter.GetItem(position);
			locationSelected = newLocationSelected;
			string locationName = locationSelected.GetCompanyLocationName();
			
            ((InvitationCreationActivity)myContext).SetAndStartInvitationSendFragment(locationSelected);
		}


		public void HandleLocationRowLongClickFromInvited(object sender, AdapterView.ItemLongClickEventArgs e)
		{
		}


		/// <summary>
		/// Opens the detail screen for the tapped row. Its title has the form "Company (Location)",
		/// for example "Acme (North)". The list is then rebuilt through DeselectLocation.
		/// </summary>
		public void HandleLocationRowClick(object sender, int position)
		{
			newLocationSelected = companyLocationsAdapter.GetItem(position);
			locationSelected = newLocationSelected;
			string companyLocationTitle = locationSelected.companyName + " (" + locationSelected.locationName + ")";

            LocationDetailActivity.SetAndStartActivity(myContext, locationSelected.locationKey, companyLocationTitle, false, null);
            DeselectLocation();
		}


		/// <summary>
		/// The dialog appears only if the user can manage or delete this location, and only under
		/// the LeftButtons check below. It includes Edit only with manage permission and Delete
		/// only with delete permission, so it may offer one or both.
		/// </summary>
		public void HandleLocationRowLongClick(object sender, int position)
		{
			newLocationSelected = companyLocationsAdapter.GetItem(position);
            
            if (User.Instance.CanManageCompanyLocation(newLocationSelected.locationKey) || User.Instance.CanDeleteCompany(newLocationSelected.locationKey))
            {
                // Muestra las opciones del diálogo, solo en el caso de que no se tenga la pantalla detalle abierta.
                if (myMasterActivity.LeftButtons.Count <= 1)
                {
                    // Copied into locationSelected only here, so the Edit and Delete actions act
                    // on exactly this row.
                    locationSelected = newLocationSelected;

                    Android.App.AlertDialog.Builder alertDialog = new Android.App.AlertDialog.Builder(myContext);
                    alertDialog.SetTitle(locationSelected.GetCompanyLocationName());

                    if (User.Instance.CanManageCompanyLocation(newLocationSelected.locationKey))
                    {
                        alertDialog.SetNegativeButton(GeneralString.LabelEdit, (senderAlert, args) =>
                        {
                            HandleButtonEditLocationClick();
                        });
                    }
                    if (User.Instance.CanDeleteCompany(newLocationSelected.locationKey))
                    {
                        alertDialog.SetPositiveButton(GeneralString.LabelDelete, (senderAlert, args) =>
                        {
                            HandleButtonDeleteLocationClick();
                        });
                    }
                    
                    // Cancel disposes the builder and does nothing else; the selection is not
                    // reset.
                    alertDialog.SetNeutralButton(GeneralString.LabelCancel, (senderAlert, args) =>
                    {
                        alertDialog.Dispose();
                    });

                    alertDialog.Show();
                }
            }
		}


		/// <summary>
		/// Clears the selection by rebuilding the list with a fresh adapter. It uses the filtered
		/// list while the search view is expanded and the full list otherwise. With nothing to
		/// show, it only shows the empty view and keeps the current adapter. The host must be a
		/// LocationsListActivity, because searchItem is read through that cast.
		/// </summary>
		private void DeselectLocation()
		{
            locationSelected = new LocationForList();

            // Deselecciona la celda
            searchItem = ((LocationsListActivity)myContext).searchItem;
            if (searchItem.IsActionViewExpanded)
            {
                // Trata de deseleccionar el item de la tabla con texto de filtro.
                if (companyLocationFilterList.Count > 0)
                {
                    emptyView.Visibility = ViewStates.Gone;
                    // Rebuilt with an empty filter string, whatever text is in the search box,
                    // with detail and long-press handlers attached.
                    Dictionary<string, List<LocationForList>> myCompanyLocationsDictionary = LocationDA.GetCompanyLocationsIndexedTable(companyLocationFilterList, String.Empty);
                    companyLocationsAdapter = new CompanyLocationsAdapter(myContext, myCompanyLocationsDictionary);

                    recyclerView.SetAdapter(companyLocationsAdapter);
                    companyLocationsAdapter.ItemClick += HandleLocationRowClick;
                    companyLocationsAdapter.ItemLongClick += HandleLocationRowLongClick;
                }
                else
                {
                    emptyView.Visibility = ViewStates.Visible;
                }
            }
            else
            {
                // Trata de deseleccionar el item de la tabla sin filtro.
                if (companyLocationList.Count > 0)
                {
                    emptyView.Visibility = ViewStates.Gone;
                    Dictionary<string, List<LocationForList>> myCompanyLocationsDictionary = LocationDA.GetCompanyLocationsIndexedTable(companyLocationList, String.Empty);
                    companyLocationsAdapter = new CompanyLocationsAdapter(myContext, myCompanyLocationsDictionary);

                    recyclerView.SetAdapter(companyLocationsAdapter);
                    companyLocationsAdapter.ItemClick += HandleLocationRowClick;
                    companyLocationsAdapter.ItemLongClick += HandleLocationRowLongClick;
                }
                else
                {
                    emptyView.Visibility = ViewStates.Visible;
                }
            }
		}


        /// <summary>
        /// Opens the editor in EDIT_WITH_COMPANY mode, seeded only with the selected location's key
        /// and name.
        /// </summary>
        private void HandleButtonEditLocationClick()
        {
            CompanyLocationDetails myCompanyLocationDetails = new CompanyLocationDetails();
            myCompanyLocationDetails.locationInformation.SetLocationKey(locationSelected.locationKey);
            myCompanyLocationDetails.locationInformation.SetLocationName(locationSelected.locationName);

            CompanyLocationEditActivity.SetAndStartActivity(myContext, CompanyEditActions.EDIT_WITH_COMPANY, myCompanyLocationDetails, false);
        }


        /// <summary>
        /// After a network check and a confirmation dialog naming the location, deletes
        /// locationSelected on a background thread. On success the row is removed locally and
        /// Populate reloads the list from the server. With no network the method does nothing.
        /// </summary>
        private void HandleButtonDeleteLocationClick()
        {
            connectionON = UtilitiesHelper.CheckForNetwork(myContext);
            if (connectionON)
            {
                Android.App.AlertDialog.Builder alertDialog = CustomDialog.ShowAlertDialog(myContext, CompanyDetailString.LabelAlertDeleteLocation, locationSelected.locationName);

                alertDialog.SetPositiveButton(GeneralString.LabelOk, (senderAlert, args) =>
                {
                    progressDialog = CustomDialog.ShowProgressDialog(myContext, GeneralString.LabelPleaseWait);
                    new Thread(() =>
                    {
                        // locationSelected is read on the worker thread when it runs, so it must
                        // still hold the row the user confirmed.
                        responseDeleteLocation = LocationDA.DeleteCompanyLocation(locationSelected.locationKey);

                        myContext.RunOnUiThread(() =>
                        {
                            switch (responseDeleteLocation.Status)
							{
								case StatusCode.Successful:
                                    Toast.MakeText(myContext, ContactListString.LabelActionSuccessful, ToastLength.Long).Show();
                                    // List.Remove relies on LocationForList equality; Populate
                                    // then replaces the list with a fresh load.
                                    companyLocationList.Remove(locationSelected);
                                    // Hidden before Populate, because Populate can start a loader
                                    // that assigns a new dialog to progressDialog.
                                    progressDialog.Hide();
                                    Populate();
                                    break;
                                case StatusCode.SerializationError:
                                    Toast.MakeText(myContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
                                    break;
                                case StatusCode.NetworkError:
                                    Toast.MakeText(myContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                                    break;
                                case StatusCode.PassportKeyError:
                                    Toast.MakeText(myContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                                    LoginActivity.GoToLogin(myContext);
                                    break;
                                case StatusCode.AuthorizationError:
                                    Toast.MakeText(myContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                                    break;
                                case StatusCode.ClientError:
                                    Toast.MakeText(myContext, GeneralString.LabelClientError, ToastLength.Long).Show();
                                    break;
                                default:
                                    // With no error object, the default case shows no message at
                                    // all.
                                    if (responseDeleteLocation.ErrorResponseObject != null)
                                    {
                                        Toast.MakeText(myContext, responseDeleteLocation.ErrorResponseObject.message, ToastLength.Long).Show();
                                    }

                                    break;
                            }
                            // Runs for every outcome, so the selection is cleared whether or not
                            // the delete succeeded.
                            DeselectLocation();
                            // On error paths the dialog is still showing at this point, so it is
                            // hidden here.
                            if (progressDialog.IsShowing)
                            {
                                progressDialog.Hide();
                            }
                        });
                    }).Start();
                });

                // Cancel disposes the builder and leaves the list and selection unchanged.
                alertDialog.SetNegativeButton(GeneralString.LabelCancel, (senderAlert, args) =>
                {
                    alertDialog.Dispose();
                });

                alertDialog.Show();
            }
        }
    }
}
