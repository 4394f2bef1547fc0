/*
 * Holds small Android helpers that activities use for views, formatting and handing work to other
 * apps. Snackbars and search fields are styled here, numbers are regrouped for the device locale,
 * and dates convert to and from MM-dd-yyyy, with the select-date label standing for no date in
 * both directions. Phone, mail, SMS, web, map and new-contact requests go to other apps through
 * intents, with a toast when no app accepts them. Other helpers look up existing contacts, check
 * network state, request runtime permissions, size list views to their rows and hide the keyboard.
 */
using Android.App;
using Android.App.Job;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Telephony;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using TalriTix.Core;
using System;
using System.Globalization;
using Java.Net;
using Java.Text;
using Java.Util;
using Newtonsoft.Json.Linq;
using static Android.Provider.ContactsContract;
using Android.Net;
using Android.OS;
using SearchView = Android.Widget.SearchView;
using Android.Graphics.Drawables;

namespace TalriTix.Droid
{
    public static class UtilitiesHelper
    {
        #region SnackBar
        /// <summary>
        /// Returns a long snackbar with white action text on the accent background. The caller adds
        /// any action and calls Show, as RequestDangerousPermission does.
        /// </summary>
        public static Snackbar SetSnackBar(Activity myContext, View parent, string message)
        {
            Snackbar snack = Snackbar.Make(parent, message, Snackbar.LengthLong);
            snack.SetActionTextColor((int)myContext.Resources.GetColor(Resource.Color.white));
            snack.View.SetBackgroundColor(myContext.Resources.GetColor(Resource.Color.zallenexAccent));
            return snack;
        }
        #endregion

        #region NumberFormat
        public static string SetNumberFormat(string myOriginalValue)
        {
            //Acción que transforma el valor recibido en un string para que se le adicionen , y colocar el valor como una moneda
            string value = string.Empty;
            double currency = 0;

            if (myOriginalValue.Contains(","))
            {
                myOriginalValue = myOriginalValue.Replace(",", string.Empty);
            }

            try
            {
                currency = Convert.ToDouble(myOriginalValue);
            }
            catch (Exception) { }
            
            value = NumberFormat.GetInstance(Locale.Default).Format(currency);

            return value;

        }
        #endregion

        #region IsTablet
        /// <summary>
        /// Estimates the physical diagonal from pixel counts and per-axis dpi, and 6 inches or more
        /// counts as a tablet. For example, 1200x1920 pixels at 240 dpi on both axes is 5 by 8
        /// inches, about 9.4 inches.
        /// </summary>
        public static bool IsTabletDevice(Context context)
        {
            DisplayMetrics metrics = context.Resources.DisplayMetrics;
            float widthInches = metrics.WidthPixels / metrics.Xdpi;
            float heightInches = metrics.HeightPixels / metrics.Ydpi;
            double diagonalInches = Math.Sqrt(Math.Pow(widthInches, 2) + Math.Pow(heightInches, 2));
            return diagonalInches >= 6;
        }
        #endregion

        #region Hide FAB
        /// <summary>
        /// Uses the activity's own floating button when none is passed, and does nothing if neither
        /// exists. The behavior and anchor (-1 meaning no anchor) are cleared so the coordinator
        /// layout stops positioning the button. The cast requires a CoordinatorLayout parent.
        /// </summary>
        public static void HideFab(MasterActivity myContext, FloatingActionButton myFab = null)
        {
            if (myFab == null) myFab = myContext.GetFloatingActionButton();

            if (myFab != null)
            {
                var fabLayoutParams = (CoordinatorLayout.LayoutParams)myFab.LayoutParameters;
                fabLayoutParams.Behavior = null;
                fabLayoutParams.AnchorId = -1;
                myFab.LayoutParameters = fabLayoutParams;
                myFab.Visibility = ViewStates.Gone;
            }
        }
        #endregion

        #region DateFormat

        /// <summary>
        /// Parses strictly as MM-dd-yyyy with the invariant culture, month first, so "03-07-..." is
        /// March 7. Empty text or the select-date label gives null, and any other format throws
        /// FormatException.
        /// </summary>
        public static DateTime? ConvertStringToDate(string myDate)
        {
            DateTime? value = null;
            if (!string.IsNullOrWhiteSpace(myDate) && myDate != GeneralString.LabelSelectDate)
            {
                value = DateTime.ParseExact(myDate, "MM-dd-yyyy", CultureInfo.InvariantCulture);
            }

            return value;
        }

        /// <summary>
        /// Reverses ConvertStringToDate: null becomes the select-date label and a value is written
        /// as MM-dd-yyyy, so the output parses back with that method.
        /// </summary>
        public static string ConvertDateToString(DateTime? myDate)
        {
            string value = GeneralString.LabelSelectDate;
            if (myDate != null)
            {
                value = ((DateTime)myDate).ToString("MM-dd-yyyy");
            }
            return value;
        }

        /// <summary>
        /// Writes a two-digit month and day, a four-digit year, an underscore, then 24-hour hours,
        /// minutes and seconds, with no separators. Null gives the select-date label.
        /// </summary>
        public static string ConvertDateWithTimeToString(DateTime? myDate)
        {
            string value = GeneralString.LabelSelectDate;
            if (myDate != null)
            {
                value = ((DateTime)myDate).ToString("MMddyyyy_HHmmss");
            }
            return value;
        }
        #endregion

        #region Phone Tasks

        /// <summary>
        /// Strips spaces, parentheses and hyphens, so "(12) 345-6789" becomes "123456789", and
        /// hands the tel: URI to whatever app views it. A null number throws outside the catch,
        /// which handles only a missing app.
        /// </summary>
        public static void MakeACall(Activity context, string tel)
        {
            try
            {
                tel = tel.Replace(" ", string.Empty);
                tel = tel.Replace("(", string.Empty);
                tel = tel.Replace(")", string.Empty);
                tel = tel.Replace("-", string.Empty);
                var uri = Android.Net.Uri.Parse("tel:" + tel);
                Intent intent = new Intent(Intent.ActionView, uri);
                context.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                Android.Widget.Toast.MakeText(context, GeneralString.LabelFeedbackApplicationExtraNotFound, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Addresses one recipient with a blank subject and a fixed body. The message/rfc822 type
        /// targets apps that handle mail messages.
        /// </summary>
        public static void SendEmail(Activity context, string semail)
        {
            try
            {
                Intent emailIntent = new Intent(Intent.ActionSend);
                emailIntent.PutExtra(Intent.ExtraEmail, new string[] { semail });
                emailIntent.PutExtra(Intent.ExtraSubject, " ");
                emailIntent.PutExtra(Intent.ExtraText, "Sent from TalriTix Application");
                emailIntent.SetType("message/rfc822");
                context.StartActivity(emailIntent);
            }
            catch (ActivityNotFoundException)
            {
                Android.Widget.Toast.MakeText(context, GeneralString.LabelFeedbackApplicationExtraNotFound, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// FromParts builds an sms: URI from the number, and an app that views such URIs is opened
        /// to compose a message.
        /// </summary>
        public static void SendSMS(Activity context, string number)
        {
            try
            {
                context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.FromParts("sms", number, null)));
            }
            catch (ActivityNotFoundException)
            {
                Android.Widget.Toast.MakeText(context, GeneralString.LabelFeedbackApplicationExtraNotFound, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Any radio type other than none counts as a phone.
        /// </summary>
        public static bool isPhone(Activity context)
        {
            if (((TelephonyManager)context.GetSystemService(Context.TelephonyService)).PhoneType == PhoneType.None) return false;

            return true;
        }

        public static void OpenWeb(Activity context, string sweb)
        {
            try
            {
                sweb = sweb.Replace("www.", string.Empty);
                if ((sweb.IndexOf("https://") == -1 && sweb.IndexOf("http://") == -1))
                {
                    sweb = "http://" + sweb;
                }
                var uri = Android.Net.Uri.Parse(sweb);
                Intent intent = new Intent(Intent.ActionView, uri);
                context.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                Android.Widget.Toast.MakeText(context, GeneralString.LabelFeedbackApplicationExtraNotFound, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Sends the address as a geo query centered on 0,0 so map apps search for it. The intent
        /// starts from the application context, which needs the NewTask flag because that context
        /// has no activity task.
        /// </summary>
        public static void OpenLocation(Activity context, string fullAddress)
        {
            var uri = Android.Net.Uri.Parse("geo:0,0?q=" + fullAddress);
            Intent intent = new Intent(Intent.ActionView, uri);
            intent.SetFlags(ActivityFlags.NewTask);
            try
            {
                Android.App.Application.Context.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                Android.Widget.Toast.MakeText(context, GeneralString.LabelFeedbackApplicationExtraNotFound, ToastLength.Short).Show();
            }
        }


        /// <summary>
        /// Opens an insert-contact screen prefilled with the fields. The office phone is split on
        /// 'x': "555-1234x12" stores 555-1234 as the third phone and puts the extension into the
        /// notes. With no 'x', or with more than one, the first piece is stored and no note is
        /// added. A null phone throws outside the catch.
        /// </summary>
        public static void AddContact(Activity context, string name, string company, string email, string mobile, string phone, string fax)
        {
            try
            {
                var pieces = phone.Split('x');
                Intent intent = new Intent(Intent.ActionInsert);
                intent.SetType(Android.Provider.ContactsContract.RawContacts.ContentType);
                intent.PutExtra(Intents.Insert.Name, name)
                .PutExtra(Intents.Insert.Company, company)
                .PutExtra(Intents.Insert.Email, email)
                .PutExtra(Intents.Insert.EmailType, GeneralString.LabelEmail)
                .PutExtra(Intents.Insert.Phone, mobile)
                .PutExtra(Intents.Insert.PhoneType, GeneralString.LabelMobile)
                .PutExtra(Intents.Insert.SecondaryPhone, fax)
                .PutExtra(Intents.Insert.SecondaryPhoneType, GeneralString.LabelFax)
                .PutExtra(Intents.Insert.TertiaryPhone, pieces[0])
                .PutExtra(Intents.Insert.TertiaryPhoneType, GeneralString.LabelPhone);
                if (pieces.Length == 2)
                {
                    intent.PutExtra(Intents.Insert.Notes, ContactListString.LabelExtensionNumber + " " + pieces[1]);
                }
                context.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                Android.Widget.Toast.MakeText(context, GeneralString.LabelFeedbackApplicationExtraNotFound, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// With a phone number, looks for an exact match in the phone table; otherwise it looks for
        /// an exact trimmed display name among contacts. Returns whether any row matched. Calling
        /// LoadInBackground directly runs the query on the calling thread.
        /// </summary>
        public static bool ContactExist(Activity context, string phoneNumber, string name)
        {
            Android.Net.Uri lookupUri;
            string[] projection = null;
            string selection = null;
            string[] selectionArgs = null;
            if (!string.IsNullOrEmpty(phoneNumber))
            {
                lookupUri = Android.Provider.ContactsContract.CommonDataKinds.Phone.ContentUri;
                projection = new string[] { Android.Provider.ContactsContract.Contacts.InterfaceConsts.Id, Android.Provider.ContactsContract.CommonDataKinds.Phone.Number };
                selection = string.Format("{0} = ?", Android.Provider.ContactsContract.CommonDataKinds.Phone.Number);
                selectionArgs = new string[] { phoneNumber };
            }
            else
            {
                lookupUri = Android.Provider.ContactsContract.Contacts.ContentUri;
                projection = new string[] { Android.Provider.ContactsContract.Contacts.InterfaceConsts.Id, Android.Provider.ContactsContract.Contacts.InterfaceConsts.DisplayName };
                selection = string.Format("{0} = ?", Android.Provider.ContactsContract.Contacts.InterfaceConsts.DisplayName);
                selectionArgs = new string[] { name.Trim() };
            }
            Android.Database.ICursor cursor = new Android.Content.CursorLoader(context, lookupUri, projection, selection, selectionArgs, null).LoadInBackground();
            if (cursor.Count > 0)
            {
                cursor.Close();
                return true;
            }
            cursor.Close();
            return false;
        }

        #endregion

        /// <summary>
        /// Returns true when Wi-Fi or mobile data is connected or connecting. Otherwise it shows a
        /// no-connection toast and returns false.
        /// </summary>
        public static bool CheckForNetwork(Activity myCurrentActivity)
        {
            ConnectivityManager connMgr = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);
            NetworkInfo wifi = connMgr.GetNetworkInfo(ConnectivityType.Wifi);
            NetworkInfo mobile = connMgr.GetNetworkInfo(ConnectivityType.Mobile);

            if (wifi != null)
            {
                // are we connected to the wifi
                if (wifi.IsConnected || wifi.IsConnectedOrConnecting)
                    return true;

                if (mobile != null)
                {
                    if (mobile.IsConnected || mobile.IsConnectedOrConnecting)
                        return true;

                    Android.Widget.Toast.MakeText(myCurrentActivity, GeneralString.LabelFeedbackNoInternetConnection, ToastLength.Short).Show();
                    return false;
                }

                Android.Widget.Toast.MakeText(myCurrentActivity, GeneralString.LabelFeedbackNoInternetConnection, ToastLength.Short).Show();
                return false;
            }
            else
            {
                Android.Widget.Toast.MakeText(myCurrentActivity, GeneralString.LabelFeedbackNoInternetConnection, ToastLength.Short).Show();
                return false;
            }
        }

        #region Search With SVGView
        /// <summary>
        /// Finds the search view's inner text field through the framework id search_src_text, sets
        /// the search hint, optionally clears the text and removes focus. The submit button is
        /// turned off.
        /// </summary>
        static EditText SetAndGetSearchEditText(Activity myContext, SearchView searchField, bool clearText = false)
        {
            searchField.SubmitButtonEnabled = false;

            int editTextId = myContext.Resources.GetIdentifier("android:id/search_src_text", null, null);
            EditText editText = (EditText)searchField.FindViewById(editTextId);
            editText.Hint = GeneralString.LabelSearch;
            if (clearText) editText.Text = string.Empty;
            searchField.ClearFocus();
            return editText;
        }

        /// <summary>
        /// Shows the search container, styles the inner text field and applies the white framed
        /// background.
        /// </summary>
        public static void CustomizeSearch_ForWhiteBackground(LinearLayout linearLayoutSearch, Activity myContext, SearchView searchField, bool clearText = false)
        {
            linearLayoutSearch.Visibility = ViewStates.Visible;

            StylesManager.Instance.Set01_Subheadline(SetAndGetSearchEditText(myContext, searchField, clearText));

            searchField.SetBackgroundDrawable(myContext.Resources.GetDrawable(Resource.Drawable.roundcornerwhiteblackframe));

            int iconSearchId = myContext.Resources.GetIdentifier("android:id/search_mag_icon", null, null);
            ImageView icon = (ImageView)searchField.FindViewById(iconSearchId);
        }

        /// <summary>
        /// Styles the field for dark screens and swaps the close button's image for a clear-filter
        /// drawable found through the framework id search_close_btn.
        /// </summary>
        public static void CustomizeSearch_ForBlackBackground(Activity myContext, SearchView searchField, bool clearText = false)
        {
            StylesManager.Instance.Set05_Subheadline(SetAndGetSearchEditText(myContext, searchField, clearText));

            searchField.SetBackgroundDrawable(myContext.Resources.GetDrawable(Resource.Drawable.roundcorneblackframe));

            int iconCloseId = myContext.Resources.GetIdentifier("android:id/search_close_btn", null, null);
            ImageView icon = (ImageView)searchField.FindViewById(iconCloseId);
            icon.SetImageDrawable(myContext.Resources.GetDrawable(Resource.Drawable.filter_clear));
        }

        #endregion

        /// <summary>
        /// Returns true below Android 6.0, where permissions are granted at install, or when the
        /// first permission is already granted. Otherwise it returns false and starts a request
        /// whose result reaches the activity's permission callback under permissionKey. When a
        /// rationale is due, the request waits for the user to tap OK on the snackbar. Only
        /// permissions[0] is checked, though the whole array is requested.
        /// </summary>
        public static bool RequestDangerousPermission(Activity myContext, string[] permissions, View snackbarSpot, string snackbarMessage, int permissionKey)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                if (myContext.CheckSelfPermission(permissions[0]) == Permission.Granted)
                {
                    return true;
                }

                if (myContext.ShouldShowRequestPermissionRationale(permissions[0]))
                {
                    try
                    {
                        Snackbar snack = UtilitiesHelper.SetSnackBar(myContext, snackbarSpot, snackbarMessage);
                        snack.SetAction(GeneralString.LabelOk, (v => myContext.RequestPermissions(permissions, permissionKey)));
                        snack.Show();
                        return false;
                    }
                    catch (Exception)
                    { }
                }
                // Reached when no rationale is needed or the snackbar could not be shown.
                myContext.RequestPermissions(permissions, permissionKey);

                return false;
            }
            return true;
        }

        #region AdapterUsingGetView
        /// <summary>
        /// Sets the list height to the sum of every row's measured height, plus the dividers, plus
        /// 15 pixels. Three 48 px rows with 1 px dividers give 144 + 2 + 15 = 161. Rows come from
        /// the adapter, which reuses one view throughout. The 55 in the height spec is ignored
        /// because the mode is Unspecified.
        /// </summary>
        public static void SetListViewHeightBasedOnChildren(ListView listView)
        {
            IListAdapter listAdapter = listView.Adapter;
            if (listAdapter == null)
            {
                // pre-condition
                return;
            }

            int totalHeight = 0;
            int desiredWidth = View.MeasureSpec.MakeMeasureSpec(listView.Width, MeasureSpecMode.Unspecified);

            View listItem = null;
            for (int i = 0; i < listAdapter.Count; i++)
            {
                listItem = listAdapter.GetView(i, listItem, listView);
                if (i == 0)
                {
                    // Only the first row is given explicit layout params; later iterations reuse
                    // that same view.
                    listItem.LayoutParameters = new ViewGroup.LayoutParams(desiredWidth, ViewGroup.LayoutParams.WrapContent);
                }
                listItem.Measure(desiredWidth, View.MeasureSpec.MakeMeasureSpec(55, MeasureSpecMode.Unspecified));
                totalHeight += listItem.MeasuredHeight;
            }

            ViewGroup.LayoutParams newlistviewparams = listView.LayoutParameters;
            newlistviewparams.Height = totalHeight + (listView.DividerHeight * (listAdapter.Count - 1))+15;
            listView.LayoutParameters = newlistviewparams;
        }
        #endregion

        /// <summary>
        /// Hides the soft keyboard for the window the edit text is attached to.
        /// </summary>
        internal static void DismissKeyboard_RelatedWithEditText(Context myContext, EditText myEditTextHere)
        {
            InputMethodManager imm = (InputMethodManager)myContext.GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(myEditTextHere.WindowToken, HideSoftInputFlags.None);
        }

        #region android 7.0 SearViewFilter
        /// <summary>
        /// Reaches the query text through fixed child positions in the support search view's
        /// layout, and sets both text and hint to white. The cast chain depends on that layout
        /// staying as it is.
        /// </summary>
        public static void CustomizeFilterView(Android.Support.V7.Widget.SearchView searchView)
        {
            TextView textView = (TextView)((LinearLayout)((LinearLayout)((LinearLayout)searchView.GetChildAt(0)).GetChildAt(2)).GetChildAt(1)).GetChildAt(0);
            textView.SetTextColor(Color.White);
            textView.SetHintTextColor(Color.White);
        }
        #endregion
    }
}
