/*
 * Hosts a single edit fragment for a location certification, passing it the serialized
 * certification, location key and action string that arrive as intent extras. SetAndStartActivity
 * packs those three strings into an intent from a calling activity. OnCreate reads them back under
 * the same keys and hands them to SetAndStartCertificationEditFragment, which swaps the fragment
 * into the content container. Static fields hold the current activity, its fragment manager and
 * the search menu item so that static methods can reach them. Back presses and toolbar search are
 * routed to static members of CertificationEditFragment.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Newtonsoft.Json;
using TalriTix.Core;
using FragmentManager = Android.Support.V4.App.FragmentManager;
using static Android.Support.V7.Widget.SearchView;

namespace TalriTix.Droid
{
    [Activity(
        Label = "CertificationEditActivity",
     Icon = "@drawable/ic_launcher",
     Theme = "@style/CustomAppTheme",
     ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
     WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]
    public class CertificationEditActivity : MasterActivity
    {
        #region Public Properties

        /// <summary>
        /// Assigned in OnCreate and read by the static SetAndStartCertificationEditFragment, so
        /// that method only works after this activity has been created.
        /// </summary>
        public static AppCompatActivity myActivity;

        public static FragmentManager mySupportFragmentManager;

        /// <summary>
        /// Kept from OnCreateOptionsMenu; its visibility follows whether the fragment's list of
        /// certifications to add is showing.
        /// </summary>
        public static IMenuItem searchItem;

        #endregion

        #region Private Properties

        private static ActionBarDrawerToggle mDrawerToggle;

        private static string certificationEditActions;

        private static CertificationEditFragment certificationEditFragment;

        private static string certificationEditExtra;

        private static string locationId;

        private static LocationCertification locationCertification;

        #endregion

        #region Life Cycle

        protected override void OnCreate(Bundle savedInstanceState)
        {
            mySupportFragmentManager = SupportFragmentManager;

            base.OnCreate(savedInstanceState);
            // This must come before the fragment is started below, because
            // SetAndStartCertificationEditFragment reaches the fragment manager through
            // myActivity.
            myActivity = this;

            // These keys match the ones written by SetAndStartActivity; the certification stays a
            // JSON string here and is forwarded unchanged to the fragment.
            certificationEditExtra = Intent.GetStringExtra("keyCertificationObject");
            locationId = Intent.GetStringExtra("keyLocationId");
            certificationEditActions = Intent.GetStringExtra("keyCertificationEditActions");

            SetAndStartCertificationEditFragment(certificationEditExtra, locationId, certificationEditActions);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // A new drawer toggle is built on every resume and registered as the drawer listener,
            // replacing the previous one.
            mDrawerToggle = new MainMenuDrawer(this, sceneView, toolbar, Resource.String.drawer_open, Resource.String.drawer_close);

            sceneView.SetDrawerListener(mDrawerToggle);
            MainMenu.Instance.GetMenuLeftDynamic(this);

        }

        #endregion

        #region Public Methods

        public static void SetAndStartActivity(Activity myActivity, LocationCertification certification, string locationKey, string certificationEditActions)
        {
            Bundle bundle = new Bundle();
            // Bundles hold strings, so the certification travels as JSON and the receiving side
            // must deserialize it.
            string certificationEditJson = JsonConvert.SerializeObject(certification);
            bundle.PutString("keyCertificationObject", certificationEditJson);
            bundle.PutString("keyLocationId", locationKey);
            bundle.PutString("keyCertificationEditActions", certificationEditActions);
            Intent intent = new Intent(myActivity, typeof(CertificationEditActivity));
            intent.PutExtras(bundle);
            myActivity.StartActivity(intent);
        }

        public static void SetAndStartCertificationEditFragment(string certificationInfoJson, string locationId, string certificationEditAction)
        {
            Bundle arguments = new Bundle();
            arguments.PutString("keyCertificationObject", certificationInfoJson);
            arguments.PutString("keyLocationId", locationId);
            arguments.PutString("keyCertificationEditActions", certificationEditAction);

            certificationEditFragment = new CertificationEditFragment
            {
                Arguments = arguments
            };
            // Replace plus AddToBackStack makes the first edit fragment the single back stack
            // entry, which is the count of 1 that OnBackPressed checks.
            myActivity.SupportFragmentManager.BeginTransaction()
                    .Replace(Resource.Id.content, certificationEditFragment)
                    .AddToBackStack(null)
                    .Commit();
        }

        public override void OnBackPressed()
        {
            // While the side menu is open, back only closes the drawer and none of the branches
            // below run.
            if (!MainMenu.Instance.menuOpen)
            {
                InputMethodManager imm = (InputMethodManager)GetSystemService(InputMethodService);
                imm.HideSoftInputFromWindow(fabInMaster.WindowToken, HideSoftInputFlags.None);
                // With this activity as the task root and only the edit fragment stacked, leaving
                // would exit the task, so a snackbar asks for confirmation and only its OK action
                // runs the default back handling.
                if (IsTaskRoot && mySupportFragmentManager.BackStackEntryCount == 1)
                {
                    Snackbar snackbar = UtilitiesHelper.SetSnackBar(myActivity, fabInMaster, GeneralString.LabelFeedbackBackButton);
                    snackbar.SetAction(GeneralString.LabelOk, (obj) => { base.OnBackPressed(); });
                    snackbar.Show();
                }
                else if (mySupportFragmentManager.BackStackEntryCount == 1)
                {
                    // Otherwise, with one entry, the fragment's static handler decides what back
                    // does, as long as a fragment has been created.
                    if (certificationEditFragment != null)
                    {
                        CertificationEditFragment.MyOnBackPressed();
                    }
                }
                else if (mySupportFragmentManager.BackStackEntryCount == 0)
                {
                    // With an empty back stack, the toolbar's left and right buttons are cleared
                    // before the default back handling runs.
                    ClearLeftAndRightButtons(true, true);
                    base.OnBackPressed();
                }
                else
                {
                    // Any count above one closes the whole activity instead of popping a single
                    // fragment.
                    Finish();
                }
            }
            else
            {
                sceneView.CloseDrawer(Android.Support.V4.View.GravityCompat.Start);
            }

        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.filter_toolbar_filter_menu, menu);
            searchItem = menu.FindItem(Resource.Id.ToolbarMenuItemIdSearch);
            searchItem.SetTitle(GeneralString.LabelSearchToolbarTitle);
            // The search action is shown only while the fragment's add list is visible, so
            // filtering is offered only when there is something to filter.
            if (CertificationEditFragment.lstViewCertificationsToAdd.Visibility == ViewStates.Visible)
            {
                searchItem.SetVisible(true);
            }
            else
            {
                searchItem.SetVisible(false);
            }


            SearchView sv = (SearchView)menu.FindItem(Resource.Id.ToolbarMenuItemIdSearch).ActionView;
            sv.QueryHint = GeneralString.LabelSearch;
            UtilitiesHelper.CustomizeFilterView(sv);

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Handle item selection
            switch (item.ItemId)
            {
                case Resource.Id.ToolbarMenuItemIdSearch:
                    SearchView sv = MenuItemCompat.GetActionView(item).JavaCast<SearchView>();
                    // Each text change is lowercased and passed to the fragment's static DoFilter,
                    // so filtering reacts as the user types rather than on submit.
                    sv.QueryTextChange += (s, e) => { CertificationEditFragment.DoFilter(e.NewText.ToLower()); };
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }
        #endregion
    }
}
