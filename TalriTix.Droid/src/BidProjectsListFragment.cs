/*
 * Lists bid projects either from a text search or by project status, depending on the action
 * passed in the fragment arguments. OnCreateView only reads those arguments. Populate, which
 * swipe-to-refresh also calls, picks the mode: search mode reuses a cached text response or starts
 * SearchBidProjectsByName, while list mode fetches by status. Both network calls run on a worker
 * thread and post back through RunOnUiThread. There they build an indexed dictionary, wrap it in a
 * new BidProjectAdapter and attach OnItemClick. projectList keeps the last loaded list so DoFilter
 * can narrow it by title without another request.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.App;
using TalriTix.Core;
using System.Threading;
using Android.Runtime;
using System;
using XamSvg;
using XamSvg.Shared.Cross;

namespace TalriTix.Droid
{
    public class BidProjectsListFragment : MasterFragment_ListAndSearchWithFab
    {
        /// <summary>
        /// Selects Populate's mode: "keyProjectSearch" or "KeyProjectActionSelectBidProject" show
        /// the search UI, "keyProjectList" loads by status, and any other value makes Populate do
        /// nothing.
        /// </summary>
        public string projectAction;
        /// <summary>
        /// Sent unchanged to ProjectDA.GetProjectByStatus in list mode.
        /// </summary>
        public string projectStatusId;
        /// <summary>
        /// Initial query from the arguments; when non-null in search mode it fills the SearchView
        /// and triggers the first search.
        /// </summary>
        private string projectTextForSearch;

        /// <summary>
        /// Last list returned by the server; DoFilter always filters this full list, so successive
        /// filters do not compound.
        /// </summary>
        private List<ProjectForList> projectList;

        private BidProjectAdapter bidProjectAdapter;
        /// <summary>
        /// Cached search result, written on the worker thread and read on the UI thread; Populate
        /// redisplays it instead of searching again unless a swipe refresh has cleared it.
        /// </summary>
        private Response<List<ProjectForList>> projectsByTextResponse;
        private Response<List<ProjectForList>> projectsByStatusResponse;
        /// <summary>
        /// Result of GetProjectIndexedTable, replaced on every load or filter and handed to the
        /// adapter.
        /// </summary>
        private Dictionary<string, List<ProjectForList>> projectForListDictionary;

        /// <summary>
        /// The base call builds rootView, which is returned unchanged. Arguments must be set by the
        /// caller, and the keys must match exactly, including the differing capitalisation of
        /// "keyProjectTextForSearch".
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            //Get Bundle
            projectAction = Arguments.GetString("KeyProjectAction");
            projectStatusId = Arguments.GetString("KeyProjectStatusId");
            projectTextForSearch = Arguments.GetString("keyProjectTextForSearch");

            return rootView;
        }

        public override void SwipeToRefresh_Refresh(object sender, EventArgs e)
        {
            // Only a BidProjectDetailActivity host is read through myContext; for any other host
            // the as-cast yields null and nothing is collapsed.
            IMenuItem searchItem = Activity.GetType() == typeof(BidProjectDetailActivity) ? ((BidProjectDetailActivity)myContext).searchItem : (Activity as BidProjectsListActivity)?.searchItem;
            if (searchItem != null)
            {
                searchItem.CollapseActionView();
            }
            Populate();
        }

        public override void Populate()
        {
            // With no network Populate returns without touching the view.
            connectionON = UtilitiesHelper.CheckForNetwork(Activity);
            if (connectionON)
            {
                if (projectAction == "keyProjectSearch" || projectAction == "KeyProjectActionSelectBidProject")
                {
                    //Filter
                    linearLayoutSearch.Visibility = ViewStates.Visible;

                    //SearchView
                    if (swipeToRefreshLayout.Refreshing)
                    {
                        // Dropping the cache on a swipe refresh makes the branch below search
                        // again with projectTextForSearch rather than redisplay the old response.
                        projectsByTextResponse = null;
                    }

                    UtilitiesHelper.CustomizeSearch_ForWhiteBackground(linearLayoutSearch, Activity, searchView, true);
                    // Iconified = false expands the SearchView, and ClearFocus then keeps the
                    // keyboard from opening on its own.
                    searchView.Iconified = false;
                    searchView.ClearFocus();

                    //Generate list by text
                    if (projectTextForSearch != null && projectsByTextResponse == null)
                    {
                        // Passing false fills the field without raising QueryTextSubmit, so the
                        // search below is not issued twice.
                        searchView.SetQuery(projectTextForSearch, false);
                        SearchBidProjectsByName(projectTextForSearch);
                    }
                    else if (projectsByTextResponse != null)
                    {
                        // Rebuilds the list from the cached response, for example when the
                        // fragment view is recreated.
                        HandleBidProjectSearchResponse();
                    }

                    // Removing before adding keeps exactly one handler however many times Populate
                    // runs.
                    searchView.QueryTextSubmit -= OnSearchQueryTextSubmit;
                    searchView.QueryTextSubmit += OnSearchQueryTextSubmit;

                    // The search finishes asynchronously, so the refresh spinner is stopped here
                    // rather than in its callback.
                    swipeToRefreshLayout.Refreshing = false;
                    //Collapse Search View on Toolbar
                    IMenuItem searchItem = Activity.GetType() == typeof(BidProjectDetailActivity) ? ((BidProjectDetailActivity)myContext).searchItem : null;
                    if (searchItem != null)
                    {
                        searchItem.CollapseActionView();
                    }

                    if (Activity.GetType() == typeof(AddNewFileOrPhotoActivity))
                    {
                        ((AddNewFileOrPhotoActivity)Activity).ClearLeftAndRightButtons(false, true);
                    }
                }
                else if (projectAction == "keyProjectList")
                {
                    //Filter
                    linearLayoutSearch.Visibility = ViewStates.Gone;
                    //Dialogs
                    Android.App.ProgressDialog progressDialogGetByStatus = CustomDialog.ShowProgressDialog(myContext, GeneralString.LabelPleaseWait);
                    // The dialog cannot be closed by a stray touch; only the UI callback dismisses
                    // it, after the response is handled.
                    progressDialogGetByStatus.SetCanceledOnTouchOutside(false);
                    // The network call stays off the UI thread; every view change happens inside
                    // RunOnUiThread.
                    new Thread(new ThreadStart(delegate
                    {
                        //Get bid projects by status
                        projectsByStatusResponse = ProjectDA.GetProjectByStatus(projectStatusId);
                        //Generate list
                        myContext.RunOnUiThread(() =>
                        {
                            // Only a successful response replaces projectList; on failure the
                            // previous list and adapter stay on screen.
                            if (projectsByStatusResponse.Status == StatusCode.Successful)
                            {
                                projectList = projectsByStatusResponse.ResponseObject;

                                //Create Dictionary
                                projectForListDictionary = ProjectDA.GetProjectIndexedTable(projectList, string.Empty);

                                bidProjectAdapter = new BidProjectAdapter(myContext, projectForListDictionary);
                                recyclerView.SetAdapter(bidProjectAdapter);
                                // The adapter is new, so the removal is harmless; it keeps this
                                // pattern identical to the other load paths.
                                bidProjectAdapter.ItemClick -= OnItemClick;
                                bidProjectAdapter.ItemClick += OnItemClick;
                            }
                            else
                            {
                                // Failures map to a toast: forbidden, passport key (which also
                                // sends the user to login), or otherwise the server's message or
                                // the status name followed by the error label.
                                switch (projectsByStatusResponse.Status)
                                {
                                    case StatusCode.AuthorizationError:
                                        Android.Widget.Toast.MakeText(myContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                                        break;
                                    case StatusCode.PassportKeyError:
                                        Android.Widget.Toast.MakeText(myContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                                        LoginActivity.GoToLogin(myContext);
                                        break;
                                    default:
                                    {
                                        if(projectsByStatusResponse.ErrorResponseObject != null)
                                        {
                                           Android.Widget.Toast.MakeText(myContext, projectsByStatusResponse.ErrorResponseObject.message, ToastLength.Long).Show();
                                        }
                                        else
                                        {
                                           Android.Widget.Toast.MakeText(myContext, projectsByStatusResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
                                        } 
                                    } break;
                                }
                            }
                            //Refresh swipe
                            swipeToRefreshLayout.Refreshing = false;
                            //Collapse Search View on Toolbar
                            IMenuItem searchItem = Activity.GetType() == typeof(BidProjectDetailActivity) ? ((BidProjectDetailActivity)myContext).searchItem : null;
                            if (searchItem != null)
                            {
                                searchItem.CollapseActionView();
                            }
                            //Hide dialogs
                            progressDialogGetByStatus.Hide();
                            // The dialog is removed whatever the outcome, because this runs after
                            // the success and error branches.
                            progressDialogGetByStatus.Dismiss();
                        });
                    })).Start();
                }
            }
        }

        /// <summary>
        /// Each submitted query becomes a new server search; Handled = false leaves the
        /// SearchView's own submit handling in place.
        /// </summary>
        private void OnSearchQueryTextSubmit(object sender, Android.Widget.SearchView.QueryTextSubmitEventArgs e)
        {
            //Action performed when user submits text
            SearchBidProjectsByName(e.Query);
            e.Handled = false;
        }

        /// <summary>
        /// Case-insensitive substring match on titles: "roof" matches "Main Roof Repair", and an
        /// empty text matches every project, since Contains("") is true.
        /// </summary>
        public void DoFilter(string text)
        {
            //Search in the param list the string - ignoring case
            List<ProjectForList> filteredList = projectList.FindAll((ProjectForList project) =>
            {
                string projectTitle = project.title.ToLower();
                //Filter in the title
                text = text.ToLower();
                return projectTitle.Contains(text);
            });

            //If there are no projects...
            if (filteredList.Count == 0)
            {
                //Show empty view
                emptyView.Visibility = ViewStates.Visible;
                // No matches: an adapter over the empty dictionary is shown, but it is not stored
                // in bidProjectAdapter and gets no click handler.
                recyclerView.SetAdapter(new BidProjectAdapter(myContext, ProjectDA.GetProjectIndexedTable(filteredList, string.Empty)));
            }
            else
            {
                // Matches replace projectForListDictionary and the adapter, while projectList
                // keeps the unfiltered list.
                emptyView.Visibility = ViewStates.Gone;
                //Create Dictionary
                projectForListDictionary = ProjectDA.GetProjectIndexedTable(filteredList, string.Empty);

                bidProjectAdapter = new BidProjectAdapter(myContext, projectForListDictionary);
                recyclerView.SetAdapter(bidProjectAdapter);
                bidProjectAdapter.ItemClick -= OnItemClick;
                bidProjectAdapter.ItemClick += OnItemClick;
            }
        }

        //On item click
        void OnItemClick(object sender, int position)
        {
            // The position is resolved through the stored adapter; a null item is ignored.
            ProjectForList project = bidProjectAdapter.GetItem(position);
            if (project != null)
            {
                // The host activity comes from the adapter that raised the click, not from this
                // fragment.
                Activity activity = ((BidProjectAdapter)sender).myActivity;
                if (activity.GetType() == typeof(AddNewFileOrPhotoActivity)) 
                {
                    //Set sets and folders and files fragment
                    BidProjectPlanRoom_SetsAndFoldersAndFilesFragment.StartFragment((MasterActivity)myContext, project.projectKey, project.title);
                } 
                else 
                {
                    //Start project Detail activity            
                    string projectKey = project.projectKey;
                    string projectTitle = project.title;
                    bool fromSubscription = false;
                    // Opens the detail screen with fromSubscription false and no extra value.
                    BidProjectDetailActivity.SetAndStartActivity(activity, projectKey, projectTitle, fromSubscription, null);    
                }                              
            }
        }

        /// <summary>
        /// Lowercases the query before sending it. With no network nothing happens and no dialog is
        /// shown.
        /// </summary>
        private void SearchBidProjectsByName(string textForSearch)
        {
            //lower
            textForSearch = textForSearch.ToLower();
            //Dialogs
            connectionON = UtilitiesHelper.CheckForNetwork(myContext);
            if (connectionON)
            {
                Android.App.ProgressDialog progressDialogSearch = CustomDialog.ShowProgressDialog(myContext, GeneralString.LabelPleaseWait);
                progressDialogSearch.SetCanceledOnTouchOutside(false);
                // Same threading pattern as the status load: fetch on a worker thread, then handle
                // the response on the UI thread.
                new Thread(new ThreadStart(delegate
                {
                   //Search Bid project data

                   projectsByTextResponse = ProjectDA.GetProjectByText(textForSearch);

                    //Generate list
                    myContext.RunOnUiThread(() =>
                    {
                        HandleBidProjectSearchResponse();

                        //Hide dialog
                        progressDialogSearch.Hide();
                        progressDialogSearch.Dismiss();

                        // Clearing focus hides the keyboard once the results are in.
                        searchView.ClearFocus();
                        //Collapse Search View on Toolbar
                        IMenuItem searchItem = Activity.GetType() == typeof(BidProjectDetailActivity) ? ((BidProjectDetailActivity)myContext).searchItem : null;
                        if (searchItem != null)
                        {
                            searchItem.CollapseActionView();
                        }

                    });
                })).Start();
            }
        }

        /// <summary>
        /// Expects projectsByTextResponse to be set and must run on the UI thread, because it
        /// replaces the adapter and toggles the empty view.
        /// </summary>
        private void HandleBidProjectSearchResponse()
        {
            switch (projectsByTextResponse.Status)
            {
                case StatusCode.Successful:
                {
                    emptyView.Visibility = ViewStates.Gone;
                    projectList = projectsByTextResponse.ResponseObject;

                    //Create Dictionary
                    projectForListDictionary = ProjectDA.GetProjectIndexedTable(projectList, string.Empty);

                    bidProjectAdapter = new BidProjectAdapter(myContext, projectForListDictionary);
                    recyclerView.SetAdapter(bidProjectAdapter);
                    bidProjectAdapter.ItemClick -= OnItemClick;
                    bidProjectAdapter.ItemClick += OnItemClick;
                } break;
                // An empty response clears projectList in place, shows an empty adapter and the
                // empty view, and then replaces projectList with the response's object.
                case StatusCode.EmptyResponseException:
                    //Clean lists and show empty filter list
                    if (projectList == null)
                    {
                        // Creating the list first lets Clear run even when no load has succeeded
                        // yet.
                        projectList = new List<ProjectForList>();
                    }
                    projectList.Clear();

                    //Create Dictionary
                    projectForListDictionary = ProjectDA.GetProjectIndexedTable(projectList, string.Empty);

                    bidProjectAdapter = new BidProjectAdapter(myContext, projectForListDictionary);
                    recyclerView.SetAdapter(bidProjectAdapter);

                    emptyView.Visibility = ViewStates.Visible;
                    //Store in project list temporal static, for filter on search text
                    projectList = projectsByTextResponse.ResponseObject;
                    break;
                // Error handling mirrors the status path in Populate.
                case StatusCode.PassportKeyError:
                    Android.Widget.Toast.MakeText(myContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                    LoginActivity.GoToLogin(myContext);
                    break;
                case StatusCode.AuthorizationError:
                    Android.Widget.Toast.MakeText(myContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                    break;
                default:
                {
                    if(projectsByTextResponse.ErrorResponseObject != null)
                    {
                       Android.Widget.Toast.MakeText(myContext, projectsByTextResponse.ErrorResponseObject.message, ToastLength.Long).Show();
                    }
                    else
                    {
                       Android.Widget.Toast.MakeText(myContext, projectsByTextResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
                    }
                } break;
            }
        }
    }
}
