/*
 * Shows the dashboard screen inside the MasterActivity layout. On creation it sets the title, the
 * font icon and a left menu button. Only when a network check passes does it place a notification
 * list fragment into the fragment container. Back presses close an open left drawer first, ask for
 * snackbar confirmation when this activity is the task root, and otherwise go back normally.
 * SetAndStartActivity is how other screens open it: it clears the shared menu flag, starts the
 * dashboard and finishes the caller together with the activities below it that share its affinity.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;

using TalriTix.Droid.Fragment;

namespace TalriTix.Droid
{
    [Activity(Label = "@string/app_name", Icon = "@drawable/ic_launcher", ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation, Theme = "@style/CustomAppTheme")]
    public class DashboardActivity : MasterActivity
    {
        NotificationListFragment notificationListFragment;
        bool connectionON;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            OverridePendingTransition(Resource.Animation.animation_slide_in_left, Resource.Animation.animation_slide_out_left);

            ZALLENEXTitle = Core.DashboardString.LabelTitleDashboard;

            //Font icon
            TitleIcon = "\ue001";

            // The left button forwards taps to mainLeftMenuManager, which opens or closes the
            // drawer held by sceneView.
            LeftButtons.Add(new NavigationBarButton(
                   Convert.ToChar("K"),
                  (sender, args) =>
                   {
                       mainLeftMenuManager.MenuIconClick(sceneView);
                   },
                 this));

            // The network is checked once, at creation; when it is off, no fragment is placed in
            // the container.
            connectionON = UtilitiesHelper.CheckForNetwork(this);

            if (connectionON)
            {
                Bundle bundle = new Bundle();
                // The fragment receives this key and value through its Arguments, which are set
                // before the transaction commits.
                bundle.PutString("KeyDashboardAction", "KeyDashboardNotificationList");

                notificationListFragment = new NotificationListFragment();
                notificationListFragment.Arguments = bundle;
                // Replace removes any fragment already in the container before adding this one.
                SupportFragmentManager.BeginTransaction().Replace(Resource.Id.fragment_container, notificationListFragment).Commit();
            }

        }

        public override void OnBackPressed()
        {
            if (MainMenu.Instance.menuOpen == false)
            {
                // At the task root, leaving would end the task, so the user must confirm through
                // the snackbar's OK action.
                if (IsTaskRoot)
                {
                    Android.Support.Design.Widget.Snackbar snackbar =
                       UtilitiesHelper.SetSnackBar(myActivity, fabInMaster, Core.GeneralString.LabelFeedbackBackButton);
                    snackbar.SetAction(Core.GeneralString.LabelOk, (obj) => {
                        base.OnBackPressed();
                    });
                    snackbar.Show();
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

        public static void SetAndStartActivity(Activity context)
        {
            // The flag is cleared so that OnBackPressed on the new screen does not treat the
            // drawer as open.
            MainMenu.Instance.menuOpen = false;
            Intent intent = new Intent(context, typeof(DashboardActivity));
            context.StartActivity(intent);
            context.FinishAffinity();
        }

    }
}
