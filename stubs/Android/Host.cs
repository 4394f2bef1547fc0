// Stand-in for the Android OS itself (activity manager, main looper, resources), not the real thing: AndroidHost is stand-in internals, not an Android API.
//   Start(app, dataDir)   finds <root ns>.Resource in the app, makes the calling thread the UI thread, puts external
//                         storage (dataDir/sdcard) and SharedPreferences (dataDir/shared_prefs.json) under dataDir
//   Launch()              starts the activity whose [Activity] has MainLauncher = true
//   Drain(timeoutMs)      runs the UI queue until it is quiet: empty for QuietMs, no ProgressDialog showing and no
//                         SwipeRefreshLayout refreshing in the current activity; false if timeoutMs passed first
//   Back(), Share(file), Pick(file)   the back key (closes a dialog, drawer or search first), the share sheet's
//                         ACTION_SEND, the answer to a pending file or photo pick
//   Activities (bottom first), Current, Dialogs (CurrentDialogs: those over Current), Toasts, Snackbars,
//   Notifications, OutsideIntents (intents to other apps, recorded), PendingPick (a picker or camera awaiting Pick)
//   Id(name), IdName(id)  id name <-> int through the app's Resource.Id ("android:x" for framework ids)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Webkit;
using Uri = Android.Net.Uri;

namespace Android.App
{
    public static class AndroidHost
    {
        public const int QuietMs = 300;

        static readonly Queue<Action> queue = new Queue<Action>();
        static readonly AutoResetEvent signal = new AutoResetEvent(false);
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static readonly Dictionary<string, Dictionary<string, int>> res = new Dictionary<string, Dictionary<string, int>>();
        static readonly Dictionary<string, int> framework = new Dictionary<string, int>();
        static readonly Dictionary<string, string> strings = new Dictionary<string, string>(), colors = new Dictionary<string, string>();
        static Thread ui;
        static Assembly app;
        static (Activity Activity, int Code, Intent Intent)? pick;
        static long actions;

        internal static readonly HashSet<string> Granted = new HashSet<string>();
        internal static readonly HashSet<SwipeRefreshLayout> Refreshing = new HashSet<SwipeRefreshLayout>();
        internal static readonly List<(BroadcastReceiver Receiver, string Action, Context Context)> Receivers = new List<(BroadcastReceiver, string, Context)>();
        internal static Resources Resources;
        internal static Application Global;
        internal static JsonObject Prefs;
        internal static string PrefsFile, Storage, ResDir, PackageName, Version;
        internal static View Focused;

        public static List<Activity> Activities { get; } = new List<Activity>();
        public static List<Dialog> Dialogs { get; } = new List<Dialog>();
        public static List<string> Toasts { get; } = new List<string>();
        public static List<Snackbar> Snackbars { get; } = new List<Snackbar>();
        public static List<Notification> Notifications { get; } = new List<Notification>();
        public static List<Intent> OutsideIntents { get; } = new List<Intent>();
        public static Activity Current => Activities.LastOrDefault();
        public static Intent PendingPick => pick?.Intent;

        public static void Start(Assembly app, string dataDir)
        {
            AndroidHost.app = app;
            ui = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            lock (queue)
            {
                queue.Clear();
            }
            foreach (IList list in new IList[] { Activities, Dialogs, Toasts, Snackbars, Notifications, OutsideIntents, Receivers })
            {
                list.Clear();
            }
            Granted.Clear();
            Refreshing.Clear();
            res.Clear();
            strings.Clear();
            colors.Clear();
            pick = null;
            Focused = null;
            var r = app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Id") != null);
            foreach (var kind in r.GetNestedTypes())
            {
                res[kind.Name] = kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)).ToDictionary(f => f.Name, f => (int)f.GetValue(null));
            }
            ResDir = Path.Combine(System.AppContext.BaseDirectory, "Resources");
            var values = Path.Combine(ResDir, "values");
            foreach (var file in Directory.Exists(values) ? Directory.GetFiles(values, "*.xml") : new string[0])
            {
                foreach (var e in XDocument.Load(file).Root.Elements())
                {
                    var name = (string)e.Attribute("name");
                    if (e.Name == "string")
                    {
                        strings[name] = Regex.Replace(e.Value, @"\\(.)", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value);
                    }
                    else if (e.Name == "color")
                    {
                        colors[name] = e.Value.Trim();
                    }
                }
            }
            Directory.CreateDirectory(Storage = Path.Combine(Path.GetFullPath(dataDir), "sdcard"));
            PrefsFile = Path.Combine(Path.GetFullPath(dataDir), "shared_prefs.json");
            Prefs = File.Exists(PrefsFile) ? (JsonObject)JsonNode.Parse(File.ReadAllText(PrefsFile)) : new JsonObject();
            PackageName = app.GetName().Name.ToLowerInvariant();
            Version = app.GetName().Version?.ToString(3) ?? "1.0.0";
            Resources = new Resources();
            Global = new Application();
        }

        public static void Launch()
        {
            var main = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("no activity has [Activity(MainLauncher = true)]");
            Enqueue(() => Open(new Intent(null, main), null, -1));
        }

        public static bool Drain(int timeoutMs = 30000)
        {
            var total = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            while (total.ElapsedMilliseconds < timeoutMs)
            {
                Action next = null;
                lock (queue)
                {
                    if (queue.Count > 0)
                    {
                        next = queue.Dequeue();
                    }
                }
                if (next != null)
                {
                    next();
                    quiet.Restart();
                }
                else if (quiet.ElapsedMilliseconds >= QuietMs && !Busy)
                {
                    return true;
                }
                else
                {
                    signal.WaitOne(20);
                }
            }
            return false;
        }

        static bool Busy
        {
            get
            {
                lock (Refreshing)
                {
                    return CurrentDialogs.Any(d => d is ProgressDialog) || Refreshing.Any(s => s.RootView == Current?.Content);
                }
            }
        }

        // The dialogs showing over the current activity, bottom first.
        public static List<Dialog> CurrentDialogs
        {
            get
            {
                lock (Dialogs)
                {
                    return Dialogs.Where(d => d.Owner == null || d.Owner == Current).ToList();
                }
            }
        }

        public static void Back()
        {
            var dialog = CurrentDialogs.LastOrDefault();
            var item = Current?.Menu?.Items.FirstOrDefault(i => i.Expanded);
            var drawer = Current?.Content.Find(v => v is DrawerLayout d && d.Open) as DrawerLayout;
            if (dialog != null)
            {
                if (dialog.Cancelable)
                {
                    dialog.Dismiss();
                }
            }
            else if (drawer != null)
            {
                drawer.CloseDrawer(0);
            }
            else if (item != null)
            {
                item.CollapseActionView();
            }
            else
            {
                Current?.OnBackPressed();
            }
        }

        public static void Share(string file)
        {
            var path = File.Exists(file) ? Path.GetFullPath(file) : throw new InvalidOperationException("no file " + file);
            var target = app.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(Intent.ActionSend)))
                ?? throw new InvalidOperationException("no activity takes " + Intent.ActionSend);
            var intent = new Intent(Intent.ActionSend) { Component = target, Flags = ActivityFlags.NewTask };
            intent.SetType(MimeTypeMap.Singleton.GetMimeTypeFromExtension(Path.GetExtension(path).TrimStart('.').ToLowerInvariant()) ?? "*/*");
            intent.Extras.Map[Intent.ExtraStream] = Uri.FromFile(new Java.IO.File(path));
            Enqueue(() => Open(intent, null, -1));
        }

        public static void Pick(string file)
        {
            var p = pick ?? throw new InvalidOperationException("no pick is pending");
            file = File.Exists(file) ? file : throw new InvalidOperationException("no file " + file);
            pick = null;
            var data = new Intent { Data = Uri.FromFile(new Java.IO.File(Path.GetFullPath(file))) };
            Enqueue(() => p.Activity.OnActivityResult(p.Code, Result.Ok, data));
        }

        public static int Id(string name) => name.StartsWith("android:") ? FrameworkId(name.Substring(8)) : Res("Id", name);

        public static string IdName(int id)
        {
            if (id == 0)
            {
                return null;
            }
            lock (framework)
            {
                return ResName("Id", id) ?? framework.Where(kv => kv.Value == id).Select(kv => "android:" + kv.Key).FirstOrDefault();
            }
        }

        internal static void UserAction() => actions++;

        /// <summary>
        /// Starts an hour ahead and adds a second per user action to real elapsed time, unlike
        /// Android's elapsedRealtime, which counts only time since boot. After 500 ms and two
        /// actions it reads 3,602,500.
        /// </summary>
        internal static long Uptime => 3600000 + clock.ElapsedMilliseconds + actions * 1000;

        internal static void Post(Action action)
        {
            if (Thread.CurrentThread == ui)
            {
                action();
            }
            else
            {
                Enqueue(action);
            }
        }

        internal static void Enqueue(Action action)
        {
            lock (queue)
            {
                queue.Enqueue(action);
            }
            signal.Set();
        }

        internal static void Add<T>(List<T> list, T item)
        {
            lock (list)
            {
                list.Add(item);
            }
        }

        internal static void Focus(View view)
        {
            var old = Focused;
            Focused = view;
            if (old != view)
            {
                old?.RaiseFocus(false);
                view?.RaiseFocus(true);
            }
        }

        internal static int Res(string kind, string name) => name != null && res.TryGetValue(kind, out var d) && d.TryGetValue(name, out var v) ? v : 0;

        internal static string ResName(string kind, int id) => res.TryGetValue(kind, out var d) ? d.Where(kv => kv.Value == id).Select(kv => kv.Key).FirstOrDefault() : null;

        // An id the layouts name but the app's Resource.Id lacks gets a number of its own.
        internal static int IdFor(string name)
        {
            lock (res)
            {
                if (!res.TryGetValue("Id", out var ids))
                {
                    res["Id"] = ids = new Dictionary<string, int>();
                }
                if (!ids.TryGetValue(name, out var id))
                {
                    ids[name] = id = 0x7f7f0000 + ids.Count;
                }
                return id;
            }
        }

        internal static int FrameworkId(string name)
        {
            lock (framework)
            {
                if (!framework.TryGetValue(name, out var id))
                {
                    framework[name] = id = 0x01020001 + framework.Count;
                }
                return id;
            }
        }

        internal static string String(string name) => strings.TryGetValue(name, out var s) ? s : "@string/" + name;

        internal static Graphics.Color ParseColor(string name)
        {
            if (name == null || !colors.TryGetValue(name, out var value))
            {
                return new Graphics.Color(0);
            }
            if (value.StartsWith("@color/"))
            {
                return ParseColor(value.Substring(7));
            }
            var hex = value.TrimStart('#');
            hex = hex.Length <= 4 ? string.Concat(hex.Select(c => new string(c, 2))) : hex;
            return new Graphics.Color((int)Convert.ToUInt32(hex.Length == 6 ? "ff" + hex : hex, 16));
        }

        internal static XElement Xml(string folder, string kind, int id)
        {
            var name = ResName(kind, id) ?? throw new InvalidOperationException($"Resource ID #0x{id:x} is not in Resource.{kind}");
            return Layout(name, folder);
        }

        internal static XElement Layout(string name, string folder = "layout") => XDocument.Load(Path.Combine(ResDir, folder, name.ToLowerInvariant() + ".xml")).Root;

        internal static void StartActivity(Context from, Intent intent, int code)
        {
            if (intent.Component != null)
            {
                Enqueue(() => Open(intent, from as Activity, code));
                return;
            }
            // Intents with no component are only recorded and never resolved to another app, so
            // ActivityNotFoundException is never thrown for them. One sent from an activity with a
            // request code becomes the pending pick and replaces any earlier one.
            Add(OutsideIntents, intent);
            if (code >= 0 && from is Activity activity)
            {
                pick = (activity, code, intent);
            }
        }

        internal static void Broadcast(Intent intent)
        {
            lock (Receivers)
            {
                foreach (var r in Receivers.Where(r => r.Action == intent.Action))
                {
                    Enqueue(() => r.Receiver.OnReceive(r.Context, intent));
                }
            }
            foreach (var t in app.GetTypes().Where(t => t.IsDefined(typeof(BroadcastReceiverAttribute)) && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action))))
            {
                Enqueue(() => ((BroadcastReceiver)Activator.CreateInstance(t)).OnReceive(Global, intent));
            }
        }

        static void Open(Intent intent, Activity caller, int code)
        {
            int top = Activities.FindIndex(a => a.GetType() == intent.Component);
            if (intent.Flags.HasFlag(ActivityFlags.ClearTask) && intent.Flags.HasFlag(ActivityFlags.NewTask))
            {
                Close(Activities.ToList());
            }
            else if (intent.Flags.HasFlag(ActivityFlags.ClearTop) && top >= 0)
            {
                Close(Activities.Skip(top).ToList());
            }
            var below = Current;
            // The activity's launch mode is not read, so even a SingleInstance activity gets a new
            // instance, where Android would reuse the running one.
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            activity.Caller = code >= 0 ? caller : null;
            activity.RequestCode = code;
            activity.NoHistory = intent.Flags.HasFlag(ActivityFlags.NoHistory);
            var label = intent.Component.GetCustomAttribute<ActivityAttribute>()?.Label ?? intent.Component.Name;
            activity.Title = label.StartsWith("@string/") ? String(label.Substring(8)) : label;
            if (below != null)
            {
                Pause(below);
            }
            Activities.Add(activity);
            activity.OnCreate(null);
            Resume(activity, true);
            if (below != null && Activities.Contains(below))
            {
                Stop(below);
                if (below.NoHistory)
                {
                    below.Finish();
                }
            }
        }

        static void Pause(Activity a)
        {
            if (a.Resumed)
            {
                a.Resumed = false;
                a.OnPause();
            }
        }

        static void Stop(Activity a)
        {
            if (a.Started)
            {
                a.Started = false;
                a.OnStop();
            }
        }

        static void Resume(Activity a, bool first)
        {
            a.Started = true;
            a.OnStart();
            (a as FragmentActivity)?.SupportFragmentManager.ExecutePendingTransactions();
            a.Resumed = true;
            a.OnResume();
            if (first)
            {
                a.CreateMenu();
            }
            else
            {
                (a as FragmentActivity)?.SupportFragmentManager.Resume();
            }
        }

        static void Close(List<Activity> list)
        {
            foreach (var a in Enumerable.Reverse(list))
            {
                a.Finishing = true;
                Activities.Remove(a);
                Pause(a);
                Stop(a);
                Destroy(a);
            }
        }

        static void Destroy(Activity a)
        {
            a.OnDestroy();
            (a as FragmentActivity)?.SupportFragmentManager.DestroyAll();
            lock (Dialogs)
            {
                Dialogs.RemoveAll(d => d.Owner == a);
            }
        }

        internal static void Finish(Activity a, bool affinity)
        {
            var list = (affinity ? Activities.Take(Activities.IndexOf(a) + 1) : new[] { a }).Where(x => !x.Finishing).ToList();
            list.ForEach(x => x.Finishing = true);
            if (list.Count > 0)
            {
                Enqueue(() => End(list));
            }
        }

        static void End(List<Activity> list)
        {
            bool top = list.Contains(Current);
            foreach (var a in list)
            {
                Pause(a);
                Activities.Remove(a);
            }
            foreach (var a in list.Where(a => a.Caller != null && Activities.Contains(a.Caller)))
            {
                a.Caller.OnActivityResult(a.RequestCode, a.ResultCode, a.ResultData);
            }
            if (top && Current != null)
            {
                Resume(Current, false);
            }
            foreach (var a in list)
            {
                Stop(a);
                Destroy(a);
            }
        }

        sealed class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => d(state);
        }
    }
}
