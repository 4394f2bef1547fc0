// Stand-in for Mono.Android's Android.Views, .Graphics and .Text: views that keep their state in memory, layouts read from the app's XML, not the real thing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Widget;
using Java.Lang;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum GravityFlags
    {
        Center = 17,
        Start = 8388611
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1
    }

    public enum Keycode
    {
        Enter = 66
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0
    }

    [Flags]
    public enum SoftInput
    {
        StateHidden = 2,
        AdjustResize = 16
    }

    public enum TextAlignment
    {
        Center = 4,
        ViewStart = 5
    }

    public interface IBinder : IJavaObject { }

    public interface IViewParent : IJavaObject { }

    public interface IMenu : IJavaObject
    {
        IMenuItem FindItem(int id);
    }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        View ActionView { get; }
        bool IsActionViewExpanded { get; }
        bool CollapseActionView();
        IMenuItem SetVisible(bool show);
        IMenuItem SetTitle(string title);
    }

    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();

        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
    }

    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        internal string Title;
        internal bool Visible = true, Expanded;
        internal MenuItemCompat.IOnActionExpandListener Listener;

        public int ItemId { get; internal set; }

        public View ActionView { get; internal set; }

        public bool IsActionViewExpanded => Expanded;

        // As on Android, a collapsed search view's query is cleared, and its listener told.
        public bool CollapseActionView()
        {
            if (!Expanded || Listener?.OnMenuItemActionCollapse(this) == false)
            {
                return false;
            }
            Expanded = false;
            if (ActionView is Android.Support.V7.Widget.SearchView search && search.Edit.Text != string.Empty)
            {
                search.Edit.Text = string.Empty;
            }
            return true;
        }

        internal bool Expand() => !Expanded && ActionView != null && Listener?.OnMenuItemActionExpand(this) != false && (Expanded = true);

        public IMenuItem SetVisible(bool show)
        {
            Visible = show;
            return this;
        }

        public IMenuItem SetTitle(string title)
        {
            Title = title;
            return this;
        }
    }

    public class MenuInflater : Java.Lang.Object
    {
        readonly Context context;

        internal MenuInflater(Context context)
        {
            this.context = context;
        }

        public void Inflate(int menuRes, IMenu menu)
        {
            foreach (var e in AndroidHost.Xml("menu", "Menu", menuRes).Descendants("item"))
            {
                string A(string name) => (string)e.Attributes().FirstOrDefault(a => a.Name.LocalName == name);
                string title = A("title"), cls = A("actionViewClass");
                ((Menu)menu).Items.Add(new MenuItem
                {
                    ItemId = A("id") is string id ? AndroidHost.IdFor(id.Substring(id.IndexOf('/') + 1)) : 0,
                    Title = title != null && title.StartsWith("@string/") ? AndroidHost.String(title.Substring(8)) : title,
                    Visible = A("visible") != "false",
                    ActionView = cls == null ? null : LayoutInflater.Create(cls, context)
                });
            }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        const string Ns = "http://schemas.android.com/apk/res/android";
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        readonly Context context;

        LayoutInflater(Context context)
        {
            this.context = context;
        }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var x = AndroidHost.Xml("layout", "Layout", resource);
            // Android throws InflateException for a merge root when root is null or attachToRoot
            // is false. This stub throws InvalidOperationException, and only for a null root, so a
            // merge with attachToRoot false still adds its children to root.
            if (x.Name.LocalName == "merge")
            {
                AddChildren(x, root ?? throw new InvalidOperationException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true"));
                return root;
            }
            var v = Build(x);
            if (root != null && attachToRoot)
            {
                root.AddView(v);
                return root;
            }
            v.LayoutParameters = root?.NewParams();
            return v;
        }

        View Build(XElement x)
        {
            var v = Create(x.Name.LocalName == "view" ? (string)x.Attribute("class") : x.Name.LocalName, context);
            Apply(v, x, null);
            if (v is ViewGroup g)
            {
                AddChildren(x, g);
            }
            return v;
        }

        void AddChildren(XElement x, ViewGroup parent)
        {
            foreach (var e in x.Elements())
            {
                if (e.Name.LocalName != "include")
                {
                    parent.AddView(Build(e));
                    continue;
                }
                var layout = (string)e.Attribute("layout");
                var included = AndroidHost.Layout(layout.Substring(layout.IndexOf('/') + 1));
                if (included.Name.LocalName == "merge")
                {
                    AddChildren(included, parent);
                    continue;
                }
                var v = Build(included);
                Apply(v, e, new[] { "id", "visibility" });
                parent.AddView(v);
            }
        }

        // The attributes that give state: id, text, hint, checked, enabled, visibility.
        static void Apply(View v, XElement x, string[] only)
        {
            foreach (var a in x.Attributes().Where(a => a.Name.NamespaceName == Ns && (only == null || only.Contains(a.Name.LocalName))))
            {
                string value = a.Value, text = value.StartsWith("@string/") ? AndroidHost.String(value.Substring(8)) : value;
                switch (a.Name.LocalName)
                {
                    case "id":
                        v.Id = value.StartsWith("@android:id/") ? AndroidHost.FrameworkId(value.Substring(12)) : AndroidHost.IdFor(value.Substring(value.IndexOf('/') + 1));
                        break;
                    case "text" when v is TextView t:
                        t.text = text;
                        break;
                    case "hint" when v is TextView t:
                        t.Hint = text;
                        break;
                    case "checked" when v is CompoundButton c:
                        c.@checked = value == "true";
                        break;
                    case "enabled":
                        v.Enabled = value != "false";
                        break;
                    case "visibility":
                        v.Visibility = value == "gone" ? ViewStates.Gone : value == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
                        break;
                }
            }
        }

        // Simple tags are Android.Widget/Views/Webkit types; dotted tags name a type in any loaded assembly, case aside.
        internal static View Create(string tag, Context context)
        {
            Type type;
            lock (types)
            {
                if (!types.TryGetValue(tag, out type))
                {
                    types[tag] = type = tag.Contains('.')
                        ? AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types).FirstOrDefault(t => string.Equals(t.FullName, tag, StringComparison.OrdinalIgnoreCase) && typeof(View).IsAssignableFrom(t))
                        : new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }.Select(p => typeof(View).Assembly.GetType(p + tag)).FirstOrDefault(t => t != null);
                }
            }
            if (type == null || type.IsAbstract)
            {
                throw new InvalidOperationException("Binary XML: error inflating class " + tag);
            }
            var ctor = type.GetConstructor(new[] { typeof(Context) });
            return ((View)(ctor != null ? ctor.Invoke(new object[] { context }) : Activator.CreateInstance(type, true))).At(context, 0);
        }

        static IEnumerable<Type> Types(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }

    public class KeyEvent : Java.Lang.Object
    {
        internal KeyEvent(KeyEventActions action)
        {
            Action = action;
        }

        public KeyEventActions Action { get; }
    }

    internal sealed class Binder : Java.Lang.Object, IBinder
    {
        internal static readonly Binder Token = new Binder();
    }

    public class View : Java.Lang.Object
    {
        internal int Id;
        Context context;
        ViewTreeObserver observer;
        EventHandler click;

        internal View() { }

        internal View(Context context)
        {
            this.context = context;
        }

        internal View At(Context c, int id)
        {
            context = c;
            Id = id != 0 ? id : Id;
            return this;
        }

        public Context Context => context ?? (Parent as View)?.Context;

        public IViewParent Parent { get; internal set; }

        public View RootView => Parent is View p ? p.RootView : this;

        public ViewStates Visibility { get; set; }

        public bool Enabled { get; set; } = true;

        public bool Selected { get; set; }

        public bool Clickable { get; set; }

        public bool SaveEnabled { get; set; } = true;

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public Java.Lang.Object Tag { get; set; }

        public TextAlignment TextAlignment { get; set; }

        public float Elevation { get; set; }

        public float TranslationX { get; set; }

        /// <summary>
        /// Width, Height and MeasuredHeight are always 0 in this stub because nothing is laid out.
        /// On Android they give the sizes from the last measure and layout pass.
        /// </summary>
        public int Width => 0;

        public int Height => 0;

        public int MeasuredHeight => 0;

        /// <summary>
        /// Every view returns one shared token here, whether or not it is attached, where Android
        /// returns null for a view not attached to a window.
        /// </summary>
        public IBinder WindowToken => Binder.Token;

        public ViewTreeObserver ViewTreeObserver => observer ??= new ViewTreeObserver();

        public bool HasOnClickListeners => click != null;

        public event EventHandler Click
        {
            add
            {
                click += value;
                Clickable = true;
            }
            remove => click -= value;
        }

        public event EventHandler<LongClickEventArgs> LongClick;

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public event EventHandler<KeyEventArgs> KeyPress;

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public View FindViewById(int id) => Find(v => v.Id == id);

        internal virtual View Find(Predicate<View> match) => match(this) ? this : null;

        public bool RequestFocus()
        {
            AndroidHost.Focus(this);
            return true;
        }

        public void ClearFocus()
        {
            if (AndroidHost.Focused == this)
            {
                AndroidHost.Focus(null);
            }
        }

        /// <summary>
        /// SetBackgroundColor, SetBackgroundResource, SetBackgroundDrawable, SetPadding and Measure
        /// have empty bodies in this stub. On Android they change the background and padding, and
        /// Measure sets the measured size.
        /// </summary>
        public void SetBackgroundColor(Color color) { }

        public void SetBackgroundResource(int resid) { }

        public void SetBackgroundDrawable(Drawable d) { }

        public void SetPadding(int left, int top, int right, int bottom) { }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec) { }

        public bool Post(IRunnable action)
        {
            AndroidHost.Post(action.Run);
            return true;
        }

        public virtual bool PerformClick()
        {
            click?.Invoke(this, EventArgs.Empty);
            return click != null;
        }

        internal bool PerformLongClick()
        {
            LongClick?.Invoke(this, new LongClickEventArgs());
            return LongClick != null;
        }

        /// <summary>
        /// hasFocus is dropped and these event args carry no HasFocus, unlike Mono.Android's, which
        /// report whether the view gained or lost focus.
        /// </summary>
        internal void RaiseFocus(bool hasFocus) => FocusChange?.Invoke(this, new FocusChangeEventArgs());

        internal void RaiseKey(Keycode code, KeyEventActions action) => KeyPress?.Invoke(this, new KeyEventArgs(code, new KeyEvent(action)));

        public class LongClickEventArgs : EventArgs { }

        public class FocusChangeEventArgs : EventArgs { }

        public class KeyEventArgs : EventArgs
        {
            internal KeyEventArgs(Keycode keyCode, KeyEvent e)
            {
                KeyCode = keyCode;
                Event = e;
            }

            public Keycode KeyCode { get; }

            public KeyEvent Event { get; }

            public bool Handled { get; set; } = true;
        }

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => size | (int)mode;
        }
    }

    public abstract class ViewGroup : View, IViewParent
    {
        internal readonly List<View> Children = new List<View>();

        public void AddView(View child) => AddView(child, child.LayoutParameters ?? NewParams());

        public void AddView(View child, int index) => Insert(child, child.LayoutParameters ?? NewParams(), index);

        public void AddView(View child, LayoutParams @params) => Insert(child, @params, Children.Count);

        void Insert(View child, LayoutParams @params, int index)
        {
            if (child.Parent != null)
            {
                throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            child.LayoutParameters = @params;
            child.Parent = this;
            Children.Insert(index < 0 ? Children.Count : index, child);
        }

        public void RemoveView(View view)
        {
            if (Children.Remove(view))
            {
                view.Parent = null;
            }
        }

        public View GetChildAt(int index) => index >= 0 && index < Children.Count ? Children[index] : null;

        public void RemoveAllViews()
        {
            Children.ForEach(c => c.Parent = null);
            Children.Clear();
        }

        internal virtual LayoutParams NewParams() => new MarginLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        internal override View Find(Predicate<View> match) => match(this) ? this : Children.Select(c => c.Find(match)).FirstOrDefault(v => v != null);

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            /// <summary>
            /// width is ignored and no Width property is kept, unlike Android, whose LayoutParams
            /// stores both dimensions.
            /// </summary>
            public LayoutParams(int width, int height)
            {
                Height = height;
            }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        /// <summary>
        /// GlobalLayout is never raised in this stub, whereas on Android it fires after layout
        /// passes.
        /// </summary>
        public event EventHandler GlobalLayout;
    }

    public class Window : Java.Lang.Object
    {
        /// <summary>
        /// This call is ignored here, whereas on Android it sets how the window reacts to the soft
        /// keyboard.
        /// </summary>
        public void SetSoftInputMode(SoftInput mode) { }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        None = 0
    }

    public sealed class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(Views.IBinder windowToken, HideSoftInputFlags flags) => true;
    }
}

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object { }
}

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;

        internal Color(int argb)
        {
            this.argb = argb;
        }

        public static Color White => new Color(-1);

        public static implicit operator int(Color c) => c.argb;
    }

    public sealed class Bitmap : Java.Lang.Object { }

    public class BitmapFactory : Java.Lang.Object
    {
        /// <summary>
        /// With InJustDecodeBounds set this returns null, as Android does, but it leaves OutWidth
        /// and OutHeight at 0 where Android fills in the image's size. Otherwise any existing file
        /// gives an empty, undecoded Bitmap, even one Android could not decode, and InSampleSize is
        /// ignored.
        /// </summary>
        public static Bitmap DecodeFile(string pathName, Options opts) => opts?.InJustDecodeBounds != true && System.IO.File.Exists(pathName) ? new Bitmap() : null;

        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }

            public int InSampleSize { get; set; }

            public int OutHeight { get; set; }

            public int OutWidth { get; set; }
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object { }
}

namespace Android.Text
{
    public interface IEditable : ICharSequence { }

    public interface ISpanned : ICharSequence { }

    internal sealed class CharSequence : Java.Lang.Object, IEditable, ISpanned
    {
        internal CharSequence(string text) : base(text) { }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        internal AfterTextChangedEventArgs(IEditable editable)
        {
            Editable = editable;
        }

        public IEditable Editable { get; }
    }

    public class Html : Java.Lang.Object
    {
        /// <summary>
        /// Unlike Android, the result is plain text with no spans: br and closing p tags become
        /// newlines, other tags are dropped, entities are decoded and both ends are trimmed.
        /// </summary>
        public static ISpanned FromHtml(string source) => new CharSequence(WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(source ?? "", @"<br\s*/?>|</p>", "\n", RegexOptions.IgnoreCase), "<[^>]*>", "")).Trim());
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod : IJavaObject { }

    public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod { }
}

namespace Android.Text.Style
{
    public class UnderlineSpan : Java.Lang.Object { }
}
