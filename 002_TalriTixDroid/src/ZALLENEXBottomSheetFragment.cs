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
        List<PlanRoomBottomSheetItem> myBotomSheetOptionsList;

        public ZALLENEXBottomSheetFragment() : base()
        {
        }

        public ZALLENEXBottomSheetFragment(BidProjectDetailActivity context, List<PlanRoomBottomSheetItem> botomSheetOptionsList) : base()
        {
            myContext = context;
            myBotomSheetOptionsList = botomSheetOptionsList;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            View v = inflater.Inflate(Resource.Layout.Common_OptionsBottomSheet, container, true);

            TextView tvTitle = v.FindViewById<TextView>(Resource.Id.textViewTitle);
            tvTitle.Text = BidProjectDetailString.LabelAddToPlanRoom;
            StylesManager.Instance.Set02_Body1(tvTitle);
            
            ListView listView = v.FindViewById<ListView>(Resource.Id.listView);

            if (myBotomSheetOptionsList != null)
            {
                PlanRoomBottomSheetAdapter adapter = new PlanRoomBottomSheetAdapter(myContext, myBotomSheetOptionsList);
                listView.Adapter = adapter;
            }
            return v;
        }
    }
}
