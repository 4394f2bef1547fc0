using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using Android.Support.Design.Widget;
using TalriTix.Core;
using TalriTix.Core.ViewModels.Global;
using TalriTix.Core.ViewModels.Admin;
using System.Threading;
using Android.Support.V4.App;

using TalriTix.Core.ViewModels.Common;

namespace TalriTix.Droid
{
    public class NotificationDetailFragment : Android.Support.V4.App.Fragment
    {
        private static Activity myContext;
        private static int notificationSelectedPosition;
        private static int[] notificationIdListIndex;
        private static int[] notificationTypeIdListIndex;
        private static int[] notificationsSystem;
        private static bool connectionON;

        private static Response<DashboardNotifications> notificationDetailResponse;
        private static int notificationListSize;
        private static DashboardNotifications notificationSelected = new DashboardNotifications();

        private static View rootView;

        private static TextView tvNotiDetBackArrow;
        private static TextView tvNotiDetForwardArrow;
        private static TextView tvNotiDetTitle;
        private static TextView tvCalendarIcon;
        private static TextView tvNotiDetTime;
        private static Button buttonReadUnread;
        private static TextView tvNotiDetDescription;

        public static CoordinatorLayout snackbarSpot;
		public static LinearLayout notificationDetailContainer;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
                                      Bundle savedInstanceState)
        {
            myContext = Activity;

            notificationSelectedPosition = Activity.Intent.GetIntExtra("KeyNotificacionPosition", 0);
            notificationIdListIndex = Activity.Intent.GetIntArrayExtra("KeyNotificationIdList");
            notificationTypeIdListIndex = Activity.Intent.GetIntArrayExtra("KeyNotificationTypeIdList");

            notificationsSystem = Activity.Intent.GetIntArrayExtra("NotificationsSystem");

            rootView = inflater.Inflate(Resource.Layout.NotificationDetailLayout, container, false);
            notificationDetailContainer = rootView.FindViewById<LinearLayout>(Resource.Id.notificationDetailContainer);
            snackbarSpot = rootView.FindViewById<CoordinatorLayout>(Resource.Id.coordinatorLayoutSnackbarSpot);

            //UI
            tvNotiDetBackArrow = rootView.FindViewById<TextView>(Resource.Id.tvNotiDetBackArrow);
            tvNotiDetForwardArrow = rootView.FindViewById<TextView>(Resource.Id.tvNotiDetForwardArrow);
            tvNotiDetTitle = rootView.FindViewById<TextView>(Resource.Id.tvNotiDetTitle);
            StylesManager.Instance.Set04_Subheadline(tvNotiDetTitle);

            tvCalendarIcon = rootView.FindViewById<TextView>(Resource.Id.tvCalendarIcon);
            tvNotiDetTime = rootView.FindViewById<TextView>(Resource.Id.tvNotiDetTime);
            buttonReadUnread = rootView.FindViewById<Button>(Resource.Id.ButtonReadUnred);
            tvNotiDetDescription = rootView.FindViewById<TextView>(Resource.Id.tvNotiDetDescription);

            StylesManager.Instance.Set01_Subheadline(tvNotiDetDescription);

            tvNotiDetBackArrow.Text = "I";
            StylesManager.Instance.SetAppWhiteIcon_Subheadline(tvNotiDetBackArrow);
            tvNotiDetForwardArrow.Text = "0";
            StylesManager.Instance.SetAppWhiteIcon_Subheadline(tvNotiDetForwardArrow);
            tvCalendarIcon.Text = "\uE05F";
            StylesManager.Instance.SetAppGrayIcon_Headline(tvCalendarIcon);
            buttonReadUnread.Text = "\u0E00";
            StylesManager.Instance.SetAppOrangeIcon_Headline(buttonReadUnread);

            Populate();

            return rootView;
        }

        public void Populate()
        {
            connectionON = UtilitiesHelper.CheckForNetwork(myContext);
            if (connectionON)
            {
                notificationListSize = notificationIdListIndex.Length - 1;

                GetAndSetNotificationInfo(true);

                buttonReadUnread.Click += delegate
                {
                    CustomizeButton();
                };

                tvNotiDetBackArrow.Click += delegate
                {
                    notificationSelectedPosition = notificationSelectedPosition - 1;
                    int newPosition = ZALLENEXToolBox.ChangePositionSelected(notificationIdListIndex, notificationSelectedPosition, notificationsSystem, true);
                    if (newPosition != notificationSelectedPosition)
                    {
                        notificationSelectedPosition = newPosition;
                    }
                    GetAndSetNotificationInfo(true);
                    buttonReadUnread.Text = "\u0E00";
                };

                tvNotiDetForwardArrow.Click += delegate
                {
                    notificationSelectedPosition = notificationSelectedPosition + 1;
                    int newPosition = ZALLENEXToolBox.ChangePositionSelected(notificationIdListIndex, notificationSelectedPosition, notificationsSystem, false);
                    if (newPosition != notificationSelectedPosition)
                    {
                        notificationSelectedPosition = newPosition;
                    }
                    GetAndSetNotificationInfo(true);
                    buttonReadUnread.Text = "\u0E00";
                };
            }
        }

        /// <summary>
        /// Gets the and set notification info.
        /// </summary>
        /// <param name="notificationState">Notification read state.</param>
        private static void GetAndSetNotificationInfo(bool notificationState)
        {
            tvNotiDetForwardArrow.Visibility = ViewStates.Visible;
            tvNotiDetBackArrow.Visibility = ViewStates.Visible;
			bool firstNotification = false, lastNotification = false;
            if (notificationsSystem.Length != 0)
            {
                ZALLENEXToolBox.HandleArrowNotification(ref firstNotification, ref lastNotification, notificationsSystem, notificationIdListIndex, notificationSelectedPosition);
            }
            if (notificationListSize == 0)
            {
                tvNotiDetForwardArrow.Visibility = ViewStates.Invisible;
                tvNotiDetBackArrow.Visibility = ViewStates.Invisible;
            }
            else
            {
                if (notificationSelectedPosition == 0 || notificationSelectedPosition == notificationListSize)
                {
                    if (notificationSelectedPosition == 0)
                        tvNotiDetBackArrow.Visibility = ViewStates.Invisible;
                    else
                        tvNotiDetForwardArrow.Visibility = ViewStates.Invisible;
                }
                else
                {
                    tvNotiDetForwardArrow.Visibility = ViewStates.Visible;
                    tvNotiDetBackArrow.Visibility = ViewStates.Visible;
                }
                if (firstNotification)
                    tvNotiDetBackArrow.Visibility = ViewStates.Invisible;
                if (lastNotification)
                    tvNotiDetForwardArrow.Visibility = ViewStates.Invisible;
            }

            var progressDialog = CustomDialog.ShowProgressDialog(myContext, GeneralString.LabelPleaseWait);
            progressDialog.SetCanceledOnTouchOutside(false);

            new Thread(new ThreadStart(delegate
            {
				notificationDetailResponse = TalriTix.Core.UserDA.GetUserNotificationByKey(notificationIdListIndex[notificationSelectedPosition].ToString(), notificationState.ToString());
                notificationSelected = notificationDetailResponse.ResponseObject;
                myContext.RunOnUiThread(() =>
                {
                    tvNotiDetTitle.Text = notificationSelected.Title;
                    tvNotiDetTime.Text = notificationSelected.StartOn.ToString();
                    if (notificationSelected.NotificationDetail != null)
                    {
                        tvNotiDetDescription.Text = Html.FromHtml(notificationSelected.NotificationDetail).ToString();
                    }
                    progressDialog.Hide();
                    progressDialog.Dismiss();
                });
            })).Start();
        }

        /// <summary>
        /// Customizes the button.
        /// </summary>
        private static void CustomizeButton()
        {
            if (buttonReadUnread.Text == "\u0E00")
            {
                Android.App.AlertDialog.Builder alertbuilder = new Android.App.AlertDialog.Builder(myContext);
                Android.App.AlertDialog alert = alertbuilder.Create();

                View alertLayout = myContext.LayoutInflater.Inflate(Resource.Layout.NotificationDetailAlertLayout, null);
                TextView myMessageTop = alertLayout.FindViewById<TextView>(Resource.Id.MyMessageAlertTextView);
                myMessageTop.Text = NotificationDetailString.LabelFeedbackAlreadyRead;

                Button Accept = alertLayout.FindViewById<Button>(Resource.Id.MyButtonAlert2);
                Accept.Text = NotificationDetailString.ButtonAlertMarkItAsUnread;

                Accept.Click += delegate
                {
                    buttonReadUnread.Text = "w";
                    GetAndSetNotificationInfo(false);
                    alert.Dismiss();
                    Snackbar.Make(snackbarSpot, NotificationDetailString.LabelAlertMarkedAsUnread, Snackbar.LengthShort).Show();
                };

                Button Cancel = alertLayout.FindViewById<Button>(Resource.Id.MyButtonAlert1);
                Cancel.Text = GeneralString.LabelCancel;
                Cancel.Click += delegate
                {
                    alert.Dismiss();
                };
                alert.SetView(alertLayout);
                alert.Show();
            }
            else
            {
                Android.App.AlertDialog.Builder alertbuilder = new Android.App.AlertDialog.Builder(myContext);
                Android.App.AlertDialog alert = alertbuilder.Create();

                View alertLayout = myContext.LayoutInflater.Inflate(Resource.Layout.NotificationDetailAlertLayout, null);
                TextView myMessageTop = alertLayout.FindViewById<TextView>(Resource.Id.MyMessageAlertTextView);
                myMessageTop.Text = NotificationDetailString.LabelAlertMarkedAsUnread;

                Button Accept = alertLayout.FindViewById<Button>(Resource.Id.MyButtonAlert2);
                Accept.Text = NotificationDetailString.LabelAlertMarkedAsRead;
                Button Cancel = alertLayout.FindViewById<Button>(Resource.Id.MyButtonAlert1);
                Cancel.Text = GeneralString.LabelCancel;

                Accept.Click += delegate
                {
                    buttonReadUnread.Text = "\u0E00";
                    GetAndSetNotificationInfo(true);
                    alert.Dismiss();
                    Snackbar.Make(snackbarSpot, NotificationDetailString.LabelAlertMarkedAsRead, Snackbar.LengthShort).Show();
                };

                Cancel.Click += delegate
                {
                    alert.Dismiss();
                };
                alert.SetView(alertLayout);
                alert.Show();
            }
        }
    }
}
