// Stand-in for Mono.Android's Android.Widget and Android.Webkit: headless widgets that keep their state and raise the app's events, not the real thing.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public enum ChoiceMode
    {
        Multiple = 2
    }

    public class Toast : Java.Lang.Object
    {
        string text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };

        /// <summary>
        /// Show adds the text to AndroidHost.Toasts instead of displaying it, and MakeText ignores
        /// the context and duration.
        /// </summary>
        public void Show() => AndroidHost.Add(AndroidHost.Toasts, text);
    }

    public class TextView : View
    {
        internal string text = "";

        internal TextView() { }

        public TextView(Context context) : base(context) { }

        public string Text
        {
            get => text;
            set
            {
                text = value ?? "";
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(new CharSequence(text)));
            }
        }

        public string Hint { get; set; }

        public IMovementMethod MovementMethod { get; set; }

        public GravityFlags Gravity { get; set; }

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public void SetText(string text, BufferType type) => Text = text;

        /// <summary>
        /// SetTextSize, SetTextColor and SetHintTextColor do nothing in this stub, whereas
        /// Android's apply the size and colors.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size) { }

        public int Length() => text.Length;

        public void SetTextColor(Color color) { }

        public void SetHintTextColor(Color color) { }

        public enum BufferType
        {
            Normal = 0
        }
    }

    public class EditText : TextView
    {
        /// <summary>
        /// No selection or cursor is kept, since both methods have empty bodies, where Android
        /// moves the cursor or selects the text.
        /// </summary>
        public void SetSelection(int index) { }

        public void SelectAll() { }
    }

    public class Button : TextView
    {
        internal Button()
        {
            Clickable = true;
        }
    }

    public abstract class CompoundButton : Button
    {
        internal bool @checked;

        public bool Checked
        {
            get => @checked;
            set
            {
                if (value != @checked)
                {
                    @checked = value;
                    CheckedChange?.Invoke(this, new CheckedChangeEventArgs());
                }
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public override bool PerformClick()
        {
            Checked = !Checked;
            base.PerformClick();
            // This always returns true here, while Android's CompoundButton returns what the base
            // PerformClick gives, which is false when no click listener is set.
            return true;
        }

        public class CheckedChangeEventArgs : EventArgs { }
    }

    public class CheckBox : CompoundButton { }

    public class ImageView : View
    {
        /// <summary>
        /// Both setters ignore the image in this stub.
        /// </summary>
        public void SetImageBitmap(Bitmap bm) { }

        public void SetImageDrawable(Drawable drawable) { }
    }

    public class ImageButton : ImageView { }

    public class FrameLayout : ViewGroup { }

    public class ScrollView : FrameLayout { }

    public class AbsoluteLayout : ViewGroup { }

    public class Toolbar : ViewGroup { }

    public class LinearLayout : ViewGroup
    {
        internal override ViewGroup.LayoutParams NewParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class TableLayout : LinearLayout { }

    public class RelativeLayout : ViewGroup
    {
        internal override ViewGroup.LayoutParams NewParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    // The framework's and appcompat's search_view tree: search_bar > [badge, button, edit_frame > [mag_icon, plate > [src_text, close_btn]]].
    public class SearchView : LinearLayout
    {
        internal readonly EditText Edit;

        internal SearchView()
        {
            Edit = Build(this);
            Edit.AfterTextChanged += (s, e) => QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(Edit.Text));
        }

        public bool Iconified { get; set; }

        public bool SubmitButtonEnabled { get; set; }

        public string QueryHint
        {
            get => Edit.Hint;
            set => Edit.Hint = value;
        }

        public string Query => Edit.Text;

        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;

        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;

        public void SetQueryHint(string hint) => QueryHint = hint;

        public void SetIconifiedByDefault(bool iconified) => Iconified = iconified;

        public void SetQuery(string query, bool submit)
        {
            Edit.Text = query;
            if (submit && !string.IsNullOrWhiteSpace(query))
            {
                QueryTextSubmit?.Invoke(this, new QueryTextSubmitEventArgs(query));
            }
        }

        internal static EditText Build(LinearLayout searchView)
        {
            LinearLayout bar = new LinearLayout(), frame = new LinearLayout(), plate = new LinearLayout();
            var edit = new EditText { Id = AndroidHost.FrameworkId("search_src_text") };
            searchView.AddView(bar);
            bar.AddView(new TextView());
            bar.AddView(new ImageView());
            bar.AddView(frame);
            frame.AddView(new ImageView { Id = AndroidHost.FrameworkId("search_mag_icon") });
            frame.AddView(plate);
            plate.AddView(edit);
            plate.AddView(new ImageView { Id = AndroidHost.FrameworkId("search_close_btn") });
            return edit;
        }

        public class QueryTextChangeEventArgs : EventArgs
        {
            internal QueryTextChangeEventArgs(string newText)
            {
                NewText = newText;
            }

            public string NewText { get; }
        }

        public class QueryTextSubmitEventArgs : EventArgs
        {
            internal QueryTextSubmitEventArgs(string query)
            {
                Query = query;
            }

            public string Query { get; }

            public bool Handled { get; set; }
        }
    }

    public interface IAdapter : IJavaObject
    {
        int Count { get; }
        bool HasStableIds { get; }
        bool IsEmpty { get; }
        int ViewTypeCount { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        int GetItemViewType(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        void RegisterDataSetObserver(DataSetObserver observer);
        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public interface IListAdapter : IAdapter
    {
        bool AreAllItemsEnabled();
        bool IsEnabled(int position);
    }

    public interface ISpinnerAdapter : IAdapter { }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        public abstract int Count { get; }

        public bool HasStableIds => false;

        public bool IsEmpty => Count == 0;

        public int ViewTypeCount => 1;

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public int GetItemViewType(int position) => 0;

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        /// <summary>
        /// Observers are dropped and there is no NotifyDataSetChanged, so lists never re-render
        /// when the data changes. Android's BaseAdapter keeps its observers and notifies them.
        /// </summary>
        public void RegisterDataSetObserver(DataSetObserver observer) { }

        public void UnregisterDataSetObserver(DataSetObserver observer) { }

        public bool AreAllItemsEnabled() => true;

        public bool IsEnabled(int position) => true;
    }

    public abstract class ArrayAdapter : BaseAdapter { }

    // Each row is the given layout, a TextView, showing the item's ToString().
    public class ArrayAdapter<T> : ArrayAdapter
    {
        readonly Context context;
        readonly int resource;
        readonly IList<T> objects;

        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
        {
            this.context = context;
            resource = textViewResourceId;
            this.objects = objects;
        }

        public override int Count => objects.Count;

        public override Java.Lang.Object GetItem(int position) => new Java.Lang.Object(objects[position]);

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var row = (TextView)LayoutInflater.From(context).Inflate(resource, parent, false);
            row.Text = objects[position]?.ToString();
            return row;
        }
    }

    // Rows are built on the next turn of the UI queue, as a layout pass would, and kept as the list's children.
    public abstract class AdapterView : ViewGroup
    {
        internal IAdapter adapter;

        public int Count => adapter?.Count ?? 0;

        public event EventHandler<ItemClickEventArgs> ItemClick;

        internal void SetAdapter(IAdapter value)
        {
            adapter = value;
            AndroidHost.Enqueue(Render);
        }

        internal void Render()
        {
            RemoveAllViews();
            for (int i = 0; i < Count; i++)
            {
                var row = adapter.GetView(i, null, this);
                (row.Parent as ViewGroup)?.RemoveView(row);
                AddView(row);
            }
        }

        internal void PerformItemClick(int position) => ItemClick?.Invoke(this, new ItemClickEventArgs(position));

        public class ItemClickEventArgs : EventArgs
        {
            internal ItemClickEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public class ItemLongClickEventArgs : EventArgs { }
    }

    public abstract class AdapterView<T> : AdapterView where T : IAdapter { }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        internal readonly HashSet<int> CheckedItems = new HashSet<int>();

        public ChoiceMode ChoiceMode { get; set; }

        public void SetItemChecked(int position, bool value)
        {
            // Positions are recorded whatever the ChoiceMode, where Android ignores the call when
            // the choice mode is none.
            if (value)
            {
                CheckedItems.Add(position);
            }
            else
            {
                CheckedItems.Remove(position);
            }
        }
    }

    public class ListView : AbsListView
    {
        public IListAdapter Adapter
        {
            get => (IListAdapter)adapter;
            set => SetAdapter(value);
        }

        public Drawable Divider { get; set; }

        /// <summary>
        /// This is fixed at 0 here, where Android gives the divider's height.
        /// </summary>
        public int DividerHeight => 0;
    }

    public class ExpandableListView : ListView { }

    // Shown as a dialog holding a ListView of the adapter's rows.
    public class ListPopupWindow : Java.Lang.Object
    {
        readonly AlertDialog dialog;
        readonly ListView list = new ListView();

        public ListPopupWindow(Context context)
        {
            dialog = new AlertDialog(context);
            dialog.SetView(list.At(context, AndroidHost.FrameworkId("list")));
        }

        /// <summary>
        /// The anchor, width and offsets are only stored and the dialog ignores them, unlike
        /// Android, which positions the popup by them.
        /// </summary>
        public View AnchorView { get; set; }

        public int Width { get; set; }

        public int HorizontalOffset { get; set; }

        public int VerticalOffset { get; set; }

        public void SetAdapter(IListAdapter adapter) => list.Adapter = adapter;

        public void Show() => dialog.Show();

        public void Dismiss() => dialog.Dismiss();
    }
}

namespace Android.Webkit
{
    public class MimeTypeMap : Java.Lang.Object
    {
        static readonly Dictionary<string, string> types = new Dictionary<string, string>
        {
            ["jpg"] = "image/jpeg", ["jpeg"] = "image/jpeg", ["png"] = "image/png", ["gif"] = "image/gif", ["tif"] = "image/tiff", ["tiff"] = "image/tiff",
            ["pdf"] = "application/pdf", ["zip"] = "application/zip", ["txt"] = "text/plain", ["doc"] = "application/msword", ["xls"] = "application/vnd.ms-excel",
            ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            ["xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"
        };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        public static string GetFileExtensionFromUrl(string url)
        {
            // A null url throws here, where Android returns an empty string for null or empty
            // input.
            var name = url.Split('?', '#')[0];
            name = name.Substring(name.LastIndexOf('/') + 1);
            return name.Contains('.') && Regex.IsMatch(name, @"^[a-zA-Z_0-9.\-()%]+$") ? name.Substring(name.LastIndexOf('.') + 1) : "";
        }

        /// <summary>
        /// Only the extensions in the table map to a type and all others give null, where Android
        /// knows many more. A null extension throws here, since the dictionary lookup rejects a
        /// null key.
        /// </summary>
        public string GetMimeTypeFromExtension(string extension) => types.TryGetValue(extension, out var t) ? t : null;
    }

    public class WebView : Widget.AbsoluteLayout
    {
        internal string Html;

        /// <summary>
        /// Only the data is kept, in Html. Nothing is rendered, and the base URL, MIME type,
        /// encoding and history URL are ignored.
        /// </summary>
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) => Html = data;
    }
}
