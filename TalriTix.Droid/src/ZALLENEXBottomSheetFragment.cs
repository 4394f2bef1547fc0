/*
 * Shows a bottom sheet under the add-to-plan-room title and lists the plan room options that a
 * BidProjectDetailActivity supplies, rendered through PlanRoomBottomSheetAdapter.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using TalriTix.Core;

namespace TalriTix.Droid
{
    public class ZALLENEXBottomSheetFragment : BottomSheetDialogFragment
    {
        BidProjectDetailActivity myContext;
        List<PlanRoomBottomSheetItem> myBottomSheetOptionsList;

        /// <summary>
        /// Android recreates fragments through a parameterless constructor, and in that case the
        /// context and option list stay null.
        /// </summary>
        public ZALLENEXBottomSheetFragment() : base()
        {
        }

        public ZALLENEXBottomSheetFragment(BidProjectDetailActivity context, List<PlanRoomBottomSheetItem> bottomSheetOptionsList) : base()
        {
            myContext = context;
            myBottomSheetOptionsList = bottomSheetOptionsList;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            View v = inflater.Inflate(Resource.Layout.Common_OptionsBottomSheet, container, true);

            TextView tvTitle = v.FindViewById<TextView>(Resource.Id.textViewTitle);
            tvTitle.Text = BidProjectDetailString.LabelAddToPlanRoom;
            StylesManager.Instance.Set02_Body1(tvTitle);
            
            ListView listView = v.FindViewById<ListView>(Resource.Id.listView);

            // A null list, as after such a recreation, leaves the list view without an adapter, so
            // the sheet shows only its title.
            if (myBottomSheetOptionsList != null)
            {
                PlanRoomBottomSheetAdapter adapter = new PlanRoomBottomSheetAdapter(myContext, myBottomSheetOptionsList);
                listView.Adapter = adapter;
            }
            return v;
        }
    }
}
