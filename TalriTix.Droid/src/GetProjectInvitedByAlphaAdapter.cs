/*
 * Binds a list of projects to rows of a shared key-value layout, showing each title and opening
 * the location detail screen when a title is tapped. Each row's TextView carries the project key
 * in its Tag, and the click handler reads it back at tap time.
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
    public class GetProjectInvitedByAlphaAdapter : BaseAdapter
    {
        Activity context;
        List<ProjectForList> projectList = new List<ProjectForList>();

        public GetProjectInvitedByAlphaAdapter(Activity context, List<ProjectForList> projectList) : base()
        {
            this.context = context;
            this.projectList = projectList;
        }

        public override int Count
        {
            // The adapter keeps the caller's list reference, so items the caller adds to that list
            // later are counted too.
            get { return projectList.Count(); }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return projectList[position].title;
        }

        public override long GetItemId(int position)
        {
            // The row id is the project key converted to an int.
            return Convert.ToInt32(projectList[position].projectKey);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.layout_list_key_value, null);
            }

            TextView txtTitle = view.FindViewById<TextView>(Resource.Id.listTitle);
            txtTitle.Text = projectList[position].title;
            txtTitle.Tag = projectList[position].projectKey;
            StylesManager.Instance.Set01_Subheadline(txtTitle);
            // The click handler is attached only when the view is first inflated, and recycled
            // views keep it. Because it reads Tag and Text at tap time, it opens the item
            // currently bound to the row, not the one bound when the row was created.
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
