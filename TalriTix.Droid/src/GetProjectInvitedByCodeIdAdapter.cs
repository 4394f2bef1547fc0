/*
 * Binds the companies invited by a code to rows of a shared key-value layout, showing each company
 * name and opening the location detail screen when a name is tapped. The list comes from the
 * response object passed to the constructor, and each row's TextView holds the location key in its
 * Tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Views;
using Android.Widget;

using TalriTix.Core;

namespace TalriTix.Droid
{
    public class GetProjectInvitedByCodeIdAdapter : BaseAdapter
    {
        Activity context;
        List<LocationForList> companiesInvitedbyCode = new List<LocationForList>();

        public GetProjectInvitedByCodeIdAdapter(Activity context, Response<List<LocationForList>, LocationForList> companiesInvitedbyCode) : base()
        {
            this.context = context;
            // Only ResponseObject is kept; the response status is not looked at here.
            this.companiesInvitedbyCode = companiesInvitedbyCode.ResponseObject;
        }

        public override int Count
        {
            get { return companiesInvitedbyCode.Count(); }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return companiesInvitedbyCode[position].companyName;
        }

        public override long GetItemId(int position)
        {
            // The row id is the location key converted to an int.
            return Convert.ToInt32(companiesInvitedbyCode[position].locationKey);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.layout_list_key_value, null);
            }

            TextView txtTitle = view.FindViewById<TextView>(Resource.Id.listTitle);
            txtTitle.Text = companiesInvitedbyCode[position].companyName;
            txtTitle.Tag = companiesInvitedbyCode[position].locationKey;
            StylesManager.Instance.Set01_Subheadline(txtTitle);
            // The handler is attached once, when the view is inflated, and recycled views reuse
            // it. It reads Tag and Text when tapped, so the key and name it passes always match
            // the row's current binding.
            if (convertView == null)
            {
                txtTitle.Click += (sender, e) =>
                {
                    // Send data to other activity
                    string locationKey = txtTitle.Tag.ToString();
                    string locationName = txtTitle.Text;
                    LocationDetailActivity.SetAndStartActivity(context, locationKey, locationName, false, null);
                };
            }
            return view;
        }//End GetView
    }
}
