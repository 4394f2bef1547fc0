/*
 * Builds the drawer menu shared by every screen through one static instance: a list view whose
 * rows are the labels of entries, each entry pairing a label with the action that starts its
 * screen from the showing activity. GetMenuLeftDynamic wires the drawer's search view and list for
 * an activity, shows the fixed entries, then fetches the project statuses on a background thread
 * and rebuilds the list with a row per status. A submitted search puts rows for the projects,
 * companies and contacts it found above the fixed entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Widget;
using TalriTix.Core;
using TalriTix.Core.ViewModels.Global;

namespace TalriTix.Droid
{
    /// <summary>
    /// The drawer's main menu: a search over projects, companies and contacts, and the places a user can go from any
    /// screen (the bid projects of each status, the companies in their three orders, the contacts...).
    /// </summary>
    public class MainMenu
    {
        public static MainMenu Instance { get; } = new MainMenu();

        /// <summary>
        /// Screens set it to false when they start, and back presses read it to close the drawer
        /// first.
        /// </summary>
        public bool menuOpen;

        // Each entry: its label and where it leads from the activity that shows the drawer.
        List<Tuple<string, Action<Activity>>> entries = new List<Tuple<string, Action<Activity>>>();
        /// <summary>
        /// Empty until the status fetch succeeds, so the first list built has no status rows.
        /// </summary>
        List<ProjectsStatus> projectsStatus = new List<ProjectsStatus>();

        static Tuple<string, Action<Activity>> Entry(string label, Action<Activity> start)
        {
            return Tuple.Create(label, start);
        }

        // Core keeps at most six of each kind that the search finds: a full list may stand for more.
        static string Counted<T>(List<T> found)
        {
            // With 6 found the label reads "6+"; with 3 it reads "3".
            return found.Count > 5 ? found.Count + "+" : found.Count.ToString();
        }

        public void GetMenuLeftDynamic(Activity activity)
        {
            var searchView = activity.FindViewById<SearchView>(Resource.Id.searchViewMenu);
            searchView.SetQueryHint(GeneralString.LabelSearch);
            // The last search text stays in the search view across screens.
            searchView.SetQuery(ZALLENEXGlobal.textForGlobalSearch, false);
            // Removing the handler first keeps repeated calls from adding it twice.
            searchView.QueryTextSubmit -= HandleSearchSubmit;
            searchView.QueryTextSubmit += HandleSearchSubmit;
            ShowEntries(activity);
            new Thread(new ThreadStart(delegate
            {
                Response<List<ProjectsStatus>> statuses = ProjectDA.GetProjectsStatus();
                activity.RunOnUiThread(() =>
                {
                    if (statuses.Status == StatusCode.Successful)
                    {
                        projectsStatus = statuses.ResponseObject;
                        // The list is rebuilt without search results, and only on success; a
                        // failed fetch leaves the list as it is.
                        ShowEntries(activity);
                    }
                });
            })).Start();
        }

        void ShowEntries(Activity activity, List<Tuple<string, Action<Activity>>> searchResults = null)
        {
            // Search results, when given, come first, followed by the fixed entries in order; the
            // list view's rows follow this list.
            entries = new List<Tuple<string, Action<Activity>>>(searchResults ?? Enumerable.Empty<Tuple<string, Action<Activity>>>());
            entries.Add(Entry(MainMenuString.LabelDashboard, DashboardActivity.SetAndStartActivity));
            foreach (ProjectsStatus status in projectsStatus)
            {
                // Each status row shows the status name and project count and opens the projects
                // with that status.
                entries.Add(Entry(string.Format(MainMenuString.LabelProjectStatus, status.name, status.projectCount),
                    a => BidProjectsListActivity.SetAndStartActivity(a, "keyProjectList", null, status.name, status.statusKey)));
            }
            entries.Add(Entry(CompaniesListString.LabelTitleCompaniesByAlpha, a => LocationsListActivity.SetAndStartActivity(a, "CompaniesByAlphaAction")));
            entries.Add(Entry(CompaniesListString.LabelTitleCompaniesByCode, a => LocationsListActivity.SetAndStartActivity(a, "CompanyCodesAction")));
            entries.Add(Entry(CompaniesListString.LabelCompaniesByGroup, a => LocationsListActivity.SetAndStartActivity(a, "CompanyGroupsAction")));
            entries.Add(Entry(ContactListString.LabelTitleSearchContacts, a => ContactsListActivity.SetAndStartActivity(a, null)));
            entries.Add(Entry(MainMenuString.LabelAbout, AboutActivity.SetAndStartActivity));
            entries.Add(Entry(MainMenuString.LabelSupport, SupportActivity.SetAndStartActivity));
            entries.Add(Entry(MainMenuString.LabelLogout, LoginActivity.SetAndStartActivity_DoLogout));

            ListView listViewMenu = activity.FindViewById<ListView>(Resource.Id.lstMenu);
            // The list view's positions match entries, which HandleMenuItemClick indexes by
            // position.
            listViewMenu.Adapter = new ArrayAdapter<string>(activity, Resource.Layout.item_SimpleText, entries.ConvertAll(e => e.Item1));
            // Unhooked first, so rebuilding the list does not attach the click handler twice.
            listViewMenu.ItemClick -= HandleMenuItemClick;
            listViewMenu.ItemClick += HandleMenuItemClick;
        }

        void HandleMenuItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The activity is taken from the list view, so the entry starts from the screen
            // showing the drawer.
            var activity = (Activity)((ListView)sender).Context;
            activity.FindViewById<DrawerLayout>(Resource.Id.sceneView).CloseDrawer(GravityCompat.Start);
            entries[e.Position].Item2(activity);
        }

        // The search runs over projects, companies and contacts; what it finds is offered at the top of the menu,
        // and a single contact (with nothing else) opens at once.
        void HandleSearchSubmit(object sender, SearchView.QueryTextSubmitEventArgs e)
        {
            var searchView = (SearchView)sender;
            var activity = (Activity)searchView.Context;
            string text = searchView.Query.Trim();
            // Stored even when empty, which clears the text shown on other screens.
            ZALLENEXGlobal.textForGlobalSearch = text;
            e.Handled = true;
            // An empty query or no network ends here, with the submit already marked handled.
            if (text == string.Empty || !UtilitiesHelper.CheckForNetwork(activity))
            {
                return;
            }
            var progressDialog = CustomDialog.ShowProgressDialog(activity, GeneralString.LabelPleaseWait);
            new Thread(new ThreadStart(delegate
            {
                var found = UserDA.GetGlobalSearch(text);
                activity.RunOnUiThread(() =>
                {
                    progressDialog.Dismiss();
                    switch (found.Status)
                    {
                        case StatusCode.Successful:
                            // When the search finds only one contact, that contact opens directly
                            // and the menu is left as it is.
                            if (found.ResponseObject1.Count == 0 && found.ResponseObject2.Count == 0 && found.ResponseObject3.Count == 1)
                            {
                                ContactInfoActivity.SetAndStartActivity(activity, found.ResponseObject3[0].contactKey, true);
                                return;
                            }
                            // Each result row shows its count through Counted and opens the full
                            // list for the same text.
                            ShowEntries(activity, new List<Tuple<string, Action<Activity>>>
                            {
                                Entry(string.Format(MainMenuString.LabelFoundProjects, Counted(found.ResponseObject1)), a => BidProjectsListActivity.SetAndStartActivity(a, "keyProjectSearch", text, null, null)),
                                Entry(string.Format(MainMenuString.LabelFoundCompanies, Counted(found.ResponseObject2)), a => LocationsListActivity.SetAndStartActivity(a, "CompaniesByTextSearchAction", text)),
                                Entry(string.Format(MainMenuString.LabelFoundContacts, Counted(found.ResponseObject3)), a => ContactsListActivity.SetAndStartActivity(a, text)),
                            });
                            break;
                        case StatusCode.EmptyResponseException:
                            Toast.MakeText(activity, GeneralString.LabelFeedbackEmptySearch, ToastLength.Long).Show();
                            break;
                        case StatusCode.PassportKeyError:
                            Toast.MakeText(activity, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                            LoginActivity.GoToLogin(activity);
                            break;
                        default:
                            // The status name is followed directly by the error label.
                            Toast.MakeText(activity, found.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
                            break;
                    }
                });
            })).Start();
        }

        // A screen that needs a session sends the user to log in when there is none.
        public void CheckLogin(Activity activity)
        {
            // No passport key means there is no session.
            if (string.IsNullOrEmpty(User.Instance.passportKey))
            {
                LoginActivity.GoToLogin(activity);
            }
        }
    }
}
