// Stand-in for Mono.Android's Android.App: activities, dialogs and notifications kept in memory by AndroidHost, not the real thing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x8000000
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }

        public SoftInput WindowSoftInputMode { get; set; }

        public LaunchMode LaunchMode { get; set; }

        public bool HardwareAccelerated { get; set; }
    }

    public class Application : ContextWrapper
    {
        public static Context Context => AndroidHost.Global;
    }

    public class Service : ContextWrapper { }

    public class Activity : ContextThemeWrapper
    {
        internal readonly FrameLayout Content = new FrameLayout();
        internal bool Finishing, Started, Resumed, NoHistory;
        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal Menu Menu;
        internal string Title;

        public Activity()
        {
            Content.At(this, AndroidHost.FrameworkId("content"));
        }

        public Intent Intent { get; set; }

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        public MenuInflater MenuInflater => new MenuInflater(this);

        public bool IsTaskRoot => AndroidHost.Activities.FirstOrDefault() == this;

        public void SetContentView(int layoutResID)
        {
            Content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Content, true);
        }

        public T FindViewById<T>(int id) where T : View => Content.FindViewById<T>(id);

        public View FindViewById(int id) => Content.FindViewById(id);

        public void RunOnUiThread(Action action) => AndroidHost.Post(action);

        public void Finish() => AndroidHost.Finish(this, false);

        public void FinishAffinity() => AndroidHost.Finish(this, true);

        public void StartActivityForResult(Intent intent, int requestCode) => AndroidHost.StartActivity(this, intent, requestCode);

        public void SetResult(Result resultCode, Intent data = null)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public Permission CheckSelfPermission(string permission) => AndroidHost.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;

        /// <summary>
        /// Always false in this stub. On Android it returns true after the user has denied the
        /// permission without choosing not to be asked again.
        /// </summary>
        public bool ShouldShowRequestPermissionRationale(string permission) => false;

        public void RequestPermissions(string[] permissions, int requestCode)
        {
            // Every requested permission is granted without asking. Android instead shows a dialog
            // in which the user may deny each one.
            AndroidHost.Granted.UnionWith(permissions);
            // The system's permission dialog covers the activity: it pauses, gets the answer, then resumes.
            AndroidHost.Enqueue(() =>
            {
                Resumed = false;
                OnPause();
                OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray());
                Resumed = true;
                OnResume();
                (this as FragmentActivity)?.SupportFragmentManager.Resume();
            });
        }

        /// <summary>
        /// Does nothing here, while Android applies the given enter and exit animations to the
        /// transition.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }

        public void InvalidateOptionsMenu() => AndroidHost.Post(CreateMenu);

        internal void CreateMenu()
        {
            var menu = new Menu();
            Menu = OnCreateOptionsMenu(menu) ? menu : null;
        }

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }

        protected internal virtual void OnStart() { }

        protected internal virtual void OnResume() { }

        protected internal virtual void OnPause() { }

        protected internal virtual void OnStop() { }

        protected internal virtual void OnDestroy() { }

        protected internal virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnBackPressed()
        {
            if (!(this is FragmentActivity f && f.SupportFragmentManager.Pop()))
            {
                Finish();
            }
        }
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal readonly FrameLayout Root = new FrameLayout();
        internal readonly List<(int Which, string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons = new List<(int, string, EventHandler<DialogClickEventArgs>)>();
        internal readonly Activity Owner;
        internal string Title, Message;
        internal bool Cancelable = true;
        internal Action Gone;
        IDialogInterfaceOnDismissListener dismissListener;
        bool shown;

        internal Dialog(Context context)
        {
            Owner = context as Activity;
            Root.At(context, 0);
        }

        public bool IsShowing { get; private set; }

        public Window Window { get; } = new Window();

        public void SetTitle(string title) => Title = title;

        public void SetCancelable(bool flag) => Cancelable = flag;

        /// <summary>
        /// Ignored in this stub. On Android it sets whether a touch outside the dialog cancels it.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }

        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => dismissListener = listener;

        public void Show() => AndroidHost.Post(() =>
        {
            if (!IsShowing)
            {
                IsShowing = shown = true;
                AndroidHost.Add(AndroidHost.Dialogs, this);
            }
        });

        public void Hide() => AndroidHost.Post(() =>
        {
            IsShowing = false;
            lock (AndroidHost.Dialogs)
            {
                AndroidHost.Dialogs.Remove(this);
            }
        });

        public void Dismiss() => AndroidHost.Post(() =>
        {
            Hide();
            if (shown)
            {
                shown = false;
                dismissListener?.OnDismiss(this);
                Gone?.Invoke();
            }
        });

        // A button press runs the app's handler, then dismisses, as AlertDialog does.
        internal void Press(int index)
        {
            var b = Buttons[index];
            b.Handler?.Invoke(this, new DialogClickEventArgs(b.Which));
            Dismiss();
        }
    }

    public class AlertDialog : Dialog
    {
        internal AlertDialog(Context context) : base(context) { }

        public void SetView(View view)
        {
            Root.RemoveAllViews();
            Root.AddView(view);
        }

        public void SetMessage(string message) => Message = message;

        public class Builder : Java.Lang.Object
        {
            readonly Context context;
            readonly List<(int Which, string Text, EventHandler<DialogClickEventArgs> Handler)> buttons = new List<(int, string, EventHandler<DialogClickEventArgs>)>();
            string title, message;
            View view;
            bool cancelable = true;

            public Builder(Context context)
            {
                this.context = context;
            }

            public Builder SetTitle(string title)
            {
                this.title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                this.message = message;
                return this;
            }

            public Builder SetView(View view)
            {
                this.view = view;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                this.cancelable = cancelable;
                return this;
            }

            Builder Button(int which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                buttons.RemoveAll(b => b.Which == which);
                buttons.Add((which, text, handler));
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(-1, text, handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(-2, text, handler);

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(-3, text, handler);

            public AlertDialog Create()
            {
                var d = new AlertDialog(context) { Title = title, Message = message, Cancelable = cancelable };
                d.Buttons.AddRange(buttons.OrderByDescending(b => b.Which));
                if (view != null)
                {
                    d.SetView(view);
                }
                return d;
            }

            public AlertDialog Show()
            {
                var d = Create();
                d.Show();
                return d;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }

        public bool Indeterminate { get; set; }

        /// <summary>
        /// Ignored here, so the drawable is never used. Android draws the progress indicator with
        /// it.
        /// </summary>
        public void SetIndeterminateDrawable(Drawable d) { }
    }

    // Its content is one EditText (id android:datePicker) holding yyyy-MM-dd; OK reads it back.
    public class DatePickerDialog : AlertDialog
    {
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            var date = new EditText { Text = $"{year:0000}-{monthOfYear + 1:00}-{dayOfMonth:00}" };
            SetView(date.At(context, AndroidHost.FrameworkId("datePicker")));
            Buttons.Add((-1, "OK", (s, e) => callBack?.Invoke(this, new DateSetEventArgs(DateTime.ParseExact(date.Text.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture)))));
            Buttons.Add((-2, "Cancel", null));
        }

        public class DateSetEventArgs : EventArgs
        {
            internal DateSetEventArgs(DateTime date)
            {
                Date = date;
            }

            public DateTime Date { get; }
        }
    }

    public class Notification : Java.Lang.Object
    {
        internal string Title, Text;
    }

    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>
        /// The id is ignored. Android updates a notification already posted with the same id
        /// instead of adding another.
        /// </summary>
        public void Notify(int id, Notification notification) => AndroidHost.Add(AndroidHost.Notifications, notification);
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        PendingIntent() { }

        /// <summary>
        /// All arguments are ignored and a new empty object is returned. Android's PendingIntent
        /// holds the intent so it can be launched later.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent();
    }
}

namespace Android.App.Job
{
    public class JobScheduler : Java.Lang.Object { }
}
