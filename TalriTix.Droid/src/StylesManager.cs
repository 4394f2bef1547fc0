/*
 * Applies the app's text styles to views. Each public setter forwards to Style, which sets a size
 * in scale-independent pixels and a colour resolved from a resource id. The button setters also
 * paint the background and always use the body size. Several setters give the same result, such as
 * Set04_Subheadline and Set05_Subheadline.
 */
using Android.Util;
using Android.Widget;

namespace TalriTix.Droid
{
    /// <summary>
    /// The app's text styles: SetNN_Style gives the text size of the style and the colour NN
    /// (01 dark, 02 gray, 04 and 05 white, 07 orange); the icon styles give the same to an icon glyph.
    /// </summary>
    public class StylesManager
    {
        /// <summary>
        /// One shared instance; the class keeps no state.
        /// </summary>
        public static StylesManager Instance { get; } = new StylesManager();

        /// <summary>
        /// Sizes in sp, so text follows the user's font scale.
        /// </summary>
        const float Headline = 24, Title = 20, Subheadline = 16, Body = 14;
        /// <summary>
        /// Colour resource ids, not colour values; they are resolved on each call.
        /// </summary>
        const int Dark = Resource.Color.appDarkBlue, Gray = Resource.Color.defTinguers, White = Resource.Color.white, Orange = Resource.Color.app_orange_00;

        static void Style(TextView view, float size, int color)
        {
            view.SetTextSize(ComplexUnitType.Sp, size);
            // The id is turned into a colour through the view's own context, so callers need not
            // pass one in.
            view.SetTextColor(view.Context.Resources.GetColor(color));
        }

        static void Button(Button button, int background, int color)
        {
            button.SetBackgroundColor(button.Context.Resources.GetColor(background));
            // Buttons always take the body size, 14 sp, whatever their colours.
            Style(button, Body, color);
        }

        public void Set01_Headline(TextView view) { Style(view, Headline, Dark); }
        public void Set04_Title(TextView view) { Style(view, Title, White); }
        public void Set07_Title(TextView view) { Style(view, Title, Orange); }
        public void Set01_Subheadline(TextView view) { Style(view, Subheadline, Dark); }
        public void Set02_Subheadline(TextView view) { Style(view, Subheadline, Gray); }
        public void Set04_Subheadline(TextView view) { Style(view, Subheadline, White); }
        public void Set05_Subheadline(TextView view) { Style(view, Subheadline, White); }
        public void Set07_Subheadline(TextView view) { Style(view, Subheadline, Orange); }
        public void Set02_Body1(TextView view) { Style(view, Body, Gray); }
        public void Set01_Body2Menu(TextView view) { Style(view, Body, Dark); }
        public void Set02_Body2Menu(TextView view) { Style(view, Body, Gray); }
        public void Set04_Body2Menu(TextView view) { Style(view, Body, White); }
        public void Set04_Button(TextView view) { Style(view, Body, White); }
        public void Set01_Button(Button button) { Button(button, White, Dark); }
        public void Set03_Button(Button button) { Button(button, White, Gray); }
        public void Set07_Button(Button button) { Button(button, White, Orange); }
        public void SetOrangeButton(Button button) { Button(button, Orange, White); }
        public void SetColorOrangeButton(Button button) { Button(button, White, Orange); }
        public void SetTransparentButton(Button button) { Button(button, White, Dark); }
        public void SetAppGrayIcon_Headline(TextView view) { Style(view, Headline, Gray); }
        public void SetAppOrangeIcon_Headline(TextView view) { Style(view, Headline, Orange); }
        public void SetAppGrayIcon_Subheadline(TextView view) { Style(view, Subheadline, Gray); }
        public void SetAppWhiteIcon_Subheadline(TextView view) { Style(view, Subheadline, White); }
        /// <summary>
        /// color is a resource id like the constants above, not an ARGB value; for example
        /// Resource.Color.appPrimaryColor.
        /// </summary>
        public void SetAppIconWithCustomColor_Subheadline(TextView view, int color) { Style(view, Subheadline, color); }
    }
}
