// Stand-in for the phone: runs TalriTix.Droid on the Android stand-in, takes a user's commands and prints the screen, not the real thing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using SearchView = Android.Widget.SearchView;

namespace TalriTix.Device
{
    // Commands: type <id> <text>, tap <id>, hold <id>, item <id> <n>, holditem <id> <n>, menu <id>,
    // dialog <button text or n>, back, share <file>, pick <file>, screen. Call Start and Do on one thread, the UI thread.
    // An <id> is a view id, list[n] for a list's row n, id.name for a view inside it, id.n for its n-th clickable view
    // without an id (as the screen prints them), and "dialog" for the open dialog. Text ending in \n presses Enter.
    public class ConsoleDevice
    {
        const string Help = "type <id> <text>, tap <id>, hold <id>, item <id> <n>, holditem <id> <n>, menu <id>, dialog <button text or n>, back, share <file>, pick <file>, screen, quit";
        int toasts, snackbars, notifications, intents;
        Snackbar shownSnackbar;

        public string Start(string dataDir)
        {
            AndroidHost.Start(Assembly.Load("TalriTix.Droid"), dataDir);
            AndroidHost.Launch();
            return Settle(null);
        }

        public string Do(string command)
        {
            var words = command.Trim().Split(' ', 2);
            string verb = words[0], rest = words.Length > 1 ? words[1].Trim() : "";
            try
            {
                AndroidHost.UserAction();
                switch (verb)
                {
                    case "type":
                        Type(Arguments(rest, out var text), text);
                        break;
                    case "tap":
                        Tap(Find(rest));
                        break;
                    case "hold":
                        Hold(Find(rest));
                        break;
                    case "item":
                    case "holditem":
                        Item(Arguments(rest, out var n), int.TryParse(n, out var i) ? i : throw new DeviceException("n must be a number"), verb == "holditem");
                        break;
                    case "menu":
                        Menu(rest);
                        break;
                    case "dialog":
                        Dialog(rest);
                        break;
                    case "back":
                        AndroidHost.Back();
                        break;
                    case "share":
                        AndroidHost.Share(rest);
                        break;
                    case "pick":
                        AndroidHost.Pick(rest);
                        break;
                    case "screen":
                        break;
                    default:
                        throw new DeviceException("unknown command " + verb + "; commands: " + Help);
                }
                return Settle(null);
            }
            catch (DeviceException e)
            {
                return Settle("error: " + e.Message);
            }
            catch (InvalidOperationException e) when (verb == "share" || verb == "pick")
            {
                return Settle("error: " + e.Message);
            }
            catch (Exception e)
            {
                return Settle(Crash(e));
            }
        }

        View Arguments(string rest, out string second)
        {
            var parts = rest.Split(' ', 2);
            second = parts.Length > 1 ? parts[1] : throw new DeviceException("usage: " + Help);
            return Find(parts[0]);
        }

        // Drains the UI queue (reporting the app's crashes, as the phone's "has stopped") and prints the screen.
        string Settle(string note)
        {
            var sb = new StringBuilder();
            if (note != null)
            {
                sb.AppendLine(note);
            }
            for (int crashes = 0; ; crashes++)
            {
                try
                {
                    if (!AndroidHost.Drain())
                    {
                        sb.AppendLine("(still busy after 30 s)");
                    }
                    break;
                }
                catch (Exception e) when (crashes < 5)
                {
                    sb.AppendLine(Crash(e));
                }
            }
            return sb.Append(Screen()).ToString();
        }

        public static string Crash(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            var frames = (e.StackTrace ?? "").Split('\n').Take(4).Select(f => "    " + f.Trim());
            return $"crash: {e.GetType().Name}: {e.Message}\n{string.Join("\n", frames)}";
        }

        void Type(View view, string text)
        {
            bool enter = text.EndsWith("\\n");
            text = enter ? text.Substring(0, text.Length - 2) : text;
            switch (view)
            {
                case SearchView s:
                    s.SetQuery(text, enter);
                    break;
                // The trailing \n is stripped but nothing is submitted here, unlike a phone, where
                // Enter in a search field submits. Only the framework SearchView case above passes
                // the Enter flag on.
                case Android.Support.V7.Widget.SearchView s:
                    s.Edit.Text = text;
                    break;
                case EditText e when e.Enabled:
                    e.RequestFocus();
                    e.Text = text;
                    if (enter)
                    {
                        e.RaiseKey(Keycode.Enter, KeyEventActions.Down);
                        e.RaiseKey(Keycode.Enter, KeyEventActions.Up);
                    }
                    break;
                default:
                    throw new DeviceException($"{Name(view)} is not an enabled text field");
            }
        }

        // A touch goes to the view, or to the nearest clickable view holding it, or makes a list row's item click.
        void Tap(View view)
        {
            if (!view.Enabled)
            {
                throw new DeviceException(Name(view) + " is disabled");
            }
            // A tap on a SwipeRefreshLayout starts a refresh, which on a phone takes a pull-down
            // swipe, not a tap.
            if (view is SwipeRefreshLayout swipe)
            {
                swipe.Pull();
                return;
            }
            if (view is EditText)
            {
                view.RequestFocus();
            }
            for (var v = view; v != null; v = v.Parent as View)
            {
                if (v.Clickable)
                {
                    v.PerformClick();
                    return;
                }
                if (v.Parent is AdapterView list)
                {
                    list.PerformItemClick(list.Children.IndexOf(v));
                    return;
                }
            }
            throw new DeviceException(Name(view) + " takes no tap");
        }

        void Hold(View view)
        {
            for (var v = view; v != null; v = v.Parent as View)
            {
                if (v.PerformLongClick())
                {
                    return;
                }
            }
            throw new DeviceException(Name(view) + " takes no long press");
        }

        void Item(View view, int n, bool hold)
        {
            View row = view switch
            {
                AdapterView a => a.GetChildAt(n),
                RecyclerView r => r.FindViewHolderForAdapterPosition(n)?.ItemView,
                ViewPager p when n >= 0 && n < (p.Adapter?.Count ?? 0) => p,
                TabLayout t when t.Pager != null && n >= 0 && n < (t.Pager.Adapter?.Count ?? 0) => t,
                _ => throw new DeviceException(Name(view) + " is not a list")
            } ?? throw new DeviceException($"{Name(view)} has no item {n}");
            if (view is ViewPager || view is TabLayout)
            {
                (view as ViewPager ?? ((TabLayout)view).Pager).CurrentItem = n;
            }
            else if (hold && !row.PerformLongClick())
            {
                throw new DeviceException($"{Name(view)}[{n}] takes no long press");
            }
            else if (!hold && !row.PerformClick() && view is AdapterView list)
            {
                list.PerformItemClick(n);
            }
        }

        void Menu(string id)
        {
            var activity = AndroidHost.Current;
            var item = activity?.Menu?.Items.FirstOrDefault(i => i.Visible && IdName(i.ItemId) == id) ?? throw new DeviceException("no menu item " + id);
            activity.OnOptionsItemSelected(item);
            item.Expand();
        }

        void Dialog(string button)
        {
            var dialog = AndroidHost.CurrentDialogs.LastOrDefault();
            if (dialog == null)
            {
                var s = shownSnackbar?.Action != null ? shownSnackbar : throw new DeviceException("no dialog and no snackbar action");
                shownSnackbar = null;
                s.Action(s.View);
                return;
            }
            int i = dialog.Buttons.FindIndex(b => string.Equals(b.Text, button, StringComparison.OrdinalIgnoreCase));
            i = i < 0 && int.TryParse(button, out var n) && n >= 0 && n < dialog.Buttons.Count ? n : i;
            dialog.Press(i >= 0 ? i : throw new DeviceException("the dialog has no button " + button));
        }

        // The views a user sees: visible ones, the open drawer, the current page; a SearchView's insides are its own.
        static IEnumerable<View> Shown(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                return Enumerable.Empty<View>();
            }
            IEnumerable<View> children = view switch
            {
                SearchView or Android.Support.V7.Widget.SearchView => Enumerable.Empty<View>(),
                ViewPager p => new[] { p.CurrentPage },
                DrawerLayout d => d.Children.Take(d.Open ? d.Children.Count : 1),
                ViewGroup g => g.Children,
                _ => Enumerable.Empty<View>()
            };
            return new[] { view }.Concat(children.SelectMany(Shown));
        }

        IEnumerable<View> Roots()
        {
            var dialog = AndroidHost.CurrentDialogs.LastOrDefault();
            if (dialog != null)
            {
                return new[] { dialog.Root };
            }
            var activity = AndroidHost.Current;
            var actionViews = activity?.Menu?.Items.Where(i => i.Expanded).Select(i => i.ActionView) ?? Enumerable.Empty<View>();
            return activity == null ? actionViews : new View[] { activity.Content }.Concat(actionViews);
        }

        View Find(string address)
        {
            View view = null;
            foreach (var segment in address.Split('.'))
            {
                var m = Regex.Match(segment, @"^(\w+?)(?:\[(\d+)\])?$");
                string name = m.Groups[1].Value;
                if (!m.Success)
                {
                    view = null;
                }
                else if (view == null && (name == "dialog" || name == "content"))
                {
                    view = name == "dialog" ? AndroidHost.CurrentDialogs.LastOrDefault()?.Root : AndroidHost.Current?.Content;
                }
                else if (view != null && int.TryParse(name, out int n))
                {
                    view = Unnamed(view).ElementAtOrDefault(n);
                }
                else
                {
                    view = (view == null ? Roots() : new[] { view }).SelectMany(Shown).FirstOrDefault(v => IdName(v.Id) == name)
                        ?? (view == null ? AndroidHost.Current?.Menu?.Items.FirstOrDefault(i => i.Expanded && IdName(i.ItemId) == name)?.ActionView : null);
                }
                if (view != null && m.Groups[2].Success)
                {
                    view = view is RecyclerView r ? r.FindViewHolderForAdapterPosition(int.Parse(m.Groups[2].Value))?.ItemView : (view as AdapterView)?.GetChildAt(int.Parse(m.Groups[2].Value));
                }
                if (view == null)
                {
                    throw new DeviceException($"no {address} on the screen");
                }
            }
            return view;
        }

        // The clickable views without an id whose anchor (nearest ancestor with an id, list row or root) is the given view.
        static IEnumerable<View> Unnamed(View anchor) => Shown(anchor).Skip(1).Where(v => v.Id == 0 && Addressable(v) && Anchor(v) == anchor);

        static bool Addressable(View v) => v.HasOnClickListeners || v is EditText || IsList(v);

        static View Anchor(View view)
        {
            var p = view.Parent as View;
            while (p != null && p.Id == 0 && p.Parent is View up && !IsList(up))
            {
                p = up;
            }
            return p;
        }

        static bool IsList(View v) => v is AdapterView || v is RecyclerView;

        static bool InList(View view)
        {
            for (var p = view.Parent as View; p != null; p = p.Parent as View)
            {
                if (IsList(p))
                {
                    return true;
                }
            }
            return false;
        }

        static string Name(View view) => IdName(view.Id) ?? view.GetType().Name;

        // Framework ids (android:x) go by their bare name, as the app's own do.
        static string IdName(int id) => AndroidHost.IdName(id)?.Replace("android:", "");

        static string Esc(string text) => Regex.Replace(text ?? "", @"[\uE000-\uF8FF]|\n", m => m.Value == "\n" ? "\\n" : $"\\u{(int)m.Value[0]:X4}");

        string Screen()
        {
            var sb = new StringBuilder();
            var activity = AndroidHost.Current;
            sb.AppendLine(activity == null ? "(no activity: the app is closed)" : $"== {activity.GetType().Name} \"{Esc(activity.Title)}\"");
            var dialogs = AndroidHost.CurrentDialogs;
            if (activity != null)
            {
                Print(sb, activity.Content, "content");
                foreach (var item in activity.Menu?.Items.Where(i => i.Visible) ?? Enumerable.Empty<Android.Views.MenuItem>())
                {
                    sb.AppendLine($"menu {IdName(item.ItemId)}: {Esc(item.Title)}{(item.Expanded ? " (open)" : "")}");
                    if (item.Expanded)
                    {
                        sb.AppendLine($"  {IdName(item.ItemId)} ({item.ActionView.GetType().Name}){Describe(item.ActionView)}");
                    }
                }
            }
            foreach (var d in dialogs)
            {
                sb.AppendLine("-- dialog" + (d.Title != null ? $" \"{Esc(d.Title)}\"" : "") + (d.Message != null ? $": {Esc(d.Message)}" : ""));
                Print(sb, d.Root, "dialog");
                if (d.Buttons.Count > 0)
                {
                    sb.AppendLine("  buttons: " + string.Join("  ", d.Buttons.Select((b, i) => $"[{i}] {Esc(b.Text)}")));
                }
            }
            shownSnackbar = null;
            foreach (var s in Since(AndroidHost.Snackbars, ref snackbars))
            {
                sb.AppendLine($"snackbar: {Esc(s.Text)}" + (s.Action != null ? $" [{Esc(s.ActionText)}]" : ""));
                shownSnackbar = s;
            }
            foreach (var t in Since(AndroidHost.Toasts, ref toasts))
            {
                sb.AppendLine("toast: " + Esc(t));
            }
            foreach (var n in Since(AndroidHost.Notifications, ref notifications))
            {
                sb.AppendLine($"notification: {Esc(n.Title)}: {Esc(n.Text)}");
            }
            foreach (var i in Since(AndroidHost.OutsideIntents, ref intents))
            {
                sb.AppendLine("intent: " + Describe(i));
            }
            if (AndroidHost.PendingPick != null)
            {
                sb.AppendLine("pick pending: " + Describe(AndroidHost.PendingPick));
            }
            return sb.ToString();
        }

        static List<T> Since<T>(List<T> list, ref int mark)
        {
            lock (list)
            {
                var news = list.Skip(mark).ToList();
                mark = list.Count;
                return news;
            }
        }

        static string Describe(Intent i)
        {
            var extras = i.Extras.Map.Select(kv => kv.Key + "=" + (kv.Value is IEnumerable e && !(kv.Value is string) ? "[" + string.Join(", ", e.Cast<object>()) + "]" : kv.Value));
            return $"{i.Action}{(i.Data != null ? " data=" + i.Data : "")}{(i.Type != null ? " type=" + i.Type : "")}{(i.Extras.Map.Count > 0 ? " extras: " + string.Join("; ", extras) : "")}";
        }

        // One line a view with an id, or a clickable one without (as anchor.n); a list's rows under the list.
        void Print(StringBuilder sb, View root, string rootName)
        {
            var counters = new Dictionary<View, int>();
            foreach (var v in Shown(root).Skip(1).Where(v => !InList(v)))
            {
                string name = IdName(v.Id);
                if (name == null && Addressable(v))
                {
                    var anchor = Anchor(v);
                    counters.TryGetValue(anchor, out var n);
                    counters[anchor] = n + 1;
                    name = (anchor == root ? rootName : IdName(anchor.Id)) + "." + n;
                }
                if (name != null)
                {
                    sb.AppendLine($"  {name} ({v.GetType().Name}){Describe(v)}");
                }
            }
        }

        static string Describe(View v)
        {
            string text = v switch
            {
                SearchView s => $"\"{Esc(s.Query)}\"" + Hint(s.QueryHint),
                Android.Support.V7.Widget.SearchView s => $"\"{Esc(s.Edit.Text)}\"" + Hint(s.QueryHint),
                EditText e => $"\"{Esc(e.Text)}\"" + Hint(e.Hint),
                CompoundButton c => $"[{(c.Checked ? "x" : " ")}] {Esc(c.Text)}",
                TextView t => Esc(t.Text),
                WebView w => Esc(Android.Text.Html.FromHtml(w.Html).ToString()),
                ViewPager p => $"page {p.CurrentItem} of {p.Adapter?.Count ?? 0}",
                TabLayout t => t.Pager != null ? $"tab {t.Pager.CurrentItem} of {t.Pager.Adapter?.Count ?? 0}" + (t.Tabs.Count > 0 ? ": " + string.Join(" | ", t.Tabs.Select(tab => Esc(tab.Text))) : "") : "",
                SwipeRefreshLayout s => s.Refreshing ? "refreshing" : "",
                DrawerLayout d => d.Open ? "drawer open" : "",
                AdapterView a => $"{a.Children.Count} items" + string.Concat(a.Children.Select((r, i) => $"\n    [{i}]{((a as AbsListView)?.CheckedItems.Contains(i) == true ? " *" : "")} {Row(r)}")),
                RecyclerView r => $"{r.Holders.Count} items" + string.Concat(r.Holders.Select((h, i) => $"\n    [{i}] {Row(h.ItemView)}")),
                _ => ""
            };
            return (text.Length > 0 ? ": " + text : "") + (v.Enabled ? "" : " (disabled)");
        }

        static string Hint(string hint) => string.IsNullOrEmpty(hint) ? "" : $" hint \"{Esc(hint)}\"";

        // A row's texts, then the ids inside it that take a tap.
        static string Row(View row)
        {
            var shown = Shown(row).ToList();
            var texts = shown.OfType<TextView>().Select(t => t is CompoundButton c ? $"[{(c.Checked ? "x" : " ")}] {t.Text}" : t.Text).Where(t => !string.IsNullOrWhiteSpace(t));
            var taps = shown.Skip(1).Where(v => v.Id != 0 && v.HasOnClickListeners).Select(v => IdName(v.Id));
            return Esc(string.Join(" | ", texts)) + (taps.Any() ? " (tap: " + string.Join(", ", taps) + ")" : "");
        }
    }

    public class DeviceException : Exception
    {
        public DeviceException(string message) : base(message) { }
    }
}
