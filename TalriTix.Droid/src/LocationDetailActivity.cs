/*
 * Shows one company location in a tabbed view pager that is built once its details arrive from the
 * server. GetAndLoadCompanyLocationDetail fetches on a background thread and, on success, stores
 * the details, key and name and calls LoadTabs, which removes the previous pages and sets up a new
 * CompanyViewPagerTabsAdapter. The GetNewInstance methods create the pages and record each one in
 * pages, so a later load can remove it and CurrentPage can find it. The toolbar search and the
 * back button act on the current page, and an Ok result from any screen started here reloads the
 * location and is passed on to the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using TalriTix.Core;
using PageFragment = Android.Support.V4.App.Fragment;

namespace TalriTix.Droid
{
    /// <summary>
    /// A company location in tabs (info, contacts, codes, certifications), loaded from the server; the info tab can switch
    /// to another location of the company, and what is edited from the tabs reloads it.
    /// </summary>
    [Activity(Label = "LocationDetailActivity", Icon = "@drawable/ic_launcher", Theme = "@style/CustomAppTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class LocationDetailActivity : MasterActivity, ViewPager.IOnPageChangeListener
    {
        /// <summary>
        /// Set to the activity created last, so other code can reach it statically.
        /// </summary>
        public static LocationDetailActivity self;
        /// <summary>
        /// Null until the first successful load; the codes page reads its keys from it.
        /// </summary>
        public CompanyLocationDetails myCompanyAndLocationDetail;
        public string companyLocationName;
        /// <summary>
        /// The location shown, which every reload uses.
        /// </summary>
        public string locationSelectedId;
        /// <summary>
        /// Set in OnCreateOptionsMenu and null until the menu is built, which OnPageSelected
        /// checks.
        /// </summary>
        public IMenuItem searchItem;
        public ViewPager viewPager;
        public CompanyViewPagerTabsAdapter companiesViewPagerAdapter;
        TabLayout tabLayout;
        /// <summary>
        /// Every page created since the last LoadTabs, kept so they can be removed when the next
        /// tabs are built.
        /// </summary>
        readonly List<PageFragment> pages = new List<PageFragment>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            self = this;
            locationSelectedId = Intent.GetStringExtra("keyCompanyLocationId");
            companyLocationName = Intent.GetStringExtra("keyCompanyLocationName");

            contentFrame.AddView(LayoutInflater.Inflate(Resource.Layout.LocationDetail, null));
            viewPager = FindViewById<ViewPager>(Resource.Id.viewPagerLocationDetail);
            tabLayout = FindViewById<TabLayout>(Resource.Id.tabLayoutLocationDetail);
            // The activity listens for page selections to set the search item and the floating
            // button per tab.
            viewPager.AddOnPageChangeListener(this);
            SetLocationToolbar();
            GetAndLoadCompanyLocationDetail(locationSelectedId);
        }

        void SetLocationToolbar()
        {
            ClearLeftAndRightButtons();
            LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, this));
            TitleIcon = "p";
            ZALLENEXTitle = companyLocationName;
        }

        public void GetAndLoadCompanyLocationDetail(string locationKey)
        {
            // Without a network nothing loads and the current tabs stay.
            if (!UtilitiesHelper.CheckForNetwork(this))
            {
                return;
            }
            var progressDialog = CustomDialog.ShowProgressDialog(this, GeneralString.LabelPleaseWait);
            new Thread(new ThreadStart(delegate
            {
                Response<CompanyLocationDetails> response = LocationDA.GetCompanyLocationDetails(locationKey);
                RunOnUiThread(() =>
                {
                    progressDialog.Dismiss();
                    switch (response.Status)
                    {
                        case StatusCode.Successful:
                            myCompanyAndLocationDetail = response.ResponseObject;
                            // The key is stored only on success, so switching to another location
                            // that fails to load leaves the old one in place.
                            locationSelectedId = locationKey;
                            companyLocationName = myCompanyAndLocationDetail.GetCompanyAndLocationName().Trim();
                            LoadTabs();
                            break;
                        case StatusCode.PassportKeyError:
                            Toast.MakeText(this, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                            LoginActivity.GoToLogin(this);
                            break;
                        case StatusCode.AuthorizationError:
                            Toast.MakeText(this, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                            break;
                        default:
                            Toast.MakeText(this, response.Message ?? GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                            break;
                    }
                });
            })).Start();
        }

        // The tabs of the loaded location, on the tab that was showing; the pages of a location shown before go.
        void LoadTabs()
        {
            // The tab shown before a reload stays selected; the first load, with no adapter yet,
            // starts on tab 0.
            int tab = companiesViewPagerAdapter != null ? viewPager.CurrentItem : 0;
            if (pages.Count > 0)
            {
                var transaction = SupportFragmentManager.BeginTransaction();
                foreach (PageFragment page in pages)
                {
                    transaction.Remove(page);
                    // Pages that listen for page changes are taken off the pager, so removed pages
                    // no longer receive its events.
                    if (page is ViewPager.IOnPageChangeListener listener)
                    {
                        viewPager.RemoveOnPageChangeListener(listener);
                    }
                }
                // CommitNow removes the old fragments at once, before the new adapter adds its
                // pages under the same manager.
                transaction.CommitNow();
                pages.Clear();
            }
            SetLocationToolbar();
            fabInMaster.Hide();
            companiesViewPagerAdapter = new CompanyViewPagerTabsAdapter(this, SupportFragmentManager);
            viewPager.Adapter = companiesViewPagerAdapter;
            tabLayout.SetupWithViewPager(viewPager);
            for (int i = 0; i < companiesViewPagerAdapter.Count; i++)
            {
                Type page = companiesViewPagerAdapter.GetFragment(i);
                // Tab titles go by the page's type; any type other than info, contacts and codes
                // is titled certifications.
                tabLayout.GetTabAt(i).SetText(page == typeof(LocationInfoFragment) ? CompanyDetailString.LabelTabInfo
                    : page == typeof(LocationContactsListFragment) ? CompanyDetailString.LabelTabContacts
                    : page == typeof(CompanyLocationCodesListFragment) ? CompanyDetailString.LabelTabCodes : CompanyDetailString.LabelTabCertifications);
            }
            // Clamped to the last tab: if tab 3 was showing and the new location has three tabs,
            // tab 2 is selected.
            viewPager.CurrentItem = Math.Min(tab, companiesViewPagerAdapter.Count - 1);
        }

        PageFragment AddPage(PageFragment page, Bundle arguments)
        {
            // The arguments are set here, before the page is handed back to the adapter.
            page.Arguments = arguments;
            pages.Add(page);
            return page;
        }

        public PageFragment GetNewInstanceOfLocationInfoFragment()
        {
            return AddPage(new LocationInfoFragment(), new Bundle());
        }

        public PageFragment GetNewInstanceOfContactDetailFragment()
        {
            Bundle bundle = new Bundle();
            bundle.PutString("keyCompanyContactsAction", "keyCompanyContactsActionFromList");
            return AddPage(new LocationContactsListFragment(), bundle);
        }

        public PageFragment GetNewInstanceOfLocationCodesListFragment()
        {
            Bundle bundle = new Bundle();
            // Reads the loaded details, so this can only run after a successful load; a location
            // with no manager passes a null key.
            bundle.PutString("keyCompanyId", myCompanyAndLocationDetail.CompanyInformation.companyKey);
            bundle.PutString("keyCompanyLocationId", myCompanyAndLocationDetail.LocationInformation.locationKey);
            bundle.PutString("keyCompanyLocationUserLocationManagerKey", myCompanyAndLocationDetail.LocationInformation.UserLocationManager?.UserKey);
            return AddPage(new CompanyLocationCodesListFragment(), bundle);
        }

        public PageFragment GetNewInstanceOfCertificationsFragment()
        {
            return AddPage(new LocationCertificationsListFragment(), new Bundle());
        }

        PageFragment CurrentPage()
        {
            Type current = companiesViewPagerAdapter?.GetFragment(viewPager.CurrentItem);
            // Finds the recorded page whose type matches the current tab; with no adapter yet the
            // type is null and no page matches.
            return pages.Find(page => page.GetType() == current);
        }

        public void OnPageScrollStateChanged(int state)
        {
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
        }

        // Each list tab shows the floating button it uses when selected (its own listener runs after this one).
        public void OnPageSelected(int position)
        {
            fabInMaster.Hide();
            Type page = companiesViewPagerAdapter.GetFragment(position);
            if (searchItem != null)
            {
                searchItem.CollapseActionView();
                // Search shows only on the contacts and codes tabs, and the search item is
                // collapsed on every tab change.
                searchItem.SetVisible(page == typeof(LocationContactsListFragment) || page == typeof(CompanyLocationCodesListFragment));
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.search_view_menu, menu);
            searchItem = menu.FindItem(Resource.Id.action_search);
            searchItem.SetTitle(GeneralString.LabelSearchToolbarTitle);
            // Hidden until a page selection shows it for a tab that filters.
            searchItem.SetVisible(false);
            var searchView = (Android.Support.V7.Widget.SearchView)searchItem.ActionView;
            searchView.QueryHint = GeneralString.LabelSearch;
            UtilitiesHelper.CustomizeFilterView(searchView);
            searchView.QueryTextChange += HandleSearchTextChange;
            return base.OnCreateOptionsMenu(menu);
        }

        void HandleSearchTextChange(object sender, Android.Support.V7.Widget.SearchView.QueryTextChangeEventArgs e)
        {
            switch (CurrentPage())
            {
                case LocationContactsListFragment contacts:
                    // The query goes in lower case to the current page's filter; pages other than
                    // contacts and codes ignore it.
                    contacts.DoFilter(e.NewText.ToLower());
                    break;
                case CompanyLocationCodesListFragment codes:
                    codes.DoFilter(e.NewText.ToLower());
                    break;
            }
        }

        // An edit made from a tab (company, location, contacts) comes back Ok: reload, and tell the list it changed.
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (resultCode == Result.Ok)
            {
                // Passes the Ok on to the screen that started this one, which started it for a
                // result.
                SetResult(Result.Ok);
                GetAndLoadCompanyLocationDetail(locationSelectedId);
            }
        }

        public override void OnBackPressed()
        {
            // Back closes an open drawer first, then clears a selection, and only then leaves.
            if (MainMenu.Instance.menuOpen)
            {
                sceneView.CloseDrawer(GravityCompat.Start);
                return;
            }
            // With more than one left button, back asks the current page to clear its selection
            // and stops there; a page of any other type falls through.
            if (LeftButtons.Count > 1)
            {
                switch (CurrentPage())
                {
                    case LocationContactsListFragment contacts:
                        contacts.DeselectAllContacts();
                        return;
                    case CompanyLocationCodesListFragment codes:
                        codes.DeselectAllCodes();
                        return;
                    case LocationCertificationsListFragment certifications:
                        certifications.DeselectAllCertifications();
                        return;
                }
            }
            // With nothing below this screen in the task, the dashboard opens instead of
            // finishing.
            if (IsTaskRoot)
            {
                DashboardActivity.SetAndStartActivity(this);
            }
            else
            {
                Finish();
            }
        }

        public static void SetAndStartActivity(Activity context, string locationKey, string companyLocationName, bool comeFromMainMenu, Bundle extras)
        {
            MainMenu.Instance.menuOpen = false;
            // Extras given by the caller are reused and gain the key and the name.
            Bundle bundle = extras ?? new Bundle();
            bundle.PutString("keyCompanyLocationId", locationKey);
            bundle.PutString("keyCompanyLocationName", companyLocationName);
            Intent intent = new Intent(context, typeof(LocationDetailActivity));
            intent.PutExtras(bundle);
            // Started for a result, so edits made here reach the caller through its
            // OnActivityResult.
            context.StartActivityForResult(intent, Convert.ToInt32(CompanyEditActions.EDIT));
            if (comeFromMainMenu)
            {
                // From the main menu, the caller and the activities below it in the task with the
                // same affinity are finished, leaving this screen at the root, where back opens
                // the dashboard.
                context.FinishAffinity();
            }
        }
    }
}
