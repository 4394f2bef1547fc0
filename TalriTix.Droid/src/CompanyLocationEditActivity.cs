/*
 * Hosts the company editor and the location editor in one activity. SetAndStartActivity packs the
 * action and the company-location details, as JSON, into the intent. OnCreate reads them back,
 * chooses the editor fragment by the action, and passes both strings on as the fragment's
 * arguments. OnBackPressed then chooses between closing the menu drawer, popping an inner fragment
 * and finishing the activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.View;
using Android.Views;
using Newtonsoft.Json;
using TalriTix.Core;

namespace TalriTix.Droid
{
    /// <summary>
    /// The company and location editors: a company (new, then its first location, or edited) in CompanyEditFragment,
    /// a location (added to a company, starting empty, or edited) in LocationEditFragment. The action is also the request code.
    /// </summary>
    [Activity(Label = "CompanyLocationEditActivity", Icon = "@drawable/ic_launcher", Theme = "@style/CustomAppTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class CompanyLocationEditActivity : MasterActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            string action = Intent.GetStringExtra("keyLocationInfoEditAction");
            TitleIcon = "p";
            LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, this));

            Bundle arguments = new Bundle();
            arguments.PutString("keyLocationInfoEditAction", action);
            arguments.PutString("keyCompanyLocationInfoObject", Intent.GetStringExtra("keyCompanyLocationInfoObject"));
            // Only ADD and EDIT open the company editor; every other action opens the location
            // editor.
            Android.Support.V4.App.Fragment editor = action == CompanyEditActions.ADD.ToString() || action == CompanyEditActions.EDIT.ToString()
                ? new CompanyEditFragment()
                : new LocationEditFragment();
            editor.Arguments = arguments;
            // The first editor goes onto the back stack as entry one. OnBackPressed finishes the
            // activity instead of popping that entry, which would leave an empty frame.
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.FrameLayoutMasterPage, editor).AddToBackStack(null).Commit();
        }

        public override void OnBackPressed()
        {
            if (MainMenu.Instance.menuOpen)
            {
                sceneView.CloseDrawer(GravityCompat.Start);
            }
            else if (SupportFragmentManager.BackStackEntryCount > 1)
            {
                // More than one entry means an inner fragment is open, so its toolbar buttons are
                // cleared before it is popped.
                ClearLeftAndRightButtons(false, true);
                base.OnBackPressed();
            }
            else
            {
                Finish();
            }
        }

        public static void SetAndStartActivity(Activity context, CompanyEditActions action, CompanyLocationDetails companyLocationDetails, bool comeFromMainMenu = false)
        {
            // The menu is marked closed before the new activity starts.
            MainMenu.Instance.menuOpen = false;
            if (action == CompanyEditActions.ADD_LOCATION_TO_COMPANY)
            {
                // A new location keeps only the company data, so its editor starts with empty
                // location fields.
                companyLocationDetails = new CompanyLocationDetails { companyInformation = companyLocationDetails.companyInformation };
            }
            Bundle bundle = new Bundle();
            bundle.PutString("keyLocationInfoEditAction", action.ToString());
            bundle.PutString("keyCompanyLocationInfoObject", JsonConvert.SerializeObject(companyLocationDetails));
            Intent intent = new Intent(context, typeof(CompanyLocationEditActivity));
            intent.PutExtras(bundle);
            // The enum's numeric value is used as the request code, so the returning result shows
            // which action it came from.
            context.StartActivityForResult(intent, Convert.ToInt32(action));
            if (comeFromMainMenu)
            {
                // FinishAffinity finishes the calling activity and the activities below it in the
                // task that share its affinity, so pressing back does not return to them.
                context.FinishAffinity();
            }
        }
    }
}
