/*
 * Loads company groups from the server on a background thread and shows them in sections through
 * SectionedListAdapter. Populate fetches the list and stores it in companyGroups. DoFilter
 * rebuilds the sections from that stored list and replaces the adapter, so filtering never starts
 * a new fetch. A tap on a row passes the group's name and key to the hosting
 * LocationsListActivity.
 */
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using TalriTix.Core;

namespace TalriTix.Droid
{
    /// <summary>
    /// The company groups by initial, filtered from the toolbar; a tap lists the group's company locations.
    /// </summary>
    public class CompanyGroupListFragment : MasterFragment_ListAndSearchWithFab
    {
        /// <summary>
        /// The last list received. It starts empty so DoFilter works before any fetch, and it stays
        /// unchanged when a fetch ends in an authorization error or any other unlisted error.
        /// </summary>
        List<CompanyGroup> companyGroups = new List<CompanyGroup>();
        /// <summary>
        /// Each DoFilter call replaces this adapter, and HandleGroupClick reads positions from
        /// whichever adapter is current.
        /// </summary>
        CompanyGroupsAdapter companyGroupsAdapter;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // The search bar is hidden in this list, but DoFilter still accepts a filter.
            linearLayoutSearch.Visibility = ViewStates.Gone;
            textViewEmptyIcon.Text = "1";
            return rootView;
        }

        public override void Populate()
        {
            connectionON = UtilitiesHelper.CheckForNetwork(myContext);
            // When offline, only the pull-to-refresh spinner is stopped. No dialog is shown and
            // the current list stays on screen.
            if (!connectionON)
            {
                swipeToRefreshLayout.Refreshing = false;
                return;
            }
            progressDialog = CustomDialog.ShowProgressDialog(myContext, GeneralString.LabelPleaseWait);
            // The request runs off the UI thread, and everything that touches views goes back
            // through RunOnUiThread.
            new Thread(new ThreadStart(delegate
            {
                Response<List<CompanyGroup>> response = CompanyGroupDA.GetCompanyGroups();
                myContext.RunOnUiThread(() =>
                {
                    progressDialog.Dismiss();
                    swipeToRefreshLayout.Refreshing = false;
                    switch (response.Status)
                    {
                        case StatusCode.Successful:
                            companyGroups = response.ResponseObject;
                            break;
                        case StatusCode.EmptyResponseException:
                            companyGroups = new List<CompanyGroup>();
                            break;
                        case StatusCode.PassportKeyError:
                            Toast.MakeText(myContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                            LoginActivity.GoToLogin(myContext);
                            // Returns before DoFilter, so the list is not redrawn while the login
                            // screen opens.
                            return;
                        case StatusCode.AuthorizationError:
                            Toast.MakeText(myContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                            break;
                        default:
                            Toast.MakeText(myContext, response.Message ?? GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                            break;
                    }
                    // Every other outcome redraws with no filter. This shows the new list, an
                    // empty one, or the previous one after an error.
                    DoFilter(string.Empty);
                });
            })).Start();
        }

        public void DoFilter(string filter)
        {
            var groups = CompanyGroupDA.GetCompanyGroupsIndexedTable(companyGroups, filter);
            emptyView.Visibility = groups.Count == 0 ? ViewStates.Visible : ViewStates.Gone;
            // The empty-state text depends on the filter: an empty filter gives the plain
            // empty-list message, and any other filter gives the empty-search message.
            textViewEmptyMessage.Text = filter == string.Empty ? GeneralString.LabelEmptyList : GeneralString.LabelFeedbackEmptySearch;
            companyGroupsAdapter = new CompanyGroupsAdapter(myContext, groups);
            // The handler is attached to each new adapter as it is created.
            companyGroupsAdapter.ItemClick += HandleGroupClick;
            recyclerView.SetAdapter(companyGroupsAdapter);
        }

        void HandleGroupClick(object sender, int position)
        {
            // The position is the flat adapter position, which counts section title rows too. The
            // cast on the next line works only when this fragment is hosted by
            // LocationsListActivity.
            CompanyGroup group = companyGroupsAdapter.GetItem(position);
            ((LocationsListActivity)myContext).StartCompanyLocationListFragment("CompaniesByGroupAction", group.name, group.companyGroupKey);
        }

        class CompanyGroupsAdapter : SectionedListAdapter<CompanyGroup>
        {
            public CompanyGroupsAdapter(Activity activity, Dictionary<string, List<CompanyGroup>> groups) : base(activity, groups)
            {
            }

            protected override void Bind(ViewHolderItem row, CompanyGroup item)
            {
                // Only the group name shows, because the info line is hidden.
                row.tvLeftIcon.Text = "p";
                row.tvItemName.Text = item.name;
                row.tvItemInfo.Visibility = ViewStates.Gone;
            }
        }
    }
}
