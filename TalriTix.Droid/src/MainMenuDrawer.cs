/*
 * Drawer toggle for the main menu that keeps MainMenu.Instance.menuOpen in step with the drawer;
 * activities such as BidProjectsListActivity read that flag to decide what back does. On opening,
 * the drawer also hides the soft keyboard, and while sliding it shifts the coordinator layout
 * sideways so the content moves with the menu. The constructor looks up its views by id in the
 * owning activity, so that activity's layout must already be set.
 */
using TalriTix.Core;
using Newtonsoft.Json.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Support.V4.App;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Support.Design.Widget;
using Android.Graphics;
using Android.Webkit;
using Android.Text;
using Android.Text.Style;

namespace TalriTix.Droid
{
    class MainMenuDrawer : Android.Support.V7.App.ActionBarDrawerToggle
    {
        public AppCompatActivity owner;
        public DrawerLayout sceneView;
        LinearLayout viewContainer, mainMenuContainer;
        CoordinatorLayout coordinatorLayout;
        /// <summary>
        /// These fields are static, so they hold the views found by the most recently constructed
        /// drawer.
        /// </summary>
        static ListView lstView;
        static RelativeLayout lstViewContainer;

        public MainMenuDrawer(AppCompatActivity activity, DrawerLayout drawerLayout, Android.Support.V7.Widget.Toolbar toolbar, int openRes, int closeRes) :
            base(activity, drawerLayout, toolbar, openRes, closeRes)
        {
            owner = activity;
            sceneView = drawerLayout;
            coordinatorLayout = owner.FindViewById<CoordinatorLayout>(Resource.Id.coordinatorLayout);
            viewContainer = owner.FindViewById<LinearLayout>(Resource.Id.viewContainer);
            lstView = owner.FindViewById<ListView>(Resource.Id.lstMenu);
            mainMenuContainer = owner.FindViewById<LinearLayout>(Resource.Id.mainMenuContainer);
            lstViewContainer = owner.FindViewById<RelativeLayout>(Resource.Id.lstMenuContainer);
        }

        public override void OnDrawerClosed(View drawerView)
        {
            MainMenu.Instance.menuOpen = false;
        }

        public override void OnDrawerOpened(View drawerView)
        {
            InputMethodManager inputMethodManager = (InputMethodManager)owner.GetSystemService(Android.Content.Context.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(owner.FindViewById(Resource.Id.sceneView).WindowToken, HideSoftInputFlags.None);
            MainMenu.Instance.menuOpen = true;
        }

        public override void OnDrawerSlide(View drawerView, float slideOffset)
        {
            // Content moves by the menu width times the open fraction: with a 300 pixel wide menu,
            // an offset of 0.5 shifts it by 150 pixels, and a closed drawer gives 0.
            float moveFactor = mainMenuContainer.Width * slideOffset;
            coordinatorLayout.TranslationX = moveFactor;
        }
    }
}
