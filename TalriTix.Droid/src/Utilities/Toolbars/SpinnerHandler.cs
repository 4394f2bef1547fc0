/*
 * Drives a drop-down made of plain views: a click on the anchor view, or on the container when no
 * anchor is given, opens a dialog listing the strings passed to LoadSpinner. A tap on a row stores
 * its index, closes that dialog and then runs the callback, which can read the index through
 * GetSpinnerPosition.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

namespace TalriTix.Droid.Utilities.Toolbars
{
    /// <summary>
    /// A drop-down drawn by the app: tapping the container opens the list of values; picking one keeps its position
    /// and calls back, and the caller shows the value with SetSpinnerValueAndUpdatePosition.
    /// </summary>
    public class SpinnerHandler
    {
        readonly Activity activity;
        readonly LinearLayout container;
        readonly TextView valueView;
        readonly Action itemSelected;
        List<string> values = new List<string>();
        AlertDialog dropDown;
        /// <summary>
        /// Stays -1 until a row is tapped or a position is set.
        /// </summary>
        int position = -1;

        public SpinnerHandler(Activity activity, LinearLayout container, TextView valueView, Action itemSelected, View anchor = null)
        {
            this.activity = activity;
            this.container = container;
            this.valueView = valueView;
            this.itemSelected = itemSelected;
            (anchor ?? container).Click += (sender, e) => DropDown();
        }

        public void LoadSpinner(Activity context, List<string> values)
        {
            // Keeps the caller's list itself, so later changes to it show in the next drop-down.
            this.values = values;
        }

        void DropDown()
        {
            // Nothing opens before a non-empty list is loaded.
            if (values.Count == 0)
            {
                return;
            }
            View list = activity.LayoutInflater.Inflate(Resource.Layout.Common_OptionsBottomSheet, null);
            var listView = list.FindViewById<ListView>(Resource.Id.listView);
            listView.Adapter = new ArrayAdapter<string>(activity, Resource.Layout.item_SimpleText, values);
            listView.ItemClick += (sender, e) =>
            {
                position = e.Position;
                DismissSpinner();
                itemSelected();
            };
            dropDown = new AlertDialog.Builder(activity).SetView(list).Show();
        }

        public int GetSpinnerPosition()
        {
            return position;
        }

        public void SetSpinnerValueAndUpdatePosition(int position, string value = null)
        {
            this.position = position;
            // A given value is shown even for an out-of-range position. Without one, the text
            // changes only for a valid index: with three values, 2 shows values[2], while -1 is
            // stored and the text stays as it was.
            if (value != null || (position >= 0 && position < values.Count))
            {
                valueView.Text = value ?? values[position];
            }
        }

        public void SetSpinnerVisibility(ViewStates visibility)
        {
            container.Visibility = visibility;
        }

        public void DismissSpinner()
        {
            dropDown?.Dismiss();
        }
    }
}
