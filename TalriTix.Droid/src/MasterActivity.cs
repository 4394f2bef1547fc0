/*
 * Builds the shared screen frame that other activities inherit. OnCreate inflates the master
 * layout, looks up the toolbar, drawer, content frame and floating button, styles the title views,
 * and wires the drawer and its menu. Screens then set the title through ZALLENEXTitle and
 * TitleIcon and add buttons to LeftButtons or RightButtons. Each of those ToolbarButtons
 * collections puts an added button into its own LinearLayout. The fields are filled in OnCreate,
 * so none of them can be used before it runs.
 */
using System.Collections.ObjectModel;
using Android.App;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;

namespace TalriTix.Droid
{
    /// <summary>
    /// The base of the app's screens: the toolbar (title, title icon, left and right buttons), the drawer with the main menu,
    /// the floating action button and the content frame that holds each screen's content and fragments.
    /// </summary>
    public class MasterActivity : AppCompatActivity
    {
        /// <summary>
        /// Each wraps the layout of one toolbar side; adding to or clearing it changes what the
        /// toolbar shows.
        /// </summary>
        public ToolbarButtons LeftButtons, RightButtons;
        public FloatingActionButton fabInMaster;
        public DrawerLayout sceneView;
        public Android.Support.V7.Widget.Toolbar toolbar;
        public CoordinatorLayout coordinatorLayout;
        public RelativeLayout contentFrame;
        public MainLeftMenuManager mainLeftMenuManager = new MainLeftMenuManager();
        public Activity myActivity;
        TextView textViewTitle, textViewTitleIcon;

        /// <summary>
        /// Reads and writes the toolbar title view directly; it throws NullReferenceException if
        /// used before OnCreate has found that view.
        /// </summary>
        public string ZALLENEXTitle
        {
            get { return textViewTitle.Text; }
            set { textViewTitle.Text = value; }
        }

        public string TitleIcon
        {
            get { return textViewTitleIcon.Text; }
            set { textViewTitleIcon.Text = value; }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The layout must be set before the FindViewById calls below, which return null
            // otherwise.
            SetContentView(Resource.Layout.MasterLayout);
            myActivity = this;

            sceneView = FindViewById<DrawerLayout>(Resource.Id.sceneView);
            toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            coordinatorLayout = FindViewById<CoordinatorLayout>(Resource.Id.coordinatorLayout);
            contentFrame = FindViewById<RelativeLayout>(Resource.Id.contentFrame);
            fabInMaster = FindViewById<FloatingActionButton>(Resource.Id.fabInMaster);
            textViewTitle = FindViewById<TextView>(Resource.Id.textViewMasterTitle);
            textViewTitleIcon = FindViewById<TextView>(Resource.Id.textViewMasterTitleIcon);
            StylesManager.Instance.Set04_Title(textViewTitle);
            StylesManager.Instance.SetAppOrangeIcon_Headline(textViewTitleIcon);
            LeftButtons = new ToolbarButtons(FindViewById<LinearLayout>(Resource.Id.linearLayoutMasterLeftButtons));
            RightButtons = new ToolbarButtons(FindViewById<LinearLayout>(Resource.Id.linearLayoutMasterRightButtons));

            // The drawer listener gets the toolbar and the open and close string resources; the
            // menu is built only after all views are found.
            sceneView.SetDrawerListener(new MainMenuDrawer(this, sceneView, toolbar, Resource.String.openDrawer, Resource.String.closeDrawer));
            MainMenu.Instance.GetMenuLeftDynamic(this);
        }

        /// <summary>
        /// Both sides are cleared by default; pass false to keep one.
        /// </summary>
        public void ClearLeftAndRightButtons(bool left = true, bool right = true)
        {
            if (left)
            {
                LeftButtons.Clear();
            }
            if (right)
            {
                RightButtons.Clear();
            }
        }

        public void RemoveTitle()
        {
            ZALLENEXTitle = string.Empty;
            TitleIcon = string.Empty;
        }

        /// <summary>
        /// Empties both button sides and the title and icon text, leaving a bare toolbar for the
        /// next screen to fill.
        /// </summary>
        public void ClearMasterToolbar()
        {
            ClearLeftAndRightButtons();
            RemoveTitle();
        }

        public FloatingActionButton GetFloatingActionButton()
        {
            return fabInMaster;
        }

        public void HideFloatingButton(Activity activity)
        {
            // The cast throws if the given activity is not a MasterActivity.
            UtilitiesHelper.HideFab((MasterActivity)activity);
        }
    }

    /// <summary>
    /// The buttons on one side of the toolbar: adding or clearing a button shows or removes it there.
    /// </summary>
    public class ToolbarButtons : Collection<NavigationBarButton>
    {
        readonly LinearLayout container;

        public ToolbarButtons(LinearLayout container)
        {
            this.container = container;
        }

        /// <summary>
        /// Collection.Add calls this with index Count, so the button is appended to the layout as
        /// well. An insert at a given index puts the view at the same place, which keeps list and
        /// layout in one order.
        /// </summary>
        protected override void InsertItem(int index, NavigationBarButton button)
        {
            base.InsertItem(index, button);
            container.AddView(button, index);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            // Removes every child of the container, including any view not added through this
            // collection.
            container.RemoveAllViews();
        }
    }

    /// <summary>
    /// The toolbar's menu button: opens the drawer, or closes it when it is open.
    /// </summary>
    public class MainLeftMenuManager
    {
        public void MenuIconClick(DrawerLayout drawer)
        {
            // Goes by the MainMenu flag rather than asking the drawer, so that flag has to track
            // the drawer's real state.
            if (MainMenu.Instance.menuOpen)
            {
                drawer.CloseDrawer(GravityCompat.Start);
            }
            else
            {
                drawer.OpenDrawer(GravityCompat.Start);
            }
        }
    }
}
