using System;
using System.Collections.Generic;
using Android.App;
using Android.Support.V7.Widget;
using Android.Views;
using TalriTix.Core;

namespace TalriTix.Droid
{
    /// <summary>
    /// A list of general items (icon and name) that can be tapped and selected.
    /// </summary>
    public class GeneralItemAdapter : RecyclerView.Adapter
    {
        readonly Activity myContext;
        readonly List<GeneralItem> items;

        public event EventHandler<int> ItemClick;

        public GeneralItemAdapter(Activity context, List<GeneralItem> items)
        {
            myContext = context;
            this.items = items;
        }

        public override int ItemCount
        {
            get { return items.Count; }
        }

        public GeneralItem GetItem(int position)
        {
            return items[position];
        }

        public GeneralItem GetItemByKey(string itemKey)
        {
            return items.Find(item => item.ItemKey == itemKey);
        }

        public List<GeneralItem> GetSelectedItems()
        {
            return items.FindAll(item => item.IsSelected);
        }

        public void ChangeItemState(int position)
        {
            items[position].IsSelected = !items[position].IsSelected;
            NotifyItemChanged(position);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View row = myContext.LayoutInflater.Inflate(Resource.Layout.ViewHolderItem, parent, false);
            return new ViewHolderItem(row, position => ItemClick?.Invoke(this, position), position => { });
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var row = (ViewHolderItem)holder;
            GeneralItem item = items[position];
            row.tvItemName.Text = item.ItemName;
            row.tvLeftIcon.Text = item.IsSelected ? "\u2714" : item.ItemIcon;
            row.rowView.Selected = item.IsSelected;
            row.isSelected = item.IsSelected;
        }
    }
}
