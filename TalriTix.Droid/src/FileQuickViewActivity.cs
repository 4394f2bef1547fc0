/*
 * Shows one plan room file in a web view: the link comes from the intent extra, the title is the
 * file name held in ZALLENEXGlobal, and the page is an iframe pointing at that link.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using TalriTix.Core.ViewModels.Global;

namespace TalriTix.Droid
{
    /// <summary>
    /// The quick view of a plan room file: its deep zoom link shown in a web view.
    /// </summary>
    [Activity(Label = "@string/app_name", Icon = "@drawable/ic_launcher", Theme = "@style/CustomAppTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class FileQuickViewActivity : MasterActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            string link = Intent.GetStringExtra("KeyPlanRoomFileQuickViewLink");
            ZALLENEXTitle = ZALLENEXGlobal.FileName;
            LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, this));
            contentFrame.AddView(LayoutInflater.Inflate(Resource.Layout.FileQuickView, null));
            // The link is also the base URL of the generated page, and the iframe has no border
            // and fills the web view's whole width and height.
            FindViewById<WebView>(Resource.Id.webViewFileQuickView).LoadDataWithBaseURL(link, "<iframe src=\"" + link + "\" style=\"border:0;width:100%;height:100%\"></iframe>", "text/html", "UTF-8", null);
        }
    }
}
