/*
 * Login screen and app entry point: it signs a user in with typed credentials or, when a network
 * is present and a passport key is stored, automatically with the stored user key. Both paths run
 * the login call and then the user-rules call on a worker thread. Both responses then go to
 * HandleLoginResponse on the UI thread, which either saves the session and opens the dashboard or
 * shows the error in a snackbar. The header is hidden while the soft keyboard is open to leave
 * room for the fields. The static logout helpers clear stored preferences and reopen this screen
 * on an emptied task.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using TalriTix.Core;
using TalriTix.Core.ViewModels.Global;


namespace TalriTix.Droid
{
    /// <summary>
    /// MainLauncher makes this the entry activity. Handling orientation and screen size changes
    /// itself keeps the activity, and any running login, from being recreated on rotation.
    /// AdjustResize shrinks the layout for the keyboard, which the header logic relies on.
    /// </summary>
    [Activity(Label = "@string/app_name", Icon = "@drawable/ic_launcher", Theme = "@style/CustomAppTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class LoginActivity : AppCompatActivity
    {
        bool connectionON;
        EditText userEmail, userPassword;
        Button btnLogin;
        TableLayout myTLHeader;
        LinearLayout mainlayout;
        ImageView imageViewZALLENEXLogo;
        /// <summary>
        /// Last feedback text; it is reset on each attempt and set from the failing response.
        /// </summary>
        string resultMessage;

        /// <summary>
        /// Same object as this, kept for use inside the thread lambdas.
        /// </summary>
        Android.App.Activity myActivity;
        public CoordinatorLayout snackbarSpot;
        ProgressDialog progressDialog;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            myActivity = this;
            base.OnCreate(savedInstanceState);
            SetContentView(TalriTix.Droid.Resource.Layout.LoginView);

            mainlayout = FindViewById<LinearLayout>(TalriTix.Droid.Resource.Id.topContainer);
            myTLHeader = FindViewById<TableLayout>(TalriTix.Droid.Resource.Id.tableLayoutHeader);
            snackbarSpot = FindViewById<CoordinatorLayout>(Resource.Id.snackBarSpot);

            userEmail = FindViewById<EditText>(TalriTix.Droid.Resource.Id.txtUserEmail);
            userEmail.Hint = LoginString.InputUsername;
            StylesManager.Instance.Set01_Subheadline(userEmail);

            userPassword = FindViewById<EditText>(TalriTix.Droid.Resource.Id.txtUserPassword);
            userPassword.Hint = LoginString.InputPassword;
            StylesManager.Instance.Set01_Subheadline(userPassword);

            // Pressing Enter in the password field submits through the login button. The lambda
            // reads btnLogin at key time, after it is assigned below. Other keys are marked
            // unhandled so normal typing continues.
            userPassword.KeyPress += (object sender, View.KeyEventArgs e) =>
            {
                if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter)
                {
                    btnLogin.PerformClick();
                }
                else
                {
                    e.Handled = false;
                }
            };

            btnLogin = FindViewById<Button>(TalriTix.Droid.Resource.Id.btnLogin);
            StylesManager.Instance.SetOrangeButton(btnLogin);
            btnLogin.Text = LoginString.ButtonLogin;
            btnLogin.Click += HandleButtonLoginClick;

            imageViewZALLENEXLogo = FindViewById<ImageView>(Resource.Id.imageViewZALLENEXLogo);
            FileUtilities.SetSVGWithCorrectSize(myActivity, imageViewZALLENEXLogo, Resource.Raw.ZALLENEXLogo);

            // With AdjustResize the layout shrinks when the keyboard opens, and a gap of more than
            // 220 pixels between root and layout height is taken as the keyboard being shown. For
            // example, root 1920 and layout 1100 leave 820, so the header hides. It reappears once
            // the gap drops to 220 or less.
            mainlayout.ViewTreeObserver.GlobalLayout += (object sender, EventArgs args) =>
            {
                InputMethodManager im = (InputMethodManager)GetSystemService(Service.InputMethodService);
                if (mainlayout.RootView.Height - mainlayout.Height > 220)
                {
                    if (myTLHeader != null)
                    {
                        myTLHeader.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    if (myTLHeader != null)
                    {
                        myTLHeader.Visibility = ViewStates.Visible;
                    }
                }
            };
            // This runs after all views are bound, because auto login writes into the text fields.
            CheckPassportKey();
        }

        public override void OnBackPressed()
        {
            // Restores the header in case the keyboard hid it before the screen is left.
            myTLHeader.Visibility = ViewStates.Visible;
            base.OnBackPressed();
        }

        public void CheckPassportKey()
        {
            resultMessage = string.Empty;

            // Auto login needs both a network and a non-empty stored passport key; otherwise the
            // screen waits for manual input.
            if ((UtilitiesHelper.CheckForNetwork(this)) && ((UserSharedPreferences.Instance.GetPassportkey() != string.Empty)))
            {
                DoAutoLogin();
            }
        }

        void DoLogin()
        {
            // The network is checked again here; with no connection nothing happens and no
            // feedback is shown.
            connectionON = UtilitiesHelper.CheckForNetwork(this);
            if (connectionON)
            {
                // Fields and device details are read on the UI thread before the worker starts,
                // since views are not touched from the worker.
                string userName = userEmail.Text.Trim();
                string password = userPassword.Text.Trim();
                string deviceKey = UserSharedPreferences.Instance.GetDeviceKey();
                string deviceName = Android.OS.Build.Brand;
                string platform = Android.OS.Build.Host;
                string platformVersion = Android.OS.Build.VERSION.Release;
                string appVersion = this.PackageManager.GetPackageInfo(this.PackageName, 0).VersionName;

                progressDialog = CustomDialog.ShowProgressDialog(this, GeneralString.LabelPleaseWait);
                // The dialog cannot be dismissed by a touch outside it while the request runs.
                progressDialog.SetCanceledOnTouchOutside(false);

                new Thread(new ThreadStart(delegate ()
                {
                    Response<User> loginResponse = UserDA.GetLoginMobile(userName, password, deviceKey, deviceName, platform, platformVersion, appVersion);

                    // The rules call runs after the login call whatever the login result; the
                    // handler checks the login status first.
                    Response<List<int>> userRuleResponse = UserDA.GetUserRules();

                    // Results go back to the UI thread because the handler updates views and
                    // starts activities.
                    myActivity.RunOnUiThread(() =>
                    {
                        HandleLoginResponse(loginResponse, userRuleResponse);
                    });
                })).Start();
            }
        }

        private void DoAutoLogin()
        {
            connectionON = UtilitiesHelper.CheckForNetwork(this);
            if (connectionON)
            {
                userEmail.Text = UserSharedPreferences.Instance.GetUsername();
                userPassword.Text = UserSharedPreferences.Instance.GetUsername();

                progressDialog = CustomDialog.ShowProgressDialog(this, LoginString.LabelFeedbackLoggingIn);
                progressDialog.SetCanceledOnTouchOutside(false);

                new Thread(new ThreadStart(delegate ()
                {
                    // Auto login sends the stored user key and passport key instead of
                    // credentials.
                    Response<User> autoLoginResponse = UserDA.GetUserByKey(UserSharedPreferences.Instance.GetUserkey(), UserSharedPreferences.Instance.GetPassportkey());

                    Response<List<int>> userRuleResponse = UserDA.GetUserRules();

                    myActivity.RunOnUiThread(() =>
                    {
                        HandleLoginResponse(autoLoginResponse, userRuleResponse);
                    });
                })).Start();
            }
        }

        private void SetLanguage()
        {
            // Falls back to the device locale's language when the user's setting cannot be read,
            // for example when systemSettings is null.
            try
            {
                Localization.SetLanguage(User.Instance.systemSettings.language);
            }
            catch (Exception)
            {
                Localization.SetLanguage(this.Resources.Configuration.Locale.Language);
            }
        }

        public void HandleLoginResponse(Response<User> loginResponse, Response<List<int>> userRuleResponse)
        {
            // The dashboard opens only when both the login response and the rules response are
            // Successful.
            if (loginResponse.Status == StatusCode.Successful)
            {
                if (userRuleResponse.Status == StatusCode.Successful)
                {
                    // Insights is initialised once per process; later logins only identify the
                    // user and track the event.
                    if (!Xamarin.Insights.IsInitialized)
                    {

                        Xamarin.Insights.Initialize("YOUR_INSIGHTS_API_KEY", this, false);
                    }

                    Dictionary<string, string> extraInfoDictionary = new Dictionary<string, string>()
                    {
                        {"name", TalriTix.Core.User.Instance.FullName},
                        {"email", TalriTix.Core.User.Instance.username},
                        {"MobileOS", "Android"},
                        {"WebServicesURL", ZALLENEXGlobal.apiUrl }
                    };
                    Xamarin.Insights.Identify(TalriTix.Core.User.Instance.username, extraInfoDictionary);

                    Dictionary<string, string> extraInfoDictionaryBtnClick = new Dictionary<string, string>()
                    {
                        {"Mode", "Automatic"},
                    };
                    Xamarin.Insights.Track("Logged In", extraInfoDictionaryBtnClick);


                    resultMessage = LoginString.LabelFeedbackAutoLoginSuccessfully;
                    // The session is saved and the language set before the dashboard starts.
                    UserSharedPreferences.Instance.SetSharedPreferencesFromUserInstance();
                    SetLanguage();
                    // The handler already runs on the UI thread, so this runs at once; the null
                    // check covers a call made without a dialog.
                    RunOnUiThread(() =>
                    {
                        if (progressDialog != null)
                        {
                            progressDialog.Hide();
                        }
                    });
                    DashboardActivity.SetAndStartActivity(this);
                }
                else
                {//error from RUle Catalog
                    // A rules failure keeps the stored session and shows the rules response
                    // message.
                    resultMessage = userRuleResponse.Message;
                    UtilitiesHelper.SetSnackBar(myActivity, snackbarSpot, resultMessage).Show();

                    RunOnUiThread(() =>
                    {
                        if (progressDialog != null)
                        {
                            progressDialog.Hide();
                        }
                    });
                }
            }
            else
            {
                // A failed login wipes the typed password and all stored user preferences, then
                // shows the server message.
                userPassword.Text = string.Empty;
                UserSharedPreferences.Instance.ClearUserSharedPreferences();

                myActivity.RunOnUiThread(() =>
                {
                    resultMessage = loginResponse.Message;
                    UtilitiesHelper.SetSnackBar(myActivity, snackbarSpot, resultMessage).Show();

                    if (progressDialog != null)
                    {
                        progressDialog.Hide();
                    }
                });
            }
        }

        void HandleButtonLoginClick(object sender, EventArgs e)
        {
            resultMessage = string.Empty;

            // Checks run in order: both fields empty, then username, then password. The username
            // counts as missing when it is only whitespace, the password only when it is empty.
            if (String.IsNullOrWhiteSpace(userEmail.Text) && String.IsNullOrEmpty(userPassword.Text))
            {
                UtilitiesHelper.SetSnackBar(myActivity, snackbarSpot, LoginString.LabelFeedbackNoUsernameAndPassword).Show();
                return;
            }

            if (String.IsNullOrWhiteSpace(userEmail.Text))
            {
                UtilitiesHelper.SetSnackBar(myActivity, snackbarSpot, LoginString.LabelFeedbackNoUsername).Show();

                return;
            }

            if (String.IsNullOrEmpty(userPassword.Text))
            {
                UtilitiesHelper.SetSnackBar(myActivity, snackbarSpot, LoginString.LabelFeedbackNoPassword).Show();
                return;
            }

            // Without a network the click does nothing further.
            if (UtilitiesHelper.CheckForNetwork(this))
            {
                DoLogin();
            }
        }

        /// <summary>
        /// Other screens call this on a passport key error; it performs the same logout.
        /// </summary>
        public static void GoToLogin(Activity context)
        {
            SetAndStartActivity_DoLogout(context);
        }

        public static void SetAndStartActivity_DoLogout(Activity context)
        {
            // Clearing the preferences and the global search text drops the session before the
            // login screen starts.
            UserSharedPreferences.Instance.ClearUserSharedPreferences();
            ZALLENEXGlobal.textForGlobalSearch = null;
            var intent = new Intent(context, typeof(LoginActivity));
            // NewTask with ClearTask removes every existing activity in the task, so back cannot
            // return to signed-in screens. NoHistory keeps the new login screen off the back stack
            // once it is left.
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask | ActivityFlags.ClearTop | ActivityFlags.NoHistory);
            context.StartActivity(intent);
            context.Finish();
        }

    } //End class LoginActivity
}//End namespace
