/*
 * Holds the list adapters for the company, location, contact, code and certification screens.
 * SectionedListAdapter flattens a dictionary of sections into one list of positions with title
 * rows, creates and binds the matching view holders, and raises tap and long-tap events.
 * Subclasses supply Bind, and those that keep a selection also supply IsSelected and SetSelected,
 * backed by a flag on the item itself. TextListAdapter serves plain one-line lists, and its
 * subclasses supply only the text and the key of each item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using TalriTix.Core;

namespace TalriTix.Droid
{
    /// <summary>
    /// A list in sections: each key of the dictionary is a title row followed by its items (an empty key shows no title);
    /// item rows can be tapped, held and selected.
    /// </summary>
    public abstract class SectionedListAdapter<T> : BaseRecyclerAdapter where T : class
    {
        public readonly Activity myActivity;
        /// <summary>
        /// Holds the section key of each position, title rows included. It is filled in step with
        /// rows, so both lists always have the same length.
        /// </summary>
        readonly List<string> sections = new List<string>();
        /// <summary>
        /// Holds the item at each position, or null where the position is a section title.
        /// </summary>
        readonly List<T> rows = new List<T>();

        /// <summary>
        /// Both events carry the flat position of the row that was tapped.
        /// </summary>
        public event EventHandler<int> ItemClick, ItemLongClick;

        /// <summary>
        /// Sections are laid out in the dictionary's enumeration order. For example, {"A": [a1,
        /// a2], "B": [b1]} gives sections A, A, A, B, B and rows null, a1, a2, null, b1, which is
        /// five positions.
        /// </summary>
        protected SectionedListAdapter(Activity activity, Dictionary<string, List<T>> items)
        {
            myActivity = activity;
            foreach (var section in items)
            {
                // An empty key adds no title row, but its items still record the empty key for the
                // bubble text.
                if (section.Key != string.Empty)
                {
                    sections.Add(section.Key);
                    rows.Add(null);
                }
                foreach (T item in section.Value)
                {
                    sections.Add(section.Key);
                    rows.Add(item);
                }
            }
        }

        public override int ItemCount
        {
            get { return rows.Count; }
        }

        public override int GetItemViewType(int position)
        {
            // 0 marks a title row and 1 an item row; OnCreateViewHolder chooses the holder type
            // from this value.
            return rows[position] == null ? 0 : 1;
        }

        public T GetItem(int position)
        {
            // Returns null at a title position.
            return rows[position];
        }

        public List<T> GetSelectedItems()
        {
            // Title rows are skipped. With the default IsSelected, the result is always empty.
            return rows.FindAll(item => item != null && IsSelected(item));
        }

        protected T Find(Predicate<T> match)
        {
            return rows.Find(item => item != null && match(item));
        }

        public void SetItemState(int position, bool selected)
        {
            // The base SetSelected does nothing, so unless a subclass stores the flag, this call
            // only redraws the row.
            SetSelected(rows[position], selected);
            NotifyItemChanged(position);
        }

        public override string GetTextToShowInBubble(int position)
        {
            // Title rows and item rows both return their section key, so the bubble shows the
            // section being scrolled through.
            return sections[position];
        }

        protected virtual bool IsSelected(T item)
        {
            return false;
        }

        protected virtual void SetSelected(T item, bool selected)
        {
        }

        /// <summary>
        /// Called once for each new item holder, so a subclass can attach extra click handlers here
        /// instead of on every bind.
        /// </summary>
        protected virtual void OnCreateItem(ViewHolderItem row)
        {
        }

        protected abstract void Bind(ViewHolderItem row, T item);

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == 0)
            {
                var title = new ViewHolderTitle(myActivity.LayoutInflater.Inflate(Resource.Layout.ViewHolderTitle, parent, false));
                StylesManager.Instance.Set01_Body2Menu(title.tvTitle);
                return title;
            }
            // The callbacks read the events only when a row is tapped, so handlers added after the
            // holder was created are still reached.
            var row = new ViewHolderItem(myActivity.LayoutInflater.Inflate(Resource.Layout.ViewHolderItem, parent, false),
                position => ItemClick?.Invoke(this, position), position => ItemLongClick?.Invoke(this, position));
            OnCreateItem(row);
            return row;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is ViewHolderTitle title)
            {
                title.tvTitle.Text = sections[position];
                return;
            }
            var row = (ViewHolderItem)holder;
            T item = rows[position];
            // The selection is stored on the holder and on the row view; the row view's flag
            // drives its selected look.
            row.isSelected = IsSelected(item);
            row.rowView.Selected = row.isSelected;
            Bind(row, item);
            // Applied after Bind, so the selection glyph replaces whatever left icon the subclass
            // set.
            if (row.isSelected)
            {
                row.tvLeftIcon.Text = "\u2714";
            }
        }
    }

    /// <summary>
    /// Company locations by initial: "Company (Location)"; a tap opens the location.
    /// </summary>
    public class CompanyLocationsAdapter : SectionedListAdapter<LocationForList>
    {
        public CompanyLocationsAdapter(Activity activity, Dictionary<string, List<LocationForList>> locations) : base(activity, locations)
        {
        }

        protected override void Bind(ViewHolderItem row, LocationForList item)
        {
            row.tvLeftIcon.Text = "p";
            // For example, company "A" and location "B" give "A (B)".
            row.tvItemName.Text = item.companyName + " (" + item.locationName + ")";
            row.tvItemInfo.Visibility = ViewStates.Gone;
        }
    }

    /// <summary>
    /// Contacts by initial: name and mobile; the phone icon calls, the mobile sends a text, the mail icon writes an e-mail.
    /// </summary>
    public class ContactsAdapter : SectionedListAdapter<Contact>
    {
        public event EventHandler<int> ItemClickFirst, ItemClickSecond, ItemClickThird;

        public ContactsAdapter(MasterActivity activity, Dictionary<string, List<Contact>> contacts) : base(activity, contacts)
        {
        }

        /// <summary>
        /// The selection lives on the Contact itself, so it survives rebinding and holder
        /// recycling.
        /// </summary>
        protected override bool IsSelected(Contact item)
        {
            return item.selected;
        }

        protected override void SetSelected(Contact item, bool selected)
        {
            item.selected = selected;
        }

        protected override void OnCreateItem(ViewHolderItem row)
        {
            // Each handler reads row.Position when clicked, not when created, because the holder
            // is reused for other positions.
            row.tvLeftIcon.Click += (sender, e) => ItemClickFirst?.Invoke(this, row.Position);
            row.tvItemInfo.Click += (sender, e) =>
            {
                // The info line holds the mobile number only when one exists (see Bind). Otherwise
                // it shows the title, and a tap raises nothing.
                if (!string.IsNullOrEmpty(GetItem(row.Position).mobile))
                {
                    ItemClickSecond?.Invoke(this, row.Position);
                }
            };
            row.rightArrow.Click += (sender, e) => ItemClickThird?.Invoke(this, row.Position);
        }

        protected override void Bind(ViewHolderItem row, Contact item)
        {
            row.tvLeftIcon.Text = "\uE06D";
            row.tvItemName.Text = item.GetFullName();
            // The mobile number, shown after a glyph, takes priority over the title.
            row.tvItemInfo.Text = string.IsNullOrEmpty(item.mobile) ? item.title : "\uE069 " + item.mobile;
            row.rightArrow.Text = "w";
        }
    }

    /// <summary>
    /// A location's trade codes by initial; codes can be selected for removal.
    /// </summary>
    public class CompanyCodesByIdAdapter : SectionedListAdapter<Code>
    {
        public CompanyCodesByIdAdapter(LocationDetailActivity activity, Dictionary<string, List<Code>> codes) : base(activity, codes)
        {
        }

        protected override bool IsSelected(Code item)
        {
            return item.selected;
        }

        protected override void SetSelected(Code item, bool selected)
        {
            item.selected = selected;
        }

        protected override void Bind(ViewHolderItem row, Code item)
        {
            // With no left icon and no arrow text, only the code name and its type show.
            row.tvLeftIcon.Text = string.Empty;
            row.tvItemName.Text = item.GetCodeName();
            row.tvItemInfo.Text = item.type;
            row.rightArrow.Text = string.Empty;
        }
    }

    /// <summary>
    /// The certifications a location holds: name, agency, number and expiration; the arrow shows when they can be edited.
    /// </summary>
    public class GetLocationCertificationsAdapter : SectionedListAdapter<LocationCertification>
    {
        readonly LocationInfo location;

        /// <summary>
        /// All certifications go into one section with an empty key, so no title rows appear.
        /// </summary>
        public GetLocationCertificationsAdapter(MasterActivity activity, List<LocationCertification> certifications, LocationInfo location)
            : base(activity, new Dictionary<string, List<LocationCertification>> { { string.Empty, certifications } })
        {
            // Bind uses this to hide the edit arrow for a public location.
            this.location = location;
        }

        protected override bool IsSelected(LocationCertification item)
        {
            return item.Selected;
        }

        protected override void SetSelected(LocationCertification item, bool selected)
        {
            item.Selected = selected;
        }

        protected override void Bind(ViewHolderItem row, LocationCertification item)
        {
            row.tvLeftIcon.Text = string.Empty;
            // An abbreviation "AB" with name "N" shows "AB (N)"; without an abbreviation, only the
            // name shows.
            row.tvItemName.Text = item.certification.abbreviation != null ? item.certification.abbreviation + " (" + item.certification.name + ")" : item.certification.name;
            // Empty parts are dropped before joining. Agency "X" with an empty number and no
            // expiration gives just "X"; with number "7" it gives "X · 7".
            row.tvItemInfo.Text = string.Join(" · ", new[] { item.Agency, item.Number, item.Expiration?.ToString("MM-dd-yyyy") }.Where(s => !string.IsNullOrEmpty(s)));
            row.rightArrow.Visibility = location.isPublic ? ViewStates.Gone : ViewStates.Visible;
        }
    }

    /// <summary>
    /// A one-line list (one TextView a row) of values, each with the numeric key its GetItemId gives.
    /// </summary>
    public class TextListAdapter<T> : BaseAdapter
    {
        readonly Activity myActivity;
        readonly List<T> items;
        /// <summary>
        /// text gives the displayed string, and key gives the string that GetItemId tries to parse.
        /// </summary>
        readonly Func<T, string> text;
        readonly Func<T, string> key;

        public TextListAdapter(Activity activity, List<T> items, Func<T, string> text, Func<T, string> key)
        {
            myActivity = activity;
            this.items = items;
            this.text = text;
            this.key = key;
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Returns the display text, not the item.
            return text(items[position]);
        }

        public override long GetItemId(int position)
        {
            // A key that parses as a whole number becomes the id, so "42" gives 42. Any other key,
            // including null, falls back to the position.
            return long.TryParse(key(items[position]), out long id) ? id : position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Reuses the recycled view when one is given. The layout's root must be a TextView for
            // the cast to succeed.
            var view = (TextView)(convertView ?? myActivity.LayoutInflater.Inflate(Resource.Layout.ItemTextView, parent, false));
            view.Text = text(items[position]);
            StylesManager.Instance.Set01_Subheadline(view);
            return view;
        }
    }

    /// <summary>
    /// Codes a location can add, for the multi-choice dialog.
    /// </summary>
    public class GetCodesListAdapter : TextListAdapter<Code>
    {
        /// <summary>
        /// Each code's key becomes its row id through GetItemId.
        /// </summary>
        public GetCodesListAdapter(LocationDetailActivity activity, List<Code> codes) : base(activity, codes, c => c.GetCodeName(), c => c.codeKey)
        {
        }
    }

    /// <summary>
    /// Companies whose name is like the one being added.
    /// </summary>
    public class GetCompanyListAdapter : TextListAdapter<CompanyForList>
    {
        public GetCompanyListAdapter(MasterActivity activity, List<CompanyForList> companies) : base(activity, companies, c => c.name, c => c.companyKey)
        {
        }
    }

    /// <summary>
    /// Internal offices a location can be shared with.
    /// </summary>
    public class GetSharedOfficeListAdapter : TextListAdapter<InternalOffice>
    {
        public GetSharedOfficeListAdapter(MasterActivity activity, List<InternalOffice> offices) : base(activity, offices, o => o.name, o => o.internalOfficeKey)
        {
        }
    }
}
