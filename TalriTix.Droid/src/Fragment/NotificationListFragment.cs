/*
 * Lists the user's notifications in a recycler view, reloaded on every resume and on a pull of
 * either of its two swipe refresh layouts. Populate fetches on a background thread and hands the
 * response to ShowNotifications on the UI thread, which rebuilds the adapter and switches between
 * the list and the empty view. The notifications field holds the list the rows were built from,
 * and HandleNotificationClick reads it to pass the keys of all notifications to the detail screen.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using TalriTix.Core;

namespace TalriTix.Droid.Fragment
{
    /// <summary>
    /// The dashboard's list of the user's notifications; a tap opens the notification's detail.
    /// </summary>
    public class NotificationListFragment : Android.Support.V4.App.Fragment
    {
        View rootView;
        RecyclerView recyclerView;
        /// <summary>
        /// One refresh layout wraps the list and the other wraps the empty message; only one shows
        /// at a time, and both reload the list.
        /// </summary>
        SwipeRefreshLayout swipeRefreshLayout, swipeRefreshLayoutEmptyView;
        TextView textViewEmptyMessage;
        /// <summary>
        /// Kept in the same order as the adapter's rows; replaced on each load and emptied on
        /// failure.
        /// </summary>
        List<DashboardNotifications> notifications = new List<DashboardNotifications>();

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            rootView = inflater.Inflate(Resource.Layout.RecyclerView, container, false);
            recyclerView = rootView.FindViewById<RecyclerView>(Resource.Id.recyclerV);
            recyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
            swipeRefreshLayout = rootView.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);
            swipeRefreshLayoutEmptyView = rootView.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayoutEmptyView);
            textViewEmptyMessage = rootView.FindViewById<TextView>(Resource.Id.emptyText);
            StylesManager.Instance.Set02_Body1(textViewEmptyMessage);
            swipeRefreshLayout.Refresh += delegate { Populate(); };
            swipeRefreshLayoutEmptyView.Refresh += delegate { Populate(); };
            return rootView;
        }

        // Loaded each time the dashboard shows, so that what was read since shows as read.
        public override void OnResume()
        {
            base.OnResume();
            Populate();
        }

        void Populate()
        {
            var progressDialog = CustomDialog.ShowProgressDialog(Activity, GeneralString.LabelPleaseWait);
            new Thread(new ThreadStart(delegate
            {
                Response<List<DashboardNotifications>> response = UserDA.GetUserNotifications();
                // Activity is null once the fragment is detached, and then the result is not
                // shown.
                Activity?.RunOnUiThread(() =>
                {
                    progressDialog.Dismiss();
                    swipeRefreshLayout.Refreshing = false;
                    swipeRefreshLayoutEmptyView.Refreshing = false;
                    ShowNotifications(response);
                });
            })).Start();
        }

        void ShowNotifications(Response<List<DashboardNotifications>> response)
        {
            switch (response.Status)
            {
                case StatusCode.Successful:
                    notifications = response.ResponseObject;
                    // Each row keeps the notification key as its item key and shows one glyph for
                    // read notifications and another for unread ones.
                    var items = notifications.Select(n => new GeneralItem() { ItemKey = n.NotificationKey.ToString(), ItemName = n.Title, ItemIcon = n.IsRead ? "\uE05F" : "\uE001" }).ToList();
                    var adapter = new GeneralItemAdapter(Activity, items);
                    adapter.ItemClick += HandleNotificationClick;
                    recyclerView.SetAdapter(adapter);
                    break;
                case StatusCode.PassportKeyError:
                    Toast.MakeText(Activity, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                    LoginActivity.GoToLogin(Activity);
                    // Returns before the visibility update, since the user is being sent to log
                    // in.
                    return;
                case StatusCode.EmptyResponseException:
                    notifications = new List<DashboardNotifications>();
                    textViewEmptyMessage.Text = GeneralString.LabelEmptyList;
                    break;
                default:
                    notifications = new List<DashboardNotifications>();
                    textViewEmptyMessage.Text = response.Message ?? GeneralString.LabelFeedbackNetworkError;
                    break;
            }
            // An empty successful list also shows the empty view, which keeps whatever text it
            // held before.
            swipeRefreshLayout.Visibility = notifications.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
            swipeRefreshLayoutEmptyView.Visibility = notifications.Count > 0 ? ViewStates.Gone : ViewStates.Visible;
        }

        void HandleNotificationClick(object sender, int position)
        {
            // Passes the tapped position with three arrays in the list's order: every key, a 1 or
            // 0 per notification for system or not, and the keys of the system ones alone. For [A
            // system, B, C system] these are [A,B,C], [1,0,1] and [A,C].
            NotificationDetailActivity.SetAndStartActivity(Activity, position,
                notifications.Select(n => n.NotificationKey).ToArray(),
                notifications.Select(n => n.IsSystem ? 1 : 0).ToArray(),
                notifications.Where(n => n.IsSystem).Select(n => n.NotificationKey).ToArray());
        }
    }
}
