/*
 * Contact search screen. OnCreate reads the search text, sets a toolbar with a menu button and,
 * when online, places a LocationContactsListFragment with that text and a "from search" action.
 * Text typed in the toolbar search view goes to the fragment's DoFilter, and the floating button
 * opens ContactInfoEditActivity to add a contact. When that activity returns Ok for the ADD
 * request code, the list is set refreshing. SearchItemListener hides the floating button while
 * search is expanded. OnBackPressed deselects contacts, asks for confirmation when this is the
 * task root, or collapses search and leaves.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using XamSvg;
using XamSvg.Shared.Cross;
using TalriTix.Core;
using Android.Content;
using Android.Support.Design.Widget;
using System.Timers;
using Android.Support.V4.View;
using Android.Widget;
using Java.Lang;

namespace TalriTix.Droid
{
    [Activity(Label = "@string/app_name", Icon = "@drawable/ic_launcher", Theme = "@style/CustomAppTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class ContactsListActivity : MasterActivity
    {
        /// <summary>
        /// Recreated and re-registered in every OnResume.
        /// </summary>
        private ActionBarDrawerToggle mDrawerToggle;
        private LocationContactsListFragment locationContactsListFragment;

        private string textForSearch;
        private bool connectionON;
        private ContactsListActivity self;
        public IMenuItem searchItem;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            self = this;

            //Get Extra
            textForSearch = Intent.GetStringExtra("keyCompanyContactsTextForSearch");

            //Set Toolbar
            ZALLENEXTitle = ContactListString.LabelTitleSearchContacts;
            TitleIcon = "\uE037";
            // The menu button opens the left drawer through mainLeftMenuManager.
            LeftButtons.Add(new NavigationBarButton(Convert.ToChar("K"), (sender, args) =>
            {
                self.mainLeftMenuManager.MenuIconClick(self.sceneView);
            }, this));

            // Offline, no fragment is created and locationContactsListFragment stays null; the
            // filter and result paths check for that.
            connectionON = UtilitiesHelper.CheckForNetwork(this);
            if (connectionON)
            {
                //Load list fragment
                Bundle bundle = new Bundle();
                bundle.PutString("keyCompanyContactsTextForSearch", textForSearch);
                bundle.PutString("keyCompanyContactsAction", "keyCompanyContactsActionFromSearch");
                locationContactsListFragment = new LocationContactsListFragment();
                locationContactsListFragment.Arguments = bundle;
                // No back stack entry, so Back never pops the list; it goes to OnBackPressed's own
                // handling.
                this.SupportFragmentManager.BeginTransaction()
                    .Replace(Resource.Id.fragmentContainer, locationContactsListFragment).Commit();
            }

            //Glyph
            var bitmap = SvgFactory.GetBitmap(Resources, Resource.Drawable.add_iphone_portada, 30, 30, null, SvgFillMode.Fit);
            GetFloatingActionButton().SetImageBitmap(bitmap);

            //Add new contact floating button
            GetFloatingActionButton().Click -= onClickFab;
            GetFloatingActionButton().Click += onClickFab;
            GetFloatingActionButton().Show();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Rebuilding the toggle and the dynamic left menu on each resume keeps the drawer in
            // step with the current toolbar and sceneView.
            mDrawerToggle = new MainMenuDrawer(this, sceneView, toolbar, Resource.String.openDrawer, Resource.String.closeDrawer);
            sceneView.SetDrawerListener(mDrawerToggle);
            MainMenu.Instance.GetMenuLeftDynamic(this);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // ContactInfoEditActivity uses ADD whenever its caller is not ContactInfoActivity,
            // which includes this screen's floating button.
            if (requestCode == Convert.ToInt32(CompanyEditActions.ADD))
            {
                //IfResult.Ok, means new contact added, refresh the list, mark with true
                if (resultCode == Result.Ok && locationContactsListFragment != null)
                {
                    // Only an Ok result with a loaded fragment sets the refresh spinner.
                    locationContactsListFragment.swipeToRefreshLayout.Refreshing = true;
                }
            }
        }

        public override void OnBackPressed()
        {
            if (!MainMenu.Instance.menuOpen)
            {
                // More toolbar buttons than the single menu button mean contacts are selected, so
                // Back clears the selection instead of leaving.
                if (LeftButtons.Count > 1)
                {
                    //Unselect items on the list
                    locationContactsListFragment.DeselectAllContacts();
                }
                else
                {
                    if (IsTaskRoot)
                    {
                        // As the task root, Back only leaves after the user confirms with the
                        // snackbar's OK action.
                        Snackbar snackbar = UtilitiesHelper.SetSnackBar(myActivity, fabInMaster, GeneralString.LabelFeedbackBackButton);
                        snackbar.SetAction(GeneralString.LabelOk, (obj => 
                        {
                            base.OnBackPressed();
                        }));
                        snackbar.Show();
                    }
                    else
                    {
                        // searchItem is assigned in OnCreateOptionsMenu.
                        searchItem.CollapseActionView();
                        base.OnBackPressed();
                    }
                }
            }
            //only if menu open
            else
            {
                sceneView.CloseDrawer(GravityCompat.Start);
            }
        }

        /// <summary>
        /// Clears the menu-open flag, starts the search screen and finishes the caller's task, so
        /// the new screen is usually the task root that OnBackPressed checks.
        /// </summary>
        public static void SetAndStartActivity(Android.App.Activity context, string searchText)
        {
            //Clear menuOpen
            MainMenu.Instance.menuOpen = false;

            //Create extra bundle
            Bundle bundle = new Bundle();
            bundle.PutString("keyCompanyContactsTextForSearch", searchText);

            //Go to Activity
            Intent intent = new Intent(context, typeof(ContactsListActivity));
            intent.PutExtras(bundle);
            context.StartActivity(intent);

            //Clear the Parent stack
            context.FinishAffinity();
        }

        /// <summary>
        /// Restores the same title, icon and menu button as OnCreate after ClearMasterToolbar.
        /// </summary>
        public void SetMasterToolbar()
        {
            ClearMasterToolbar();
            //Set Toolbar
            ZALLENEXTitle = ContactListString.LabelTitleSearchContacts;
            TitleIcon = "\uE037";
            LeftButtons.Add(new NavigationBarButton(Convert.ToChar("K"), (sender, args) =>
            {
                mainLeftMenuManager.MenuIconClick(sceneView);
            }, this));
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.search_view_menu, menu);

            //Collapse the search text view by default
            searchItem = menu.FindItem(Resource.Id.action_search);
            SearchItemListener searchListener = new SearchItemListener(this);
            MenuItemCompat.SetOnActionExpandListener(searchItem, searchListener);
            searchItem.SetTitle(GeneralString.LabelSearchToolbarTitle);
            MenuItemCompat.SetOnActionExpandListener(searchItem, searchListener);

            //customize hint
            Android.Support.V7.Widget.SearchView searchView = (Android.Support.V7.Widget.SearchView)menu.FindItem(Resource.Id.action_search).ActionView;
            searchView.QueryHint = GeneralString.LabelSearch;

            UtilitiesHelper.CustomizeFilterView(searchView);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Each selection adds another QueryTextChange handler; every change lowercases the
            // text and passes it to the fragment, and a missing fragment is ignored.
            if (item.ItemId == Resource.Id.action_search)
            {
                //Search action view
                var searchView = MenuItemCompat.GetActionView(item).JavaCast<Android.Support.V7.Widget.SearchView>();
                searchView.QueryHint = ContactListString.LabelSearchHint;
                searchView.QueryTextChange += (s, e) =>
                {
                    //Action performed when user enters/changes text 
                    string text = e.NewText.ToLower();
                    locationContactsListFragment?.DoFilter(text);
                };

            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Starts the editor with an empty Contact, an empty location id and name, the csAdd
        /// action, and not from the main menu, so the request code is ADD.
        /// </summary>
        private void onClickFab(object sender, EventArgs e)
        {
            //Go to edit
            Contact tempContact = new Contact();
            ContactInfoEditActivity.SetAndStartActivity(self, tempContact, "", "", ContactEditActions.csAdd, false);
        }

        //Search toolbar Listener
        private class SearchItemListener : Java.Lang.Object, MenuItemCompat.IOnActionExpandListener
        {
            ContactsListActivity contactsListActivity;

            public SearchItemListener(ContactsListActivity contactsListActivity)
            {
                this.contactsListActivity = contactsListActivity;
            }

            public bool OnMenuItemActionCollapse(IMenuItem item)
            {
                //When collapsed
                contactsListActivity.GetFloatingActionButton().Visibility = ViewStates.Visible;

                return true;
            }

            public bool OnMenuItemActionExpand(IMenuItem item)
            {
                //when expanded
                contactsListActivity.GetFloatingActionButton().Visibility = ViewStates.Gone;
                return true;
            }
        }
    }
}
