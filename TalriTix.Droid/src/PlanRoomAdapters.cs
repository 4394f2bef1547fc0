/*
 * Shows one plan room level as a single list built from three lists laid end to end: folders
 * first, then sets, then files. GetItem turns a row position into the one item it refers to, and
 * binding, selection toggling and the subclass helpers all go through it. Selection lives on the
 * items' own IsSelected flags. The GetSelected lists and DeselectAll therefore read and reset the
 * same objects the caller passed in. The three subclasses only fix which lists are present and add
 * named wrappers over GetItem.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Support.V7.Widget;
using Android.Views;
using TalriTix.Core;

namespace TalriTix.Droid
{
    /// <summary>
    /// The rows of one plan room level: its folders, then its sets, then its files. A tap raises ItemClick, a long click
    /// ItemLongClick; a selected row shows a check mark.
    /// </summary>
    public abstract class PlanRoomAdapter : RecyclerView.Adapter
    {
        readonly Activity myContext;
        readonly List<PlanRoomFoldersOrSubfolder> folders;
        readonly List<PlanRoomSetsOrSubset> sets;
        readonly List<PlanRoomFiles> files;

        /// <summary>
        /// Raised with the row position from the view holder's callbacks; with no handler attached
        /// a tap does nothing.
        /// </summary>
        public event EventHandler<int> ItemClick, ItemLongClick;

        protected PlanRoomAdapter(Activity context, List<PlanRoomFoldersOrSubfolder> folders, List<PlanRoomSetsOrSubset> sets, List<PlanRoomFiles> files)
        {
            myContext = context;
            // Missing lists become empty, so a subclass may pass null for a kind it does not show
            // and that kind takes no positions.
            this.folders = folders ?? new List<PlanRoomFoldersOrSubfolder>();
            this.sets = sets ?? new List<PlanRoomSetsOrSubset>();
            this.files = files ?? new List<PlanRoomFiles>();
        }

        public override int ItemCount
        {
            get { return folders.Count + sets.Count + files.Count; }
        }

        // The item of the row: exactly one of the three is not null.
        public void GetItem(int position, out PlanRoomFoldersOrSubfolder folder, out PlanRoomSetsOrSubset set, out PlanRoomFiles file)
        {
            // Example with 2 folders, 3 sets and 4 files: position 4 gives setPosition 2 and
            // filePosition -1, so sets[2]; position 6 gives filePosition 1, so files[1]. The
            // position must lie in 0 to ItemCount - 1; outside that range a list index throws.
            int setPosition = position - folders.Count, filePosition = setPosition - sets.Count;
            folder = setPosition < 0 ? folders[position] : null;
            set = setPosition >= 0 && filePosition < 0 ? sets[setPosition] : null;
            file = filePosition >= 0 ? files[filePosition] : null;
        }

        public void GetFolderSelected(int position, out PlanRoomFoldersOrSubfolder folder)
        {
            // folder comes back null when the row is a set or a file.
            GetItem(position, out folder, out _, out _);
        }

        public void GetSetSelected(int position, out PlanRoomSetsOrSubset set)
        {
            GetItem(position, out _, out set, out _);
        }

        /// <summary>
        /// The last branch treats the row as a file, which holds for any valid position since one
        /// of the three is always set.
        /// </summary>
        public void ChangeItemSelectStatus(int position)
        {
            GetItem(position, out var folder, out var set, out var file);
            if (folder != null)
            {
                folder.IsSelected = !folder.IsSelected;
            }
            else if (set != null)
            {
                set.IsSelected = !set.IsSelected;
            }
            else
            {
                file.IsSelected = !file.IsSelected;
            }
            // Rebinds only this row, so its check mark appears or goes.
            NotifyItemChanged(position);
        }

        public List<PlanRoomFoldersOrSubfolder> GetSelectedFolders()
        {
            return folders.FindAll(folder => folder.IsSelected);
        }

        public List<PlanRoomSetsOrSubset> GetSelectedSets()
        {
            return sets.FindAll(set => set.IsSelected);
        }

        public List<PlanRoomFiles> GetSelectedFiles()
        {
            return files.FindAll(file => file.IsSelected);
        }

        public void DeselectAll()
        {
            folders.ForEach(folder => folder.IsSelected = false);
            sets.ForEach(set => set.IsSelected = false);
            files.ForEach(file => file.IsSelected = false);
            // Any row may have changed, so the whole list is rebound.
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View row = myContext.LayoutInflater.Inflate(Resource.Layout.ViewHolderItem, parent, false);
            // The holder gets lambdas instead of the events, so each tap reads the adapter's
            // current subscribers at that moment.
            return new ViewHolderItem(row, position => ItemClick?.Invoke(this, position), position => ItemLongClick?.Invoke(this, position));
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var row = (ViewHolderItem)holder;
            GetItem(position, out var folder, out var set, out var file);
            // Each ?? chain takes the folder's value, else the set's, else the file's; file is
            // dereferenced last because it is the only one left.
            row.isSelected = folder?.IsSelected ?? set?.IsSelected ?? file.IsSelected;
            row.rowView.Selected = row.isSelected;
            row.tvItemName.Text = folder?.Name ?? set?.Name ?? file.Name;
            row.tvItemInfo.Text = folder?.ItemInfo ?? set?.ItemInfo ?? file.UpdatedOn;
            row.rightArrow.Visibility = file == null ? ViewStates.Visible : ViewStates.Invisible;
            // An unselected file keeps its type icon, chosen from its name, and skips the glyph
            // and colour below.
            if (file != null && !row.isSelected)
            {
                FileUtilities.SetTextAndColorForFileIcon(myContext, file.Name, row.tvLeftIcon);
                return;
            }
            // A selected row of any kind shows the check mark in the primary colour; otherwise
            // folders and sets each get their own glyph and colour.
            row.tvLeftIcon.Text = row.isSelected ? "\u2714" : folder != null ? "D" : "\ue03d";
            StylesManager.Instance.SetAppIconWithCustomColor_Subheadline(row.tvLeftIcon, row.isSelected ? Resource.Color.appPrimaryColor : folder != null ? Resource.Color.FabOptionsAddFolder : Resource.Color.FabOptionsAddSet);
        }
    }

    /// <summary>
    /// For a level that holds all three kinds of rows.
    /// </summary>
    public class PlanRoom_SetsAndFoldersAndFilesAdapter : PlanRoomAdapter
    {
        public PlanRoom_SetsAndFoldersAndFilesAdapter(Activity context, List<PlanRoomFoldersOrSubfolder> folders, List<PlanRoomSetsOrSubset> sets, List<PlanRoomFiles> files)
            : base(context, folders, sets, files) { }

        public void GetFolderOrFileSelected(int position, out PlanRoomFoldersOrSubfolder folder, out PlanRoomFiles file)
        {
            GetItem(position, out folder, out _, out file);
        }

        public void GetSetOrFolderSelected(int position, out PlanRoomSetsOrSubset set, out PlanRoomFoldersOrSubfolder folder)
        {
            GetItem(position, out folder, out set, out _);
        }
    }

    /// <summary>
    /// For a level without sets: rows are the subfolders, then the files.
    /// </summary>
    public class PlanRoom_SubFoldersAndFilesAdapter : PlanRoomAdapter
    {
        public PlanRoom_SubFoldersAndFilesAdapter(Activity context, List<PlanRoomFoldersOrSubfolder> folders, List<PlanRoomFiles> files)
            : base(context, folders, null, files) { }

        public void GetPlanRoomItemSelected(int position, out PlanRoomFoldersOrSubfolder folder, out PlanRoomFiles file)
        {
            GetItem(position, out folder, out _, out file);
        }
    }

    /// <summary>
    /// For a level without folders: rows are the sets, then the files.
    /// </summary>
    public class PlanRoom_SubSetsAndFileAdapter : PlanRoomAdapter
    {
        public PlanRoom_SubSetsAndFileAdapter(Activity context, List<PlanRoomSetsOrSubset> sets, List<PlanRoomFiles> files)
            : base(context, null, sets, files) { }
    }
}
