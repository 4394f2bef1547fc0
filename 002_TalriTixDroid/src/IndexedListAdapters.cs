using System;
using System.Collections.Generic;
using Android.App;
using Android.Support.V7.Widget;
using Android.Views;
using TalriTix.Core;

namespace TalriTix.Droid
{
    /// <summary>
    /// An indexed list: each key of the dictionary is a title row followed by its items. Tapping an item raises ItemClick;
    /// GetItem gives null for a title row.
    /// </summary>
    public abstract class IndexedListAdapter<T> : BaseRecyclerAdapter where T : class
    {
        public Activity myActivity;
        readonly List<Tuple<string, T>> rows = new List<Tuple<string, T>>();

        public event EventHandler<int> ItemClick;

        protected IndexedListAdapter(Activity activity, Dictionary<string, List<T>> dictionary)
        {
            myActivity = activity;
            foreach (var section in dictionary)
            {
                rows.Add(Tuple.Create(section.Key, (T)null));
                section.Value.ForEach(item => rows.Add(Tuple.Create(section.Key, item)));
            }
        }

        public override int ItemCount
        {
            get { return rows.Count; }
        }

        public T GetItem(int position)
        {
            return rows[position].Item2;
        }

        public override int GetItemViewType(int position)
        {
            return rows[position].Item2 == null ? 0 : 1;
        }

        public override string GetTextToShowInBubble(int position)
        {
            return rows[position].Item1;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == 0)
            {
                var title = new ViewHolderTitle(myActivity.LayoutInflater.Inflate(Resource.Layout.ViewHolderTitle, parent, false));
                StylesManager.Instance.Set01_Body2Menu(title.tvTitle);
                return title;
            }
            return new ViewHolderItem(myActivity.LayoutInflater.Inflate(Resource.Layout.ViewHolderItem, parent, false), position => ItemClick?.Invoke(this, position), position => { });
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is ViewHolderTitle title)
            {
                title.tvTitle.Text = rows[position].Item1;
            }
            else
            {
                Bind((ViewHolderItem)holder, rows[position].Item2);
            }
        }

        protected abstract void Bind(ViewHolderItem row, T item);
    }

    /// <summary>
    /// Bid projects indexed by the first letter of their title, with their due date.
    /// </summary>
    public class BidProjectAdapter : IndexedListAdapter<ProjectForList>
    {
        public BidProjectAdapter(Activity activity, Dictionary<string, List<ProjectForList>> projects) : base(activity, projects) { }

        protected override void Bind(ViewHolderItem row, ProjectForList project)
        {
            row.tvLeftIcon.Text = "@";
            row.tvItemName.Text = project.title;
            row.tvItemInfo.Text = DateTime.TryParse(project.DueDate, out DateTime dueDate) ? BidProjectDetailString.LabelDueDate + ": " + UtilitiesHelper.ConvertDateToString(dueDate) : project.DueDate;
        }
    }

    /// <summary>
    /// Trade codes indexed by the first two characters of their code, with their invitation stats.
    /// </summary>
    public class CodesAdapter : IndexedListAdapter<Code>
    {
        public CodesAdapter(Activity activity, Dictionary<string, List<Code>> codes) : base(activity, codes) { }

        protected override void Bind(ViewHolderItem row, Code code)
        {
            row.tvLeftIcon.Visibility = ViewStates.Gone;
            row.tvItemName.Text = code.GetCodeName();
            row.tvItemInfo.Text = code.GetCodeStats();
        }
    }
}
