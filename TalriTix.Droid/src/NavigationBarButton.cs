/*
 * A text view that acts as a navigation bar button, styled either as an orange icon or as a
 * title-style label. Each constructor sets the text and style, and SetParameters applies the
 * layout and attaches the click handler. The type-based constructor makes the button call the
 * activity's back-press handler.
 */
using Android.Widget;
using Android.Graphics;
using Java.IO;
using TalriTix.Core;
using TalriTix.Core.ViewModels.BidMemorial;
using Android.Views;
using TalriTix.Core.ViewModels.Admin;
using System;
using TalriTix.Core.BLL.BidMemorial;
using TalriTix.Core.BLL.User;
using Android.Support.V7.App;
using Android.Content.Res;
using Android.Content;
using Android.Locations;
using Android.Util;
using Android.Views.InputMethods;
using Android.App;
using Android.Support.V4.App;
using Android.OS;
using Environment = Android.OS.Environment;
using Xamarin;
using TalriTix.Core.ViewModels.Common;

using AlertDialog = Android.Support.V7.App.AlertDialog;





namespace TalriTix.Droid
{
    public class NavigationBarButton : TextView
    {
        private MasterActivity myContext;

        public NavigationBarButton(NavigationBarButtonType Type, MasterActivity context) : base(context)
        {
            myContext = context;

            // Both BACK and CANCEL use this back-press handler; any other type still gets the
            // handler but no text or style.
            EventHandler handler = delegate { context.OnBackPressed(); };

            SetParameters(handler);

            switch (Type)
            {
                case NavigationBarButtonType.BACK:
                    // The text is the single character "m", shown with the orange icon style.
                    Text = Convert.ToString(Convert.ToChar("m"));
                    StylesManager.Instance.SetAppOrangeIcon_Headline(this);
                    break;

                case NavigationBarButtonType.CANCEL:
                    Text = GeneralString.LabelCancel;
                    StylesManager.Instance.Set07_Title(this);
                    SetParameters(handler);
                    break;
            }
        }

        public NavigationBarButton(char Icon, EventHandler Action, MasterActivity context) : base(context)
        {
            myContext = context;

            Text = Convert.ToString(Icon);

            SetParameters(Action);
            StylesManager.Instance.SetAppOrangeIcon_Headline(this);
        }

        public NavigationBarButton(string Text, EventHandler Action, MasterActivity context) : base(context)
        {
            myContext = context;

            this.Text = Text;

            SetParameters(Action);
            StylesManager.Instance.Set07_Title(this);
        }

        private void SetParameters(EventHandler action)
        {
            // The width fits the text and the height fills the parent bar, so buttons line up with
            // the bar's full height.
            LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.MatchParent);
            // The padding is 5 pixels on each side.
            SetPadding(5, 5, 5, 5);
            LayoutParameters = layoutParams;
            Gravity = GravityFlags.Center;

            // Removing the handler before adding it leaves only one subscription, so the CANCEL
            // path, which calls this twice, still runs the back-press handler once per click.
            Click -= action;
            Click += action;
        }
    }
}
