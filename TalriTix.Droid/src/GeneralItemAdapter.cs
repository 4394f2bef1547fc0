/*
 * Adapts a flat list of GeneralItem rows to SectionedListAdapter by putting them all in one
 * section, binding each item's name and icon text to its row, and keeping selection on the item's
 * own IsSelected flag.
 */
using System.Collections.Generic;
using Android.App;
using TalriTix.Core;

namespace TalriTix.Droid
{
    /// <summary>
    /// A list of general items (icon and name) that can be tapped and selected.
    /// </summary>
    public class GeneralItemAdapter : SectionedListAdapter<GeneralItem>
    {
        public GeneralItemAdapter(Activity context, List<GeneralItem> items)
            : base(context, new Dictionary<string, List<GeneralItem>> { { string.Empty, items } })
        {
        }

        public GeneralItem GetItemByKey(string itemKey)
        {
            return Find(item => item.ItemKey == itemKey);
        }

        public void ChangeItemState(int position)
        {
            // Toggles selection: a selected item becomes unselected and the other way round,
            // through the base class's SetItemState.
            SetItemState(position, !GetItem(position).IsSelected);
        }

        protected override bool IsSelected(GeneralItem item)
        {
            return item.IsSelected;
        }

        protected override void SetSelected(GeneralItem item, bool selected)
        {
            item.IsSelected = selected;
        }

        protected override void Bind(ViewHolderItem row, GeneralItem item)
        {
            row.tvItemName.Text = item.ItemName;
            row.tvLeftIcon.Text = item.ItemIcon;
        }
    }
}
