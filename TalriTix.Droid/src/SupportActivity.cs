/*
 * Builds the support contact screen. It inflates the support layout into the shared content frame,
 * shows a phone number and an email address, and wires two buttons that pass those same values to
 * UtilitiesHelper to start a call or an email. The left menu button, back handling and launch
 * method work the same way as on the dashboard. Back closes an open drawer first and asks for
 * snackbar confirmation at the task root. Launching clears the menu flag and finishes the caller's
 * affinity.
 */
using System;
using System.Net.Mail;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Locations;
using Android.Util;

namespace TalriTix.Droid
{
    [Activity(Label = "SupportActivity", Icon = "@drawable/ic_launcher")]
    public class SupportActivity : MasterActivity
    {
        TextView textViewSupportPhone;
        TextView textViewSupportMail;
        Button buttonSupportCallUs;
        Button buttonSupportEmailUs;

        View support;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The layout is inflated without a parent and then attached to contentFrame. Attaching
            // it must happen before the FindViewById calls below, because those look up the views
            // through the activity.
            support = LayoutInflater.Inflate(Resource.Layout.support, null);
            contentFrame.AddView(support);

            contentFrame.SetBackgroundColor(Resources.GetColor(Resource.Color.colorWhite));

            ZALLENEXTitle = Core.SupportString.LabelTitle;

            //Font icon
            TitleIcon = "\ue02d";

            // The drawer toggle goes through mainLeftMenuManager, as it does on the dashboard.
            LeftButtons.Add(new NavigationBarButton(
                    Convert.ToChar("K"),
                   (sender, args) =>
                    {
                        mainLeftMenuManager.MenuIconClick(sceneView);
                    },
                  this));

            textViewSupportPhone = FindViewById<TextView>(Resource.Id.textview_support_phone);
            textViewSupportMail = FindViewById<TextView>(Resource.Id.textview_support_mail);

            StylesManager.Instance.Set01_Subheadline(textViewSupportPhone);
            StylesManager.Instance.Set01_Subheadline(textViewSupportMail);

            // The displayed text and the values given to the call and email handlers are separate
            // literals, so a change to one must also be made to the other.
            textViewSupportPhone.Text = "(555) 555-0100";
            textViewSupportMail.Text = "support@helpdesk.example";

            buttonSupportCallUs = FindViewById<Button>(Resource.Id.button_support_call_us);
            buttonSupportCallUs.Text = Core.SupportString.ButtonPhone;
            buttonSupportCallUs.Click += (sender, e) =>
                {
                    // The lambda captures this activity as the context for starting the call.
                    UtilitiesHelper.MakeACall(this, "(555) 555-0100");
                };
            StylesManager.Instance.SetOrangeButton(buttonSupportCallUs);

            buttonSupportEmailUs = FindViewById<Button>(Resource.Id.button_support_email_us);
            buttonSupportEmailUs.Text = Core.SupportString.ButtonEmail;
            buttonSupportEmailUs.Click += (sender, e) =>
                {
                   // As with the call button, the address passed here is written out again and
                   // does not come from the TextView.
                   UtilitiesHelper.SendEmail(this,"support@helpdesk.example");
                };

           StylesManager.Instance.SetOrangeButton(buttonSupportEmailUs);

        }

        public override void OnBackPressed()
        {
            // Same back logic as the dashboard: an open drawer is closed first and the screen
            // stays open.
            if (MainMenu.Instance.menuOpen == false)
            {
                if (IsTaskRoot)
                {
                    // At the task root, the OK action on the snackbar is the only path to
                    // base.OnBackPressed.
                    Android.Support.Design.Widget.Snackbar snackbar =
                     UtilitiesHelper.SetSnackBar(myActivity, fabInMaster, Core.GeneralString.LabelFeedbackBackButton);
                    snackbar.SetAction(Core.GeneralString.LabelOk, (obj) => {
                        base.OnBackPressed();
                    });
                    snackbar.Show();
                }
                else
                {
                    base.OnBackPressed();
                }
            }
            else
            {
                sceneView.CloseDrawer(GravityCompat.Start);
            }
        }

        public static void SetAndStartActivity(Activity context)
        {
            // Clearing the menu flag before launching means the new screen starts with its drawer
            // treated as closed.
            MainMenu.Instance.menuOpen = false;
            Intent intent = new Intent(context, typeof(SupportActivity));
            context.StartActivity(intent);
            // FinishAffinity finishes the calling activity and the ones below it that share its
            // affinity, so back does not return to them.
            context.FinishAffinity();
        }

    }
}
