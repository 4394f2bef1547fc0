/*
 * Shows the detail of one notification. The launching screen passes a position and two int arrays,
 * one of notification ids and one of type ids, as intent extras. OnCreate copies them under the
 * same keys into the arguments of a NotificationDetailFragment. The fragment is added only when
 * the network check passes. The fragment, position, connection flag and the last created instance
 * are kept in static fields, so they are shared by every instance of this activity and not held
 * per screen.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;

using TalriTix.Droid.Fragment;

namespace TalriTix.Droid
{
    [Activity(Label = "@string/app_name", Icon = "@drawable/ic_launcher", ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation, Theme = "@style/CustomAppTheme")]
    public class NotificationDetailActivity : MasterActivity
    {

        static ActionBarDrawerToggle mDrawerToggle;

        static NotificationDetailFragment notificationDetailFragment;

        int[] notificationIdListIndex;

        int[] notificationTypeIdListIndex;

        static int position;

        static bool connectionON;

        static NotificationDetailActivity self;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Stores the most recently created instance in the static field.
            NotificationDetailActivity.self = this;

            // GetIntArrayExtra returns null when the extra is absent, and that null is then passed
            // on into the fragment's bundle.
            notificationIdListIndex = this.Intent.GetIntArrayExtra("KeyNotificationIdList");

            notificationTypeIdListIndex = this.Intent.GetIntArrayExtra("KeyNotificationTypeIdList");

            // The key must match the one written in SetAndStartActivity character for character;
            // if no position was sent, it falls back to 0.
            position = this.Intent.GetIntExtra("KeyNotificacionPosition", 0);

            ZALLENEXTitle = Core.DashboardString.LabelTitleDashboard;

            //Font icon
            TitleIcon = "\ue001";

            // This screen gets a back-type button instead of the drawer menu button that the
            // dashboard uses.
            LeftButtons.Add(new NavigationBarButton(
                    NavigationBarButtonType.BACK,
                    this));

            connectionON = UtilitiesHelper.CheckForNetwork(this);

            // When the network is off, no detail fragment is added.
            if (connectionON)
            {
                Bundle bundle = new Bundle();
                bundle.PutInt("KeyNotificacionPosition", position);
                bundle.PutIntArray("KeyNotificationIdList", notificationIdListIndex);
                bundle.PutIntArray("KeyNotificationTypeIdList", notificationTypeIdListIndex);

                notificationDetailFragment = new NotificationDetailFragment();
                notificationDetailFragment.Arguments = bundle;
                SupportFragmentManager.BeginTransaction().Replace(Resource.Id.fragment_container, notificationDetailFragment).Commit();
            }
        }

        /// <summary>
        /// Packs the extras into a Bundle and copies it into the intent. The caller is not
        /// finished, so pressing back returns to it.
        /// </summary>
        public static void SetAndStartActivity(Activity context, int position, int[] notificationIdListIndex, int[] notificationTypeIdListIndex, int[] NotificationsSystem)
        {
            Bundle bundle = new Bundle();
            bundle.PutInt("KeyNotificacionPosition", position);
            bundle.PutIntArray("KeyNotificationIdList", notificationIdListIndex);
            bundle.PutIntArray("KeyNotificationTypeIdList", notificationTypeIdListIndex);
            // This array is added to the intent extras under its own key.
            bundle.PutIntArray("NotificationsSystem", NotificationsSystem);

            Intent intent = new Intent(context, typeof(NotificationDetailActivity));
            intent.PutExtras(bundle);
            context.StartActivity(intent);
        }


    }
}
