// Stand-in for the Android Support libraries (v4, v7, design), XamSvg, FastScroller and the Extensions.* anchors: headless, not the real thing.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;

    public class Fragment : Java.Lang.Object
    {
        internal View view;
        internal int ContainerId;
        internal bool Created;
        internal FragmentManager Manager, Children;
        // What its views with an id held when it went to the back stack: an EditText's text, a CheckBox's tick.
        internal Dictionary<int, object> ViewState;

        public FragmentActivity Activity { get; internal set; }

        public Bundle Arguments { get; set; }

        public Resources Resources => Activity.Resources;

        public FragmentManager ChildFragmentManager => Children ??= new FragmentManager(Activity, this);

        public LayoutInflater GetLayoutInflater(Bundle savedInstanceState) => Activity.LayoutInflater;

        public virtual void OnAttach(Context context) { }

        public virtual void OnCreate(Bundle savedInstanceState) { }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }

        public virtual void OnActivityCreated(Bundle savedInstanceState) { }

        public virtual void OnStart() { }

        public virtual void OnResume() { }

        public virtual void OnDestroy() { }
    }

    // Shown with a dialog whose content is the fragment's view; dismissing the dialog removes the fragment.
    public class DialogFragment : Fragment
    {
        Android.App.AlertDialog dialog;

        /// <summary>
        /// The tag is ignored, whereas Android records it so FindFragmentByTag can find the
        /// fragment.
        /// </summary>
        public void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(0, this).Commit();

        public void Dismiss() => dialog?.Dismiss();

        internal void Open()
        {
            dialog = new Android.App.AlertDialog(Activity);
            if (view != null)
            {
                dialog.SetView(view);
            }
            dialog.Gone = () => Manager.Detach(this, true);
            dialog.Show();
        }

        internal void Close()
        {
            var d = dialog;
            dialog = null;
            d?.Dismiss();
        }
    }

    public class FragmentActivity : Android.App.Activity
    {
        public FragmentActivity()
        {
            SupportFragmentManager = new FragmentManager(this, null);
        }

        public FragmentManager SupportFragmentManager { get; }
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly FragmentActivity activity;
        readonly Fragment parent;
        readonly List<Fragment> added = new List<Fragment>();
        readonly List<FragmentTransaction> pending = new List<FragmentTransaction>(), stack = new List<FragmentTransaction>();

        internal FragmentManager(FragmentActivity activity, Fragment parent)
        {
            this.activity = activity;
            this.parent = parent;
        }

        public int BackStackEntryCount => stack.Count;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public bool ExecutePendingTransactions()
        {
            bool any = pending.Count > 0;
            while (pending.Count > 0)
            {
                var t = pending[0];
                pending.RemoveAt(0);
                Run(t);
            }
            return any;
        }

        internal void Commit(FragmentTransaction t, bool now)
        {
            if (now)
            {
                Run(t);
                return;
            }
            pending.Add(t);
            AndroidHost.Enqueue(() => ExecutePendingTransactions());
        }

        void Run(FragmentTransaction t)
        {
            foreach (var op in t.Ops)
            {
                if (op.Kind != 'a')
                {
                    op.Removed = added.Where(f => op.Kind == 'r' ? f.ContainerId == op.Container && f != op.Fragment : f == op.Fragment).ToList();
                    op.Removed.ForEach(f => Detach(f, !t.BackStack));
                }
                if (op.Kind != 'd')
                {
                    Attach(op.Fragment, op.Container);
                }
            }
            if (t.BackStack)
            {
                stack.Add(t);
            }
        }

        // Pops the last back stack entry, reversing its operations.
        internal bool Pop()
        {
            ExecutePendingTransactions();
            if (stack.Count == 0)
            {
                return false;
            }
            var t = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            foreach (var op in Enumerable.Reverse(t.Ops))
            {
                if (op.Kind != 'd')
                {
                    Detach(op.Fragment, true);
                }
                op.Removed?.ForEach(f => Attach(f, f.ContainerId));
            }
            return true;
        }

        void Attach(Fragment f, int containerId)
        {
            var container = containerId == 0 ? null : (parent != null ? parent.view : activity.Content)?.FindViewById(containerId) as ViewGroup
                ?? throw new InvalidOperationException($"No view found for id {AndroidHost.IdName(containerId) ?? containerId.ToString()} for fragment {f.GetType().Name}");
            Attach(f, container, containerId);
        }

        internal void Attach(Fragment f, ViewGroup container, int containerId)
        {
            if (added.Contains(f))
            {
                return;
            }
            added.Add(f);
            f.Activity = activity;
            f.Manager = this;
            f.ContainerId = containerId;
            if (!f.Created)
            {
                f.Created = true;
                f.OnAttach(activity);
                f.OnCreate(null);
            }
            f.view = f.OnCreateView(activity.LayoutInflater, container, null);
            if (f.view != null && container != null && f.view.Parent == null)
            {
                container.AddView(f.view);
            }
            if (f.view != null)
            {
                f.OnViewCreated(f.view, null);
            }
            f.OnActivityCreated(null);
            foreach (var state in f.ViewState ?? new Dictionary<int, object>())
            {
                switch (f.view?.FindViewById(state.Key))
                {
                    case EditText edit:
                        edit.Text = (string)state.Value;
                        break;
                    case CheckBox box:
                        box.Checked = (bool)state.Value;
                        break;
                }
            }
            f.ViewState = null;
            f.OnStart();
            f.OnResume();
            (f as DialogFragment)?.Open();
        }

        internal void Detach(Fragment f, bool destroy)
        {
            if (!added.Remove(f))
            {
                return;
            }
            f.Children?.DestroyAll();
            if (!destroy)
            {
                SaveViewState(f.view, f.ViewState = new Dictionary<int, object>());
            }
            (f.view?.Parent as ViewGroup)?.RemoveView(f.view);
            f.view = null;
            (f as DialogFragment)?.Close();
            if (destroy)
            {
                f.Created = false;
                f.OnDestroy();
            }
        }

        static void SaveViewState(View view, Dictionary<int, object> state)
        {
            switch (view)
            {
                case EditText edit when edit.Id != 0 && edit.SaveEnabled:
                    state[edit.Id] = edit.Text;
                    break;
                case CheckBox box when box.Id != 0 && box.SaveEnabled:
                    state[box.Id] = box.Checked;
                    break;
                case ViewGroup group:
                    group.Children.ForEach(child => SaveViewState(child, state));
                    break;
            }
        }

        internal void Resume() => added.ToList().ForEach(f =>
        {
            f.OnResume();
            f.Children?.Resume();
        });

        internal void DestroyAll() => added.ToList().ForEach(f => Detach(f, true));
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        internal readonly List<Op> Ops = new List<Op>();
        internal bool BackStack;

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        FragmentTransaction Do(char kind, int container, Fragment fragment)
        {
            Ops.Add(new Op { Kind = kind, Container = container, Fragment = fragment });
            return this;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Do('a', containerViewId, fragment);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Do('r', containerViewId, fragment);

        public FragmentTransaction Remove(Fragment fragment) => Do('d', fragment.ContainerId, fragment);

        /// <summary>
        /// The name is dropped. On Android it is kept with the back stack entry.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name)
        {
            BackStack = true;
            return this;
        }

        public int Commit()
        {
            manager.Commit(this, false);
            // Always -1 here, even after AddToBackStack. Android then returns the back stack
            // entry's id.
            return -1;
        }

        public void CommitNow() => manager.Commit(this, true);

        internal sealed class Op
        {
            internal char Kind;
            internal int Container;
            internal Fragment Fragment;
            internal List<Fragment> Removed;
        }
    }

    // Pages are the current one and its neighbours, as with the default offscreen limit of 1; visited pages stay.
    public abstract class FragmentPagerAdapter : V4.View.PagerAdapter
    {
        readonly FragmentManager manager;
        readonly Dictionary<int, Fragment> pages = new Dictionary<int, Fragment>();

        public FragmentPagerAdapter(FragmentManager fm)
        {
            manager = fm;
        }

        public abstract Fragment GetItem(int position);

        internal override void Populate(V4.View.ViewPager pager, bool changed)
        {
            foreach (var page in pages.Where(p => changed && GetItemPosition(p.Value) == -2).ToList())
            {
                pages.Remove(page.Key);
                manager.Detach(page.Value, true);
            }
            for (int i = Math.Max(0, pager.CurrentItem - 1); i <= Math.Min(Count - 1, pager.CurrentItem + 1); i++)
            {
                if (!pages.ContainsKey(i) && GetItem(i) is Fragment f)
                {
                    pages[i] = f;
                    manager.Attach(f, pager, pager.Id);
                }
            }
        }

        internal override View Page(int position) => pages.TryGetValue(position, out var f) ? f.view : null;
    }

    public abstract class FragmentStatePagerAdapter : FragmentPagerAdapter
    {
        public FragmentStatePagerAdapter(FragmentManager fm) : base(fm) { }
    }

    public class NotificationCompat : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            string title, text;

            public Builder(Context context) { }

            public Builder SetContentTitle(string title)
            {
                this.title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                this.text = text;
                return this;
            }

            /// <summary>
            /// These four setters return the builder without keeping their argument, so Build
            /// carries only the title and text. Android's builder puts them into the notification.
            /// </summary>
            public Builder SetAutoCancel(bool autoCancel) => this;

            public Builder SetProgress(int max, int progress, bool indeterminate) => this;

            public Builder SetSmallIcon(int icon) => this;

            public Builder SetContentIntent(PendingIntent intent) => this;

            public Notification Build() => new Notification { Title = title, Text = text };
        }
    }
}

namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        /// <summary>
        /// Returns an empty Drawable for any id. Android loads the resource and throws
        /// Resources.NotFoundException for an unknown one.
        /// </summary>
        public static Drawable GetDrawable(Context context, int id) => new Drawable();
    }
}

namespace Android.Support.V4.View
{
    using View = Android.Views.View;

    public sealed class GravityCompat : Java.Lang.Object
    {
        public const int Start = 8388611;
    }

    public sealed class MenuItemCompat : Java.Lang.Object
    {
        public static View GetActionView(IMenuItem item) => item.ActionView;

        public static IMenuItem SetOnActionExpandListener(IMenuItem item, IOnActionExpandListener listener)
        {
            ((MenuItem)item).Listener = listener;
            return item;
        }

        public interface IOnActionExpandListener : IJavaObject
        {
            bool OnMenuItemActionCollapse(IMenuItem item);
            bool OnMenuItemActionExpand(IMenuItem item);
        }
    }

    public abstract class PagerAdapter : Java.Lang.Object
    {
        internal ViewPager Pager;

        public abstract int Count { get; }

        public virtual int GetItemPosition(Java.Lang.Object @object) => -1;

        public void NotifyDataSetChanged() => AndroidHost.Post(() => Pager?.Populate(true));

        internal abstract void Populate(ViewPager pager, bool changed);

        internal abstract View Page(int position);
    }

    // Pages are built on the next turn of the UI queue, as a layout pass would.
    public class ViewPager : ViewGroup
    {
        readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();
        PagerAdapter adapter;
        int current;

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                adapter.Pager = this;
                current = 0;
                AndroidHost.Enqueue(() => Populate(false));
            }
        }

        public int CurrentItem
        {
            get => current;
            set
            {
                if (value != current)
                {
                    current = value;
                    Populate(false);
                    // Only OnPageSelected is called here. Android's ViewPager also sends
                    // OnPageScrolled and OnPageScrollStateChanged while it scrolls.
                    listeners.ToList().ForEach(l => l.OnPageSelected(value));
                }
            }
        }

        internal View CurrentPage => adapter?.Page(current);

        public void AddOnPageChangeListener(IOnPageChangeListener listener) => listeners.Add(listener);

        public void RemoveOnPageChangeListener(IOnPageChangeListener listener) => listeners.Remove(listener);

        internal void Populate(bool changed)
        {
            current = Math.Max(0, Math.Min(current, (adapter?.Count ?? 1) - 1));
            adapter?.Populate(this, changed);
        }

        public interface IOnPageChangeListener : IJavaObject
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }
    }
}

namespace Android.Support.V4.Widget
{
    using View = Android.Views.View;

    // The first child is the content; the others, the drawer, show while it is open.
    public class DrawerLayout : ViewGroup
    {
        public const int LockModeLockedClosed = 1;

        IDrawerListener listener;

        internal bool Open { get; private set; }

        /// <summary>
        /// The gravity is ignored and the second child is reported as the drawer. Android looks for
        /// a drawer with that gravity and throws if there is none.
        /// </summary>
        public void OpenDrawer(int gravity)
        {
            if (!Open)
            {
                Open = true;
                listener?.OnDrawerOpened(GetChildAt(1));
            }
        }

        public void CloseDrawer(int gravity)
        {
            if (Open)
            {
                Open = false;
                listener?.OnDrawerClosed(GetChildAt(1));
            }
        }

        /// <summary>
        /// Ignored here. On Android a locked drawer cannot be opened or closed by the user's swipe.
        /// </summary>
        public void SetDrawerLockMode(int lockMode) { }

        public void SetDrawerListener(IDrawerListener listener) => this.listener = listener;

        public interface IDrawerListener : IJavaObject
        {
            void OnDrawerClosed(View drawerView);
            void OnDrawerOpened(View drawerView);
            void OnDrawerSlide(View drawerView, float slideOffset);
        }
    }

    public class SwipeRefreshLayout : ViewGroup
    {
        bool refreshing;

        public bool Refreshing
        {
            get => refreshing;
            set
            {
                refreshing = value;
                lock (AndroidHost.Refreshing)
                {
                    if (value)
                    {
                        AndroidHost.Refreshing.Add(this);
                    }
                    else
                    {
                        AndroidHost.Refreshing.Remove(this);
                    }
                }
            }
        }

        public event EventHandler Refresh;

        /// <summary>
        /// Ignored. Android uses these colours for the refresh spinner.
        /// </summary>
        public void SetColorSchemeColors(params int[] colors) { }

        // The user's pull to refresh.
        internal void Pull()
        {
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : V4.App.FragmentActivity { }

    public class AppCompatDialog : Dialog
    {
        internal AppCompatDialog(Context context) : base(context) { }
    }

    public class AlertDialog : AppCompatDialog
    {
        internal AlertDialog(Context context) : base(context) { }
    }

    public class AppCompatDialogFragment : V4.App.DialogFragment { }

    public class ActionBarDrawerToggle : Java.Lang.Object, V4.Widget.DrawerLayout.IDrawerListener
    {
        /// <summary>
        /// The constructor keeps none of its arguments and the listener methods do nothing.
        /// Android's toggle drives the toolbar's navigation icon as the drawer opens and closes.
        /// </summary>
        public ActionBarDrawerToggle(Activity activity, V4.Widget.DrawerLayout drawerLayout, V7.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes) { }

        public virtual void OnDrawerClosed(View drawerView) { }

        public virtual void OnDrawerOpened(View drawerView) { }

        public virtual void OnDrawerSlide(View drawerView, float slideOffset) { }
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup { }

    public class SearchView : LinearLayout
    {
        internal readonly EditText Edit;

        internal SearchView()
        {
            Edit = Android.Widget.SearchView.Build(this);
            Edit.AfterTextChanged += (s, e) => QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(Edit.Text));
        }

        public string QueryHint
        {
            get => Edit.Hint;
            set => Edit.Hint = value;
        }

        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;

        public class QueryTextChangeEventArgs : EventArgs
        {
            internal QueryTextChangeEventArgs(string newText)
            {
                NewText = newText;
            }

            public string NewText { get; }
        }
    }

    // Binding runs on the next turn of the UI queue, as a layout pass would, for every item; the holders are kept.
    public class RecyclerView : ViewGroup
    {
        internal readonly List<ViewHolder> Holders = new List<ViewHolder>();
        Adapter adapter;

        public bool NestedScrollingEnabled { get; set; }

        public void SetAdapter(Adapter adapter)
        {
            if (adapter != this.adapter)
            {
                Holders.Clear();
            }
            this.adapter?.Views.Remove(this);
            this.adapter = adapter;
            adapter?.Views.Add(this);
            AndroidHost.Enqueue(() => Bind(-1));
        }

        public Adapter GetAdapter() => adapter;

        public void SetLayoutManager(LayoutManager layout) => layout.Owner = this;

        /// <summary>
        /// Ignored, so no decoration is drawn and no item offsets are applied, unlike Android.
        /// </summary>
        public void AddItemDecoration(ItemDecoration decor) { }

        public ViewHolder FindViewHolderForAdapterPosition(int position) => position >= 0 && position < Holders.Count ? Holders[position] : null;

        internal void Bind(int only)
        {
            if (only >= 0 && only < Holders.Count && adapter != null)
            {
                adapter.OnBindViewHolder(Holders[only], only);
                return;
            }
            var old = Holders.ToList();
            Holders.Clear();
            RemoveAllViews();
            for (int i = 0; i < (adapter?.ItemCount ?? 0); i++)
            {
                int type = adapter.GetItemViewType(i);
                var holder = i < old.Count && old[i].ItemViewType == type ? old[i] : adapter.OnCreateViewHolder(this, type);
                holder.ItemViewType = type;
                holder.Position = i;
                Holders.Add(holder);
                AddView(holder.ItemView);
                adapter.OnBindViewHolder(holder, i);
            }
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Views = new List<RecyclerView>();

            public abstract int ItemCount { get; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual int GetItemViewType(int position) => 0;

            public virtual long GetItemId(int position) => -1;

            public void NotifyDataSetChanged() => Views.ToList().ForEach(v => AndroidHost.Enqueue(() => v.Bind(-1)));

            public void NotifyItemChanged(int position) => Views.ToList().ForEach(v => AndroidHost.Enqueue(() => v.Bind(position)));
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            public ViewHolder(View itemView)
            {
                ItemView = itemView;
            }

            public View ItemView { get; set; }

            public int Position { get; internal set; }

            public int ItemViewType { get; internal set; }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView Owner;
        }

        public abstract class ItemDecoration : Java.Lang.Object { }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState) { }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context) { }

        public View FindViewByPosition(int position) => Owner?.FindViewHolderForAdapterPosition(position)?.ItemView;
    }
}

namespace Android.Support.Design.Widget
{
    public class CoordinatorLayout : ViewGroup
    {
        internal override ViewGroup.LayoutParams NewParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            public Behavior Behavior { get; set; }

            public int AnchorId { get; set; }
        }

        public abstract class Behavior : Java.Lang.Object { }
    }

    public class FloatingActionButton : ImageButton
    {
        /// <summary>
        /// Visibility changes at once here. Android's button animates as it shows and hides.
        /// </summary>
        public void Show() => Visibility = ViewStates.Visible;

        public void Hide() => Visibility = ViewStates.Gone;
    }

    // Pager tabs: linking a ViewPager makes one tab per page, with no text until the app sets it; the device selects page n.
    public class TabLayout : ViewGroup
    {
        internal V4.View.ViewPager Pager;
        internal readonly List<Tab> Tabs = new List<Tab>();

        public void SetupWithViewPager(V4.View.ViewPager viewPager)
        {
            Pager = viewPager;
            Tabs.Clear();
            Tabs.AddRange(Enumerable.Range(0, viewPager.Adapter?.Count ?? 0).Select(_ => new Tab()));
        }

        public Tab GetTabAt(int index) => index >= 0 && index < Tabs.Count ? Tabs[index] : null;

        public sealed class Tab : Java.Lang.Object
        {
            internal string Text;

            public Tab SetText(string text)
            {
                Text = text;
                return this;
            }
        }
    }

    public class BottomSheetDialogFragment : V7.App.AppCompatDialogFragment { }

    public sealed class Snackbar : Java.Lang.Object
    {
        public const int LengthShort = -1;
        public const int LengthLong = 0;

        internal string Text, ActionText;
        internal Action<View> Action;

        Snackbar() { }

        public View View { get; } = new View();

        /// <summary>
        /// The duration is ignored and only a null view throws. Android throws this when it finds
        /// no CoordinatorLayout or window content view among the view's ancestors.
        /// </summary>
        public static Snackbar Make(View view, string text, int duration) => view != null ? new Snackbar { Text = text } : throw new ArgumentException("No suitable parent found from the given view. Please provide a valid view.");

        public Snackbar SetAction(string text, Action<View> clickHandler)
        {
            ActionText = text;
            Action = clickHandler;
            return this;
        }

        /// <summary>
        /// Ignored. Android sets the action button's text colour.
        /// </summary>
        public Snackbar SetActionTextColor(int color) => this;

        public void Show() => AndroidHost.Add(AndroidHost.Snackbars, this);
    }
}

namespace Android.Support.Design.Internal
{
    public class BottomNavigationMenuView : ViewGroup { }
}

namespace Android.Animation
{
    public class ValueAnimator : Java.Lang.Object { }
}

namespace Android.Locations
{
    public class Geocoder : Java.Lang.Object { }
}

namespace XamSvg
{
    public static class SvgFactory
    {
        public static Bitmap GetBitmap(Resources resources, int svgRawResourceId, int width, int height, Shared.Cross.ISvgColorMapper colorMapper = null, Shared.Cross.SvgFillMode fillMode = Shared.Cross.SvgFillMode.Fit) => new Bitmap();
    }
}

namespace XamSvg.Shared.Cross
{
    public enum SvgFillMode
    {
        Fit,
        MaintainRatio,
        SpecifiedColor
    }

    public struct CxColor
    {
        public CxColor(byte r, byte g, byte b, byte a) { }
    }

    public interface ISvgColorMapper
    {
        CxColor MapColor(CxColor color);
    }
}

namespace renrorio.droid
{
    public class FastScroller : LinearLayout
    {
        public void SetRecyclerView(Android.Support.V7.Widget.RecyclerView recyclerView) { }
    }
}

namespace Extensions.SlidingUpPanel
{
    public class SlidingUpPanelLayout : Android.Views.ViewGroup { }
}

namespace Extensions.FractionLayout
{
    public class FractionLinearLayout : Android.Widget.LinearLayout { }
}
