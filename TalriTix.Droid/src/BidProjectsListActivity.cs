/*
 * Shows a list of bid projects: either the results of a text search or the projects with one
 * status, depending on the action string in the launching intent. SetAndStartActivity packs that
 * action, with its search text or its status, into intent extras. OnCreate reads them back to set
 * the title and passes them as arguments to a BidProjectsListFragment, which builds the list. The
 * toolbar search box then filters that fragment's list as the user types. The back button and the
 * left navigation button both depend on the shared MainMenu drawer state.
 */
using System;
using TalriTix.Core;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.Net;
using Android.Support.V4.App;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Graphics;
using Android.Views.InputMethods;
using SearchView = Android.Support.V7.Widget.SearchView;

namespace TalriTix.Droid
{
    /// <summary>
    /// The activity handles orientation and screen size changes itself, so a rotation does not
    /// recreate it or rerun OnCreate.
    /// </summary>
    [Activity(Label = "@string/app_name",
        Icon = "@drawable/ic_launcher",
        Theme = "@style/CustomAppTheme",
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class BidProjectsListActivity: MasterActivity
    {
        Android.Support.V7.App.ActionBarDrawerToggle mDrawerToggle;
        /// <summary>
        /// Stays null when OnCreate found no network, which is why the filter handler calls it
        /// through the null-conditional operator.
        /// </summary>
        BidProjectsListFragment bidProjectsListFragment;
        /// <summary>
        /// Set from intent extras; only the fields that belong to the current action get values,
        /// and the rest stay null.
        /// </summary>
        string projectAction, projectStatusName, projectStatusId, projectTextForSearch;
        bool connectionON;
        public IMenuItem searchItem;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            myActivity = this;
            projectAction = Intent.GetStringExtra("KeyProjectAction");
            TitleIcon = "@";
            LeftButtons.Add(new NavigationBarButton('K', delegate { mainLeftMenuManager.MenuIconClick(sceneView); }, this));

            // An action other than these two strings leaves the title unset and all three values
            // null, but they are still passed on to the fragment.
            switch (projectAction)
            {
                case "keyProjectSearch":
                    projectTextForSearch = Intent.GetStringExtra("keyProjectTextForSearch");
                    ZALLENEXTitle = BidProjectsListString.LabelTitleSearchProjects;
                    break;
                case "keyProjectList":
                    projectStatusId = Intent.GetStringExtra("KeyProjectStatusId");
                    projectStatusName = Intent.GetStringExtra("KeyProjectStatusName");
                    ZALLENEXTitle = projectStatusName;
                    break;
            }
            // With no connection, no fragment is attached, so the container stays empty and the
            // search filter does nothing.
            connectionON = UtilitiesHelper.CheckForNetwork(this);
            if (connectionON)
            {
                // These keys must match the ones the fragment reads exactly, including case; the
                // search text key starts with a lower-case k, unlike the other two.
                Bundle args = new Bundle();
                args.PutString("KeyProjectAction", projectAction);
                args.PutString("KeyProjectStatusId", projectStatusId);
                args.PutString("keyProjectTextForSearch", projectTextForSearch);
                bidProjectsListFragment = new BidProjectsListFragment();
                bidProjectsListFragment.Arguments = args;
                SupportFragmentManager.BeginTransaction().Replace(Resource.Id.viewContainer, bidProjectsListFragment).Commit();
            }
        }

        public override void OnBackPressed()
        {
            // While the drawer is open, back only closes it; menuOpen is kept current by
            // MainMenuDrawer's open and close callbacks.
            if (!MainMenu.Instance.menuOpen)
            {
                // When this activity is the last one in its task, back would leave the app, so a
                // snackbar asks first and its OK action performs the default back.
                if (IsTaskRoot)
                {
                    //HELPER Choose style, it's important to have a correct height after Settext
                    var snack = UtilitiesHelper.SetSnackBar(myActivity, fabInMaster, GeneralString.LabelFeedbackBackButton);
                    snack.SetAction(GeneralString.LabelOk, (obj) =>
                    {
                        base.OnBackPressed();
                    });
                    snack.Show();
                }
                else
                {
                    base.OnBackPressed();
                }
            }
            else
            {
                sceneView.CloseDrawer(GravityCompat.Start);
            }
        }

        /// <summary>
        /// Starts this list with the extras OnCreate expects, then calls FinishAffinity, which
        /// finishes the calling activity and those below it in the task.
        /// </summary>
        public static void SetAndStartActivity(Activity context, string myProjectAction, string searchText, string statusName, string statusId)
        {
            // Cleared so the new activity starts with the menu treated as closed; otherwise its
            // back press would only try to close the drawer.
            MainMenu.Instance.menuOpen = false;
            Bundle bundle = new Bundle();
            bundle.PutString("KeyProjectAction", myProjectAction);
            // Only the extras for the given action are added; an unknown action sends just the
            // action string.
            if (myProjectAction == "keyProjectSearch")
            {
                bundle.PutString("keyProjectTextForSearch", searchText);
            }
            else if (myProjectAction == "keyProjectList")
            {
                bundle.PutString("KeyProjectStatusId", statusId);
                bundle.PutString("KeyProjectStatusName", statusName);
            }
            Intent intent = new Intent(context, typeof(BidProjectsListActivity));
            intent.PutExtras(bundle);
            context.StartActivity(intent);
            context.FinishAffinity();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_talritix, menu);
            searchItem = menu.FindItem(Resource.Id.action_main_activity_search);
            searchItem.SetTitle(BidProjectsListString.LabelSearchHint);
            searchItem.SetVisible(true);

            SearchView subSearchView;
            // This is the same item as searchItem; its action view is the support SearchView,
            // which the helper styles.
            subSearchView = (SearchView)menu.FindItem(Resource.Id.action_main_activity_search).ActionView;
            subSearchView.QueryHint = GeneralString.LabelSearch;
            UtilitiesHelper.CustomizeFilterView(subSearchView);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.action_main_activity_search)
            {
                // Selecting the search item subscribes a handler to its SearchView. The handler
                // lower-cases each new query and passes it to the fragment, so typing "Roof"
                // filters with "roof".
                Java.Interop.JavaObjectExtensions.JavaCast<SearchView>(MenuItemCompat.GetActionView(item)).QueryTextChange += (sender, e) =>
                {
                    var filterText = e.NewText.ToLower();
                    bidProjectsListFragment?.DoFilter(filterText);
                };
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
