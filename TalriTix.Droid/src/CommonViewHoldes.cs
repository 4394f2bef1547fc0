/*
 * Defines two RecyclerView view holders. One finds a single title TextView. The other finds a
 * row's five views, applies StylesManager text styles to four of them, and passes taps and long
 * presses to callbacks supplied by the caller, as the holder's adapter position at that moment.
 */
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using System;
using TalriTix.Core;

namespace TalriTix.Droid
{
    public class ViewHolderTitle : RecyclerView.ViewHolder
    {
        public TextView tvTitle { get; set; }

        public ViewHolderTitle(View view) : base(view)
        {
            this.tvTitle = view.FindViewById<TextView>(Resource.Id.tvTitle);
        }
    }

    public class ViewHolderItem : RecyclerView.ViewHolder
    {
        public LinearLayout rowView { get; set; }
        public TextView tvLeftIcon { get; set; }
        public TextView tvItemName { get; set; }
        public TextView tvItemInfo { get; set; }
        public TextView rightArrow { get; set; }
        public bool isSelected = false;

        /// <summary>
        /// Both callbacks are stored only in the lambdas below, so a null one throws only when its
        /// event fires.
        /// </summary>
        public ViewHolderItem(View view, Action<int> listener, Action<int> longClickListener) : base(view)
        {
            this.rowView = view.FindViewById<LinearLayout>(Resource.Id.rowView);
            this.tvLeftIcon = view.FindViewById<TextView>(Resource.Id.tvLeftIcon);
            this.tvItemName = view.FindViewById<TextView>(Resource.Id.tvItemName);
            this.tvItemInfo = view.FindViewById<TextView>(Resource.Id.tvItemInfo);
            this.rightArrow = view.FindViewById<TextView>(Resource.Id.rightArrow);
            StylesManager.Instance.SetAppGrayIcon_Headline(rightArrow);
            StylesManager.Instance.SetAppGrayIcon_Headline(tvLeftIcon);
            StylesManager.Instance.Set01_Subheadline(tvItemName);
            StylesManager.Instance.Set02_Body1(tvItemInfo);

            this.rightArrow.Text = "0";
            // Position is read when the click happens, not at construction, so a recycled holder
            // reports the row it currently shows.
            view.Click += (sender, e) => listener(base.Position);
            view.LongClick += (sender, e) => longClickListener(base.Position);
        }
    }
}
