using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using TalriTix.Core;

namespace TalriTix.Droid
{
    /// <summary>
    /// Bid projects indexed by the first letter of their title, with their due date.
    /// </summary>
    public class BidProjectAdapter : SectionedListAdapter<ProjectForList>
    {
        public BidProjectAdapter(Activity activity, Dictionary<string, List<ProjectForList>> projects) : base(activity, projects) { }

        protected override void Bind(ViewHolderItem row, ProjectForList project)
        {
            row.tvLeftIcon.Text = "@";
            row.tvItemName.Text = project.title;
            // A parseable due date is shown with its label in the app's date format. Otherwise the
            // raw DueDate string is shown without the label.
            row.tvItemInfo.Text = DateTime.TryParse(project.DueDate, out DateTime dueDate) ? BidProjectDetailString.LabelDueDate + ": " + UtilitiesHelper.ConvertDateToString(dueDate) : project.DueDate;
        }
    }

    /// <summary>
    /// Trade codes indexed by the first two characters of their code, with their invitation stats.
    /// </summary>
    public class CodesAdapter : SectionedListAdapter<Code>
    {
        public CodesAdapter(Activity activity, Dictionary<string, List<Code>> codes) : base(activity, codes) { }

        protected override void Bind(ViewHolderItem row, Code code)
        {
            // Codes have no left icon, so it is hidden on every bind.
            row.tvLeftIcon.Visibility = ViewStates.Gone;
            // The name and stats both come from Code's own formatting methods.
            row.tvItemName.Text = code.GetCodeName();
            row.tvItemInfo.Text = code.GetCodeStats();
        }
    }
}
