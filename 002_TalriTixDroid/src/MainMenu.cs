using System;
using System.Collections.Generic;
using Android.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Widget;
using TalriTix.Core;

namespace TalriTix.Droid
{
    /// <summary>
    /// The drawer's main menu: the places a user can go from any screen.
    /// </summary>
    public class MainMenu
    {
        public static MainMenu Instance { get; } = new MainMenu();

        public bool menuOpen;

        // Each entry: its label and where it leads from the activity that shows the drawer.
        readonly List<Tuple<string, Action<Activity>>> entries = new List<Tuple<string, Action<Activity>>>
        {
            Tuple.Create<string, Action<Activity>>(MainMenuString.LabelDashboard, DashboardActivity.SetAndStartActivity),
            Tuple.Create<string, Action<Activity>>(MainMenuString.LabelAbout, AboutActivity.SetAndStartActivity),
            Tuple.Create<string, Action<Activity>>(MainMenuString.LabelSupport, SupportActivity.SetAndStartActivity),
            Tuple.Create<string, Action<Activity>>(MainMenuString.LabelLogout, LoginActivity.SetAndStartActivity_DoLogout),
        };

        public void GetMenuLeftDynamic(Activity activity)
        {
            ListView listViewMenu = activity.FindViewById<ListView>(Resource.Id.lstMenu);
            listViewMenu.Adapter = new ArrayAdapter<string>(activity, Resource.Layout.item_SimpleText, entries.ConvertAll(e => e.Item1));
            listViewMenu.ItemClick -= HandleMenuItemClick;
            listViewMenu.ItemClick += HandleMenuItemClick;
        }

        void HandleMenuItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var activity = (Activity)((ListView)sender).Context;
            activity.FindViewById<DrawerLayout>(Resource.Id.sceneView).CloseDrawer(GravityCompat.Start);
            entries[e.Position].Item2(activity);
        }

        // A screen that needs a session sends the user to log in when there is none.
        public void CheckLogin(Activity activity)
        {
            if (string.IsNullOrEmpty(User.Instance.passportKey))
            {
                LoginActivity.GoToLogin(activity);
            }
        }
    }
}
