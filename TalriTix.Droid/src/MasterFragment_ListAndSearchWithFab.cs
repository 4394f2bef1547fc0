/*
 * Sets up the common views of a list screen and decides when the list is loaded. OnCreateView
 * inflates the search-and-list layout, gives the RecyclerView a vertical LinearLayoutManager and
 * the fast scroller, hooks pull to refresh and styles the empty view. Subclasses fill the list by
 * overriding Populate. OnResume calls it each time the fragment returns to the front, and the pull
 * handler calls it again. The base Populate does nothing.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using renrorio.droid;
using SearchView = Android.Widget.SearchView;

namespace TalriTix.Droid
{
    /// <summary>
    /// The base of the list screens: a search box, a list with its fast scroller, pull to refresh, an empty view and a
    /// floating button. The list is filled by Populate each time the screen shows, and again when pulled.
    /// </summary>
    public class MasterFragment_ListAndSearchWithFab : Android.Support.V4.App.Fragment
    {
        public View rootView;
        public LayoutInflater myInflater;
        public Activity myContext;
        public MasterActivity myMasterActivity;
        public LinearLayout linearLayoutSearch;
        public SearchView searchView;
        public IMenuItem searchItem;
        public string textForSearch;
        public RecyclerView recyclerView;
        public LinearLayoutManager linearLayoutManager;
        public FastScroller fastScroller;
        public SwipeRefreshLayout swipeToRefreshLayout;
        public View emptyView;
        public TextView textViewEmptyMessage, textViewEmptyIcon;
        public FloatingActionButton floatingButton;
        public Bitmap svgImgAdd;
        public ProgressDialog progressDialog;
        public bool connectionON;
        public long myLastClickTime;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            myInflater = inflater;
            myContext = Activity;
            // Null when the host activity is not a MasterActivity, while myContext is still set.
            myMasterActivity = Activity as MasterActivity;
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            rootView = inflater.Inflate(Resource.Layout.MasterLayout_SearchAndList, container, false);

            linearLayoutSearch = rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutSearch);
            searchView = rootView.FindViewById<SearchView>(Resource.Id.searchView);
            recyclerView = rootView.FindViewById<RecyclerView>(Resource.Id.recyclerView);
            linearLayoutManager = new LinearLayoutManager(Activity);
            // The layout manager is set before the fast scroller is tied to the list.
            recyclerView.SetLayoutManager(linearLayoutManager);
            fastScroller = rootView.FindViewById<FastScroller>(Resource.Id.fastScroller);
            fastScroller.SetRecyclerView(recyclerView);
            swipeToRefreshLayout = rootView.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeToRefreshLayout);
            swipeToRefreshLayout.Refresh += SwipeToRefresh_Refresh;
            emptyView = rootView.FindViewById(Resource.Id.emptyView);
            textViewEmptyMessage = rootView.FindViewById<TextView>(Resource.Id.textViewEmptyMessage);
            textViewEmptyIcon = rootView.FindViewById<TextView>(Resource.Id.textViewEmptyIcon);
            StylesManager.Instance.Set02_Body1(textViewEmptyMessage);
            StylesManager.Instance.SetAppGrayIcon_Headline(textViewEmptyIcon);
            floatingButton = rootView.FindViewById<FloatingActionButton>(Resource.Id.floatingButton);
            return rootView;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Runs on first show and on every return, so the list reloads each time the screen
            // appears.
            Populate();
        }

        public virtual void Populate()
        {
        }

        /// <summary>
        /// The spinner a pull starts stays until Refreshing is set false, which nothing here does,
        /// so an override of Populate or of this handler has to stop it.
        /// </summary>
        public virtual void SwipeToRefresh_Refresh(object sender, EventArgs e)
        {
            Populate();
        }
    }
}
