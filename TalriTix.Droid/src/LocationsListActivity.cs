/*
 * Shows one of three lists in fragment_container (a code list, a group list or a company location
 * list), chosen by the "keyCompanyAction" intent extra. The companiesAction field is the shared
 * state: it picks the title, the fragment, how Back behaves, and which filter handler the toolbar
 * search view feeds. OnCreate stores the self reference before calling SetMasterToolbar and
 * SetTitleAccordingToFragment, because both do nothing while that reference is null.
 * SearchItemListener hides the floating button while the search view is expanded in location-list
 * modes, and restores it on collapse based on the user's add rights.
 */
using System;

using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.Design.Internal;
using Android.Support.V4.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using System.Net.Http;
using System.Net.Http.Headers;
using Android.Util;
using Android.Graphics;
using Android.Content.Res;
using TalriTix.Core;
using SearchView = Android.Support.V7.Widget.SearchView;
using FragmentManager = Android.Support.V4.App.FragmentManager;


namespace TalriTix.Droid
{
	[Activity( Label = "@string/app_name", Icon = "@drawable/ic_launcher", Theme = "@style/CustomAppTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation )]
    public class LocationsListActivity : MasterActivity
    {
        /// <summary>
        /// Assigned only by StartCompanyLocationListFragment; OnActivityResult and
        /// HandleLocationQueryTextChange dereference it without a check.
        /// </summary>
        public CompanyLocationsListFragment companyLocationsListFragment;
        /// <summary>
        /// Set in OnCreateOptionsMenu; OnBackPressed collapses it and OnOptionsItemSelected
        /// re-attaches its expand listener.
        /// </summary>
        public IMenuItem searchItem;
		/// <summary>
		/// Holds the same manager as SupportFragmentManager, captured in OnCreate for
		/// StartCompanyLocationListFragment and the back-stack count check.
		/// </summary>
		public FragmentManager mySupportFragmentManager;

		private CodeListFragment codeFragment;
        private CompanyGroupListFragment companyGroupListFragment;
        /// <summary>
        /// Points to this activity; the null checks on it make SetMasterToolbar and
        /// SetTitleAccordingToFragment no-ops until OnCreate assigns it.
        /// </summary>
        private LocationsListActivity locationsListActivity_self;
        /// <summary>
        /// One of the six action strings compared in this file; it is changed by
        /// StartCompanyLocationListFragment and by the back-navigation mapping.
        /// </summary>
        public string companiesAction;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
			locationsListActivity_self = this;
			mySupportFragmentManager = this.SupportFragmentManager;
            // A missing extra gives null, which matches no branch below, so no fragment is
            // started.
            companiesAction = this.Intent.GetStringExtra("keyCompanyAction");
            // Sets the generic companies title first; SetTitleAccordingToFragment then overrides
            // it for the four known start actions.
            SetMasterToolbar();
            SetTitleAccordingToFragment();

            if (companiesAction == "CompanyCodesAction")
            {
                StartCodeListFragment();
            }
            else if (companiesAction == "CompanyGroupsAction")
            {
                StartCompanyGroupFragment();
            }
            else if (companiesAction == "CompaniesByAlphaAction")
            {
                // The alphabetical and text-search starts both go straight to the location list;
                // the action string tells that fragment which query to run.
                StartCompanyLocationListFragment(companiesAction);
            }
            else if (companiesAction == "CompaniesByTextSearchAction")
            {
                StartCompanyLocationListFragment(companiesAction);
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Only a successful result triggers the refresh; setting Refreshing to true on the
            // location list's swipe layout starts its reload indicator.
            if (resultCode == Result.Ok)
            {
                companyLocationsListFragment.swipeToRefreshLayout.Refreshing = true;
            }
        }

        public override void OnBackPressed()
        {
            // An open side menu takes priority: Back closes the drawer instead of navigating.
            if (!MainMenu.Instance.menuOpen)
            {
                // Location-list modes can pop back to a code or group list; the code and group
                // list modes are top-level screens.
                if (companiesAction != "CompanyCodesAction" && companiesAction != "CompanyGroupsAction")
                {
                    // When this activity is the task root and only its first fragment is on the
                    // stack, popping would leave an empty container, so the user must confirm the
                    // exit through the snackbar instead.
                    if (this.IsTaskRoot && mySupportFragmentManager.BackStackEntryCount == 1)
                    {
					    var snackLog = UtilitiesHelper.SetSnackBar(myActivity, fabInMaster, GeneralString.LabelFeedbackBackButton);
					    snackLog.SetAction(GeneralString.LabelOk, (obj) => {
						    this.Finish();
					    });
					    snackLog.Show();
					    return;
                    }
                    else
                    {
                        // Restores the parent list's action before popping, so the title, search
                        // hint and filter handler match the code or group list that reappears. For
                        // example, CompaniesByCodeAction becomes CompanyCodesAction.
                        if (companiesAction == "CompaniesByCodeAction")
                        {
                            companiesAction = "CompanyCodesAction";
                        }
                        else if (companiesAction == "CompaniesByGroupAction")
                        {
                            companiesAction = "CompanyGroupsAction";
                        }
                        SetTitleAccordingToFragment();
                        // Collapsing triggers SearchItemListener's collapse handler, which
                        // restores the floating button's visibility.
                        searchItem.CollapseActionView();
                        base.OnBackPressed();
                    }
                }
                else
                {
                    // Code and group lists never pop; Back always asks for confirmation through
                    // the snackbar before finishing.
                    var snackLog = UtilitiesHelper.SetSnackBar(myActivity, fabInMaster, GeneralString.LabelFeedbackBackButton);
                    snackLog.SetAction(GeneralString.LabelOk, (obj) => {
                        this.Finish();
                    });
                    snackLog.Show();
                }
            }
            else
            {
                sceneView.CloseDrawer(GravityCompat.Start);
            }
        }


        private void SetTitleAccordingToFragment()
        {
            if (locationsListActivity_self != null)
            {
                if (companiesAction == "CompanyCodesAction")
                {
                    // Actions not listed here, such as CompaniesByCodeAction, leave the current
                    // title unchanged; StartCompanyLocationListFragment sets those titles through
                    // its title argument.
                    locationsListActivity_self.ZALLENEXTitle = TalriTix.Core.CompaniesListString.LabelTitleCompaniesByCode;
                }
                else if (companiesAction == "CompanyGroupsAction")
                {
                    locationsListActivity_self.ZALLENEXTitle = TalriTix.Core.CompaniesListString.LabelCompaniesByGroup;
                }
                else if (companiesAction == "CompaniesByAlphaAction")
                {
                    locationsListActivity_self.ZALLENEXTitle = TalriTix.Core.CompaniesListString.LabelTitleCompaniesByAlpha;
                }
                else if (companiesAction == "CompaniesByTextSearchAction")
                {
                    locationsListActivity_self.ZALLENEXTitle = TalriTix.Core.CompaniesListString.LabelTitleSearchCompanies;
                }
            }
        }

        public void StartCodeListFragment()
        {
            Bundle bundle = new Bundle();
            // Tells the code list fragment to list codes alphabetically; the value is passed
            // through as written.
            bundle.PutString("keyCodeAction", "keyCodeByAlpha");
            codeFragment = new CodeListFragment();
            codeFragment.Arguments = bundle;
            // Each start replaces the container and adds a back-stack entry, which OnBackPressed
            // counts to detect the first screen.
            this.SupportFragmentManager.BeginTransaction().Replace(Resource.Id.fragment_container, codeFragment).AddToBackStack(null).Commit();
        }

        public void StartCompanyGroupFragment()
        {
            Bundle bundle = new Bundle();
            companyGroupListFragment = new CompanyGroupListFragment();
            companyGroupListFragment.Arguments = bundle;
            this.SupportFragmentManager.BeginTransaction().Replace(Resource.Id.fragment_container, companyGroupListFragment).AddToBackStack(null).Commit();
        }

        /// <summary>
        /// Used both at launch and for drill-down from a chosen code or group; mySelectedItemId
        /// matters only for the ByCode and ByGroup actions, and a null title keeps the current one.
        /// </summary>
        public void StartCompanyLocationListFragment(string myStartAction, string newActivityTitle = null, string mySelectedItemId = null)
        {
            // Updated before building the bundle so Back, search and the title logic all see the
            // new mode.
            companiesAction = myStartAction;
            if (newActivityTitle != null)
            {
                locationsListActivity_self.ZALLENEXTitle = newActivityTitle;
            }
            Bundle bundle = new Bundle();
            bundle.PutString("keyCompanyAction", companiesAction);
            if (companiesAction == "CompaniesByTextSearchAction")
            {
                // The search text always comes from this activity's launch intent, as put there by
                // SetAndStartActivity.
                string textForSearch = locationsListActivity_self.Intent.GetStringExtra("keyCompanyTextForSearch");
                bundle.PutString("keyCompanyTextForSearch", textForSearch);
            }
            else if (companiesAction == "CompaniesByCodeAction")
            {
                bundle.PutString("keyCodeId", mySelectedItemId);
            }
            else if (companiesAction == "CompaniesByGroupAction")
            {
                // The key is spelled KeyGroupId here, unlike the other keys that start with a
                // lowercase k.
                bundle.PutString("KeyGroupId", mySelectedItemId);
            }
            companyLocationsListFragment = new CompanyLocationsListFragment();
            companyLocationsListFragment.Arguments = bundle;
            mySupportFragmentManager.BeginTransaction().Replace(Resource.Id.fragment_container, companyLocationsListFragment).AddToBackStack(null).Commit();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            this.MenuInflater.Inflate(Resource.Menu.action_items, menu);

            searchItem = menu.FindItem(Resource.Id.action_filter);
            searchItem.SetVisible(true);
            // The listener copies companiesAction at this moment; OnOptionsItemSelected installs a
            // fresh one when the action may have changed.
            SearchItemListener searchItemListener = new SearchItemListener(companiesAction, this);
            MenuItemCompat.SetOnActionExpandListener(searchItem, searchItemListener);
            searchItem.SetTitle(TalriTix.Core.CompaniesListString.LabelSearchHint);
            searchItem.SetVisible(true);
            
			// Looks up the same filter item again to style its SearchView; this hint is replaced
			// per mode when the item is selected.
			var searchView = (SearchView)menu.FindItem(Resource.Id.action_filter).ActionView;
            searchView.QueryHint = TalriTix.Core.GeneralString.LabelSearch;
			UtilitiesHelper.CustomizeFilterView(searchView);
			return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.action_filter)
            {
                SearchView searchViewInTop = MenuItemCompat.GetActionView(item).JavaCast<SearchView>();
                // Removes every handler first so that only the one matching the current mode stays
                // subscribed.
                ClearQueryTextChangeClick(searchViewInTop);
                if (companiesAction == "CompanyCodesAction")
                {
                    searchViewInTop.QueryHint = TalriTix.Core.GeneralString.LabelSearchToolbarTitle;
                    // Unsubscribing before subscribing keeps the handler from being attached twice
                    // when the item is selected repeatedly.
                    searchViewInTop.QueryTextChange -= HandleCodeFragmentQueryTextChange;
                    searchViewInTop.QueryTextChange += HandleCodeFragmentQueryTextChange;
                }
                else if (companiesAction == "CompanyGroupsAction")
                {
                    searchViewInTop.QueryHint = TalriTix.Core.GeneralString.LabelSearchToolbarTitle;
                    searchViewInTop.QueryTextChange -= this.HandleGroupsFragmentQueryTextChange;
                    searchViewInTop.QueryTextChange += this.HandleGroupsFragmentQueryTextChange;
                }
                else
                {
                    // Replaces the expand listener so its copied action matches the current
                    // location-list mode; the code and group branches keep the old listener.
                    SearchItemListener searchItemListener = new SearchItemListener(companiesAction, this);
                    MenuItemCompat.SetOnActionExpandListener(searchItem, searchItemListener);
                    searchViewInTop.QueryHint = TalriTix.Core.CompaniesListString.LabelSearchHint;
                    searchViewInTop.QueryTextChange -= this.HandleLocationQueryTextChange;
                    searchViewInTop.QueryTextChange += this.HandleLocationQueryTextChange;
                }
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Removing a handler that was never added has no effect, so this is safe to call in any
        /// state.
        /// </summary>
        void ClearQueryTextChangeClick(SearchView searchViewInTop)
        {
            searchViewInTop.QueryTextChange -= HandleGroupsFragmentQueryTextChange;
            searchViewInTop.QueryTextChange -= HandleCodeFragmentQueryTextChange;
            searchViewInTop.QueryTextChange -= HandleLocationQueryTextChange;
        }

        public void SetMasterToolbar()
        {
            if (locationsListActivity_self != null)
            {
                locationsListActivity_self.ClearLeftAndRightButtons(true, true);
                locationsListActivity_self.RemoveTitle();
                // The left button opens the side menu through mainLeftMenuManager using sceneView;
                // the character and TitleIcon values are used as given.
                locationsListActivity_self.LeftButtons.Add(new NavigationBarButton(System.Convert.ToChar("K"), (object sender, EventArgs args) =>
                {
                    locationsListActivity_self.mainLeftMenuManager.MenuIconClick(locationsListActivity_self.sceneView);
                }, locationsListActivity_self));
                locationsListActivity_self.TitleIcon = "p";
                locationsListActivity_self.ZALLENEXTitle = TalriTix.Core.CompaniesListString.LabelTitleCompanies;
            }
        }

		private void HandleLocationQueryTextChange(object sender, SearchView.QueryTextChangeEventArgs e)
        {
            // Lower-casing here means each fragment's DoFilter receives lower-case text.
            string filterText = e.NewText.ToLower();
            companyLocationsListFragment.DoFilter(filterText);
        }

        private void HandleCodeFragmentQueryTextChange(object sender, SearchView.QueryTextChangeEventArgs e)
        {
            string filterText = e.NewText.ToLower();
            codeFragment.DoFilter(filterText);
        }

        private void HandleGroupsFragmentQueryTextChange(object sender, SearchView.QueryTextChangeEventArgs e)
        {
            var filterText = e.NewText.ToLower();
            companyGroupListFragment.DoFilter(filterText);
        }

        /// <summary>
        /// Entry point from other screens: it marks the side menu closed, passes the action (and
        /// search text only for text search) as extras, and starts this activity.
        /// </summary>
        public static void SetAndStartActivity(Activity context, string myCompaniesAction, string myKeyCompanyTextForSearch = null)
        {
            MainMenu.Instance.menuOpen = false;
            Bundle bundle = new Bundle();
            Android.Content.Intent main = new Android.Content.Intent(context, typeof(LocationsListActivity));
            bundle.PutString("keyCompanyAction", myCompaniesAction);
            if (myCompaniesAction == "CompaniesByTextSearchAction")
            {
                bundle.PutString("keyCompanyTextForSearch", myKeyCompanyTextForSearch);
            }
            main.PutExtras(bundle);
            context.StartActivity(main);
			// FinishAffinity finishes the caller and the activities below it in the task that
			// share its affinity, so this activity is left without the previous screens behind it.
			context.FinishAffinity();
        }
    }

    /// <summary>
    /// Toggles MasterActivity's floating button as the search action view expands or collapses,
    /// only in location-list modes; code and group modes leave it alone.
    /// </summary>
    public class SearchItemListener : Java.Lang.Object,MenuItemCompat.IOnActionExpandListener
    {
        private string companiesAction;
        private MasterActivity masterActivity;

        public SearchItemListener(string companiesAction, MasterActivity myMasterActivity)
        {
            this.companiesAction = companiesAction;
            masterActivity = myMasterActivity;
        }

        public bool OnMenuItemActionCollapse(IMenuItem item) //close
        {
            if (companiesAction != "CompanyCodesAction" && companiesAction != "CompanyGroupsAction")
            {
				// The button comes back only when the user may add both a company and a location;
				// otherwise it stays hidden.
				if (User.Instance.CanAddCompany() && User.Instance.CanAddLocation())
				{
					masterActivity.fabInMaster.Visibility = ViewStates.Visible;
				}
				else
				{
					masterActivity.fabInMaster.Visibility = ViewStates.Gone;
				}
            }
            // Returning true lets the collapse go ahead; returning false would keep the action
            // view expanded.
            return true;
        }

        public bool OnMenuItemActionExpand(IMenuItem item) //open
        {
            if (companiesAction != "CompanyCodesAction" && companiesAction != "CompanyGroupsAction")
            {
                // Hides the button while the user types a filter, whatever the user's rights are.
                masterActivity.fabInMaster.Visibility = ViewStates.Gone;
            }
            return true;
        }
    }
}
