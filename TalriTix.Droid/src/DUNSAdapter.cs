using TalriTix.Core;
using TalriTix.Core.ViewModels.Global;
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace TalriTix.Droid
{
    public class DUNSAdapter : BaseAdapter
    {
        private Activity myActivity;
        private List<string> myDUNSList;

        public DUNSAdapter(Activity context, List<string> DUNSList)
        {
            myActivity = context;
            myDUNSList = DUNSList;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return myDUNSList[position];
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView; // re-use an existing view, if one is available

            ViewHolder holder = null;
            if (view != null)
                holder = view.Tag as ViewHolder;
            if (holder == null)
            {
                holder = new ViewHolder();
                var inflater = myActivity.LayoutInflater;
                view = inflater.Inflate(Resource.Layout.DUNSItemLayout, null);
                holder.number = view.FindViewById<TextView>(Resource.Id.TV_DUNSNumber);
                holder.delete = view.FindViewById<TextView>(Resource.Id.TV_DUNSDeleteButton);
                holder.delete.Text = "m";
                StylesManager.Instance.SetAppOrangeIcon_Headline(holder.delete);

                holder.position = view.FindViewById<TextView>(Resource.Id.TV_DUNSPositionInList);
                
            }

            holder.number.Text = myDUNSList[position];
            StylesManager.Instance.Set01_Subheadline(holder.number);

            holder.position.Text = position.ToString();

            //Dele button action
            holder.delete.Click += delegate
            {
                LocationEditFragment.RemoveDUN(holder);
            };

            return view;
        }

        public override int Count
        {
            get { return myDUNSList.Count; }
        }
        
        //Filling the holder array
        public class ViewHolder : Java.Lang.Object
        {
            public TextView number { get; set; }

            public TextView delete { get; set; }

            public TextView position { get; set; }
        }
    }
}
