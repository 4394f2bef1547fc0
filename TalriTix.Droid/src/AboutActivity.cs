/*
 * Builds the About screen inside the shared master layout. It inflates the about layout into
 * contentFrame, shows the installed version name and a fixed description, and turns five orange
 * buttons into links opened through UtilitiesHelper.OpenWeb. It shows an API label only when the
 * global API URL contains a dev or internal marker. SetAndStartActivity launches the screen while
 * finishing the caller and its affinity, which lets AboutActivity become the task root;
 * OnBackPressed uses that to ask for confirmation before leaving, and closes the side menu first
 * when it is open.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using TalriTix.Core;
using TalriTix.Core.ViewModels.Global;
using PackageInfo = Android.Content.PM.PackageInfo;

namespace TalriTix.Droid
{
    [Activity
    (HardwareAccelerated = false,
    Label = "AboutUsActivity",
    Icon = "@drawable/ic_launcher",
    Theme = "@style/CustomAppTheme")]
    public class AboutActivity : MasterActivity
    {
        ImageView imageViewZALLENEXLogo;
        TextView tvVersionNumber, tvVersionDescription, textViewApiMode;
        Button buttonZALLENEXWebSite, buttonCcTerSale, buttonCcTerUse, buttonCcCopyRight, buttonCcPrP;

        View aboutUs;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Android requires an OnCreate override to call the base implementation, and it runs
            // here before anything else.
            base.OnCreate(savedInstanceState);
            // Stored before the helpers below that receive myActivity, such as the logo sizing
            // here and the close snackbar in OnBackPressed.
            myActivity = this;
            
            //content
            aboutUs = LayoutInflater.Inflate(Resource.Layout.AboutUsLayout, null);
            // The about layout is inflated without a parent, so it joins the window only here; the
            // FindViewById lookups below search the activity's view tree and need this AddView
            // first.
            contentFrame.AddView(aboutUs);
            contentFrame.SetBackgroundColor(Resources.GetColor(Resource.Color.gray_extra_light));

            ZALLENEXTitle = AboutString.LabelTitle;
            TitleIcon = "(";

            // The left navigation button opens the side menu through mainLeftMenuManager on
            // sceneView; its glyph is passed as a single character.
            LeftButtons.Add(new NavigationBarButton(Convert.ToChar("K"), (sender, args) =>
            {
                mainLeftMenuManager.MenuIconClick(sceneView);
            }, this));

            tvVersionNumber = FindViewById<TextView>(Resource.Id.tvVersionNumber);
            tvVersionDescription = FindViewById<TextView>(Resource.Id.tvVersionDescription);

            StylesManager.Instance.Set02_Body2Menu(tvVersionNumber);
            StylesManager.Instance.Set02_Body1(tvVersionDescription);

            //version number
            PackageInfo pInfo = PackageManager.GetPackageInfo(PackageName, 0);
            // Flag 0 asks for no extra package data; VersionName is part of the basic info, so the
            // label reads as the version label, one space, then that name.
            tvVersionNumber.Text = AboutString.LabelAppVersion + " " + pInfo.VersionName; //show the version
            tvVersionDescription.Text = AboutString.LabelVersionDescription; //show the version description

            //Buttons
            buttonZALLENEXWebSite = FindViewById<Button>(Resource.Id.buttonZALLENEXWebSite);
            buttonZALLENEXWebSite.Text = AboutString.ButtonWebSite;

            buttonCcTerSale = FindViewById<Button>(Resource.Id.buttonLinkTermsSale);
            buttonCcTerSale.Text = AboutString.ButtonLinkTermsSale;

            buttonCcTerUse = FindViewById<Button>(Resource.Id.buttonLinkOfUse);
            buttonCcTerUse.Text = AboutString.ButtonLinkOfUse;

            buttonCcCopyRight = FindViewById<Button>(Resource.Id.buttonLinkCrN);
            buttonCcCopyRight.Text = AboutString.ButtonLinkCrN;

            buttonCcPrP = FindViewById<Button>(Resource.Id.buttonLinkPP);
            buttonCcPrP.Text = AboutString.ButtonLinkPP;

            StylesManager.Instance.SetColorOrangeButton(buttonZALLENEXWebSite);
            StylesManager.Instance.SetColorOrangeButton(buttonCcTerSale);
            StylesManager.Instance.SetColorOrangeButton(buttonCcTerUse);
            StylesManager.Instance.SetColorOrangeButton(buttonCcCopyRight);
            StylesManager.Instance.SetColorOrangeButton(buttonCcPrP);

            // Each link button opens a fixed address through UtilitiesHelper.OpenWeb, with this
            // activity as the context.
            buttonZALLENEXWebSite.Click += (sender, e) => 
            {
                UtilitiesHelper.OpenWeb(this, "https://portal.bidsite.example/");
            };

            buttonCcTerSale.Click += (sender, e) =>
            {
                UtilitiesHelper.OpenWeb(this, "https://www.vendor.example/terms-of-sale/");
            };

            buttonCcTerUse.Click += (sender, e) =>
            {
                UtilitiesHelper.OpenWeb(this, "https://www.vendor.example/terms-of-use/");
            };

            buttonCcCopyRight.Click += (sender, e) =>
            {
                UtilitiesHelper.OpenWeb(this, "https://www.vendor.example/copyright-notice/");
            };

            buttonCcPrP.Click += (sender, e) =>
            {
                UtilitiesHelper.OpenWeb(this, "https://www.vendor.example/privacy-policy/");
            };

            imageViewZALLENEXLogo = FindViewById<ImageView>(Resource.Id.imageViewZallenexLogo);
            // The logo drawable goes through FileUtilities to get its size rather than being set
            // directly on the ImageView.
            FileUtilities.SetSVGWithCorrectSize(myActivity, imageViewZALLENEXLogo, Resource.Drawable.zallenex_logo_orange_24);

            textViewApiMode = FindViewById<TextView>(Resource.Id.textViewApiMode);
            StylesManager.Instance.Set02_Subheadline(textViewApiMode);

            // Runs only after textViewApiMode is found and styled, because ShowApiMode writes to
            // it.
            ShowApiMode();

        }

        public override void OnBackPressed()
        {
            // While MainMenu reports the side menu open, back only closes the drawer and the
            // activity stays.
            if (!MainMenu.Instance.menuOpen)
            {
                //I'm in AboutActivity
                if (IsTaskRoot)
                {
                    //if I just have AboutActivity, show alert to close
                    Snackbar closeSnackbar = UtilitiesHelper.SetSnackBar(myActivity, fabInMaster, GeneralString.LabelFeedbackBackButton);
                    // The Ok action is the only path to base.OnBackPressed when this activity is
                    // task root; if the snackbar goes away without a tap, the activity stays open.
                    closeSnackbar.SetAction(GeneralString.LabelOk, (view) =>
                    {
                        base.OnBackPressed();
                    });
                    closeSnackbar.Show();
                }
                else
                {
                    //I'm in another already created AboutActivity
                    base.OnBackPressed();
                }
            }
            else
            {
                sceneView.CloseDrawer(Android.Support.V4.View.GravityCompat.Start);
            }
        }

        /// <summary>
        /// Clears the menu flag before launching because the new screen starts with its drawer
        /// closed. FinishAffinity then finishes the calling activity and those below it with the
        /// same affinity, so the new AboutActivity can end up as the root that OnBackPressed checks
        /// for.
        /// </summary>
        public static void SetAndStartActivity(Activity context)
        {
            MainMenu.Instance.menuOpen = false;
            
            Intent intent = new Intent(context, typeof(AboutActivity));
            context.StartActivity(intent);
            context.FinishAffinity();
        }

        /// <summary>
        /// The checks run in order, so a URL containing both markers shows the dev label. Any other
        /// URL hides the label with Gone, and it then takes no layout space.
        /// </summary>
        private void ShowApiMode()
        {
            if ((ZALLENEXGlobal.apiUrl).Contains("devapi"))
            {
                textViewApiMode.Text = "Connected to Dev API";
                textViewApiMode.Visibility = ViewStates.Visible;
            }
            else if ((ZALLENEXGlobal.apiUrl).Contains("internalapi"))
            {
                textViewApiMode.Text = "Connected to Internal API";
                textViewApiMode.Visibility = ViewStates.Visible;
            }
            else
            {
                textViewApiMode.Visibility = ViewStates.Gone;
            }
        }

    }
}
