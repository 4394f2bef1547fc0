/*
 * Supplies the rows of a bottom sheet in BidProjectDetailActivity that offers adding a set,
 * folder, file or photo. Each PlanRoomBottomSheetItem derives from Java.Lang.Object so it can be
 * returned by GetItem and stored as a row's Tag; it also serves as the row's holder by keeping
 * references to the row's text views. GetView reuses a recycled row only when its Tag is the item
 * for that position; otherwise it inflates, styles and labels a new row and routes taps back to
 * the activity with the item's row type.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalriTix.Droid
{
    public class PlanRoomBottomSheetAdapter : BaseAdapter
    {
        /// <summary>
        /// Provides the layout inflater and receives row taps.
        /// </summary>
        private BidProjectDetailActivity myBidProjectDetailActivity;

        private System.Collections.Generic.List<PlanRoomBottomSheetItem> myFabOptionsList;

        public PlanRoomBottomSheetAdapter(BidProjectDetailActivity context, System.Collections.Generic.List<PlanRoomBottomSheetItem> fabOptionsList)
            : base()
        {
            myBidProjectDetailActivity = context;
            this.myFabOptionsList = fabOptionsList;
        }

        public override int Count
        {
            // LINQ Count() on the list; the adapter keeps the caller's list, so later changes to
            // it change the row count.
            get { return this.myFabOptionsList.Count(); }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Works because items are Java objects; an out-of-range position throws.
            return this.myFabOptionsList[position];
        }

        public override long GetItemId(int position)
        {
            // The id is just the position, so ids follow order rather than item identity.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;

            PlanRoomBottomSheetItem holder = null;

            if (view != null)
                holder = view.Tag as PlanRoomBottomSheetItem;


            // Reference comparison: a recycled row is returned untouched only when it is already
            // bound to this exact item; otherwise a fresh row is built, and the item's view
            // references point to the new row.
            if (view == null || holder != this.myFabOptionsList[position])
            {
                holder = this.myFabOptionsList[position];
                view = myBidProjectDetailActivity.LayoutInflater.Inflate(Resource.Layout.ItemPlanRoomFabOption, parent, false);
                view.Tag = holder;
                holder.itemName = view.FindViewById<TextView>(Resource.Id.textViewItemName);
                holder.tvLeftIcon = view.FindViewById<TextView>(Resource.Id.tvLeftIcon);

                StylesManager.Instance.Set01_Subheadline(holder.itemName);
                StylesManager.Instance.SetAppGrayIcon_Headline(holder.tvLeftIcon);

                // The click reports the row type of the item bound when this row was built.
                view.Click += delegate
                {
                    myBidProjectDetailActivity.HandlePlanRoomBottomSheetItemClick(holder.rowType);
                };

                // Each known row type gets its own label, glyph and colour; a type not matched
                // here keeps the text from the inflated layout.
                if (holder.rowType == PlanRoomBottomSheetItem.rowTypeOptions.Add_Set)
                {
                    holder.itemName.Text = Core.BidProjectDetailString.LabelSet;
                    holder.tvLeftIcon.Text = "\ue03d";
                    StylesManager.Instance.SetAppIconWithCustomColor_Subheadline(holder.tvLeftIcon, Resource.Color.FabOptionsAddSet);
                }
                else if (holder.rowType == PlanRoomBottomSheetItem.rowTypeOptions.Add_File)
                {
                    holder.itemName.Text = Core.BidProjectDetailString.LabelFiles;
                    holder.tvLeftIcon.Text = "x";
                    StylesManager.Instance.SetAppIconWithCustomColor_Subheadline(holder.tvLeftIcon, Resource.Color.FabOptionsAddFile);

                }
                else if (holder.rowType == PlanRoomBottomSheetItem.rowTypeOptions.Add_Folder)
                {
                    holder.itemName.Text = Core.BidProjectDetailString.LabelFolder;
                    holder.tvLeftIcon.Text = "D";
                    StylesManager.Instance.SetAppIconWithCustomColor_Subheadline(holder.tvLeftIcon, Resource.Color.FabOptionsAddFolder);
                }
                else if (holder.rowType == PlanRoomBottomSheetItem.rowTypeOptions.Add_Photo)
                {
                    holder.tvLeftIcon.Text = "\ue066";
                    holder.itemName.Text = Core.BidProjectDetailString.LabelPhoto;
                    StylesManager.Instance.SetAppIconWithCustomColor_Subheadline(holder.tvLeftIcon, Resource.Color.FabOptionsAddFile);

                }
            }
            return view;
        }
    }
    /// <summary>
    /// Menu entry that also acts as its row's view holder; the text view fields are filled by the
    /// adapter when a row is built.
    /// </summary>
    public class PlanRoomBottomSheetItem : Java.Lang.Object
    {
        /// <summary>
        /// The four actions the bottom sheet can offer, passed back to the activity on a tap.
        /// </summary>
        public enum rowTypeOptions { Add_Set, Add_Folder, Add_File, Add_Photo }

        public TextView itemName;
        public TextView tvLeftIcon;
        public rowTypeOptions rowType;

        public PlanRoomBottomSheetItem(rowTypeOptions myRowType)
        {
            this.rowType = myRowType;
        }
    }
}
