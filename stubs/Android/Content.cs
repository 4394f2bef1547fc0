// Stand-in for Mono.Android's Android.Content, .OS, .Net, .Provider and nearby namespaces: in-process and headless, not the real thing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views.InputMethods;
using Uri = Android.Net.Uri;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadContacts = "android.permission.READ_CONTACTS";
            public const string WriteContacts = "android.permission.WRITE_CONTACTS";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        ClearTask = 0x8000,
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
        NoHistory = 0x40000000
    }

    public enum FileCreationMode
    {
        Private = 0
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string ConnectivityService = "connectivity";
        public const string NotificationService = "notification";
        public const string TelephonyService = "phone";

        public Resources Resources => AndroidHost.Resources;

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public PackageManager PackageManager { get; } = new PackageManager();

        public string PackageName => AndroidHost.PackageName;

        public Java.Lang.Object GetSystemService(string name) => name switch
        {
            InputMethodService => new InputMethodManager(),
            ConnectivityService => new Net.ConnectivityManager(),
            NotificationService => new NotificationManager(),
            TelephonyService => new Telephony.TelephonyManager(),
            _ => null
        };

        public void StartActivity(Intent intent) => AndroidHost.StartActivity(this, intent, -1);

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (AndroidHost.Receivers)
            {
                AndroidHost.Receivers.Add((receiver, filter.Action, this));
            }
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (AndroidHost.Receivers)
            {
                AndroidHost.Receivers.RemoveAll(r => r.Receiver == receiver);
            }
        }

        public void SendBroadcast(Intent intent) => AndroidHost.Broadcast(intent);

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => new SharedPreferences(name);
    }

    public class ContextWrapper : Context { }

    public class ContextThemeWrapper : ContextWrapper { }

    public interface ISharedPreferences : IJavaObject
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor : IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
    }

    // One JSON object per preferences name, all kept in dataDir/shared_prefs.json.
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences, ISharedPreferencesEditor
    {
        readonly string name;
        readonly List<Action<JsonObject>> edits = new List<Action<JsonObject>>();

        internal SharedPreferences(string name)
        {
            this.name = name;
        }

        JsonNode Get(string key)
        {
            lock (AndroidHost.Prefs)
            {
                return (AndroidHost.Prefs[name] as JsonObject)?[key]?.DeepClone();
            }
        }

        public string GetString(string key, string defValue) => Get(key) is JsonNode n ? (string)n : defValue;

        public ISharedPreferencesEditor Edit() => new SharedPreferences(name);

        ISharedPreferencesEditor Put(Action<JsonObject> edit)
        {
            edits.Add(edit);
            return this;
        }

        public ISharedPreferencesEditor PutString(string key, string value) => Put(o => o[key] = value);

        public ISharedPreferencesEditor Remove(string key) => Put(o => o.Remove(key));

        public bool Commit()
        {
            lock (AndroidHost.Prefs)
            {
                var o = AndroidHost.Prefs[name] as JsonObject ?? new JsonObject();
                AndroidHost.Prefs[name] = o;
                edits.ForEach(e => e(o));
                edits.Clear();
                File.WriteAllText(AndroidHost.PrefsFile, AndroidHost.Prefs.ToJsonString());
            }
            return true;
        }
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException { }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        internal string[] Actions { get; }

        public string[] Categories { get; set; }

        public string DataMimeType { get; set; }
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter(string action)
        {
            Action = action;
        }

        internal string Action { get; }
    }

    public class DialogClickEventArgs : EventArgs
    {
        internal DialogClickEventArgs(int which)
        {
            Which = which;
        }

        internal int Which { get; }
    }

    public interface IDialogInterface : IJavaObject { }

    public interface IDialogInterfaceOnDismissListener : IJavaObject
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
        public const string ActionInsert = "android.intent.action.INSERT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";

        internal System.Type Component;
        internal ActivityFlags Flags;
        internal readonly Bundle Extras = new Bundle();

        public Intent() { }

        public Intent(Context packageContext, System.Type type)
        {
            Component = type;
        }

        public Intent(string action, Uri uri = null)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; set; }

        public string Type { get; private set; }

        public Uri Data { get; internal set; }

        object Extra(string name) => Extras.Map.TryGetValue(name, out var v) ? v : null;

        public string GetStringExtra(string name) => Extra(name) as string;

        public bool GetBooleanExtra(string name, bool defaultValue) => Extra(name) is bool b ? b : defaultValue;

        public int GetIntExtra(string name, int defaultValue) => Extra(name) is int i ? i : defaultValue;

        public int[] GetIntArrayExtra(string name) => Extra(name) as int[];

        public Java.Lang.Object GetParcelableExtra(string name) => Extra(name) as Java.Lang.Object;

        public IParcelable[] GetParcelableArrayExtra(string name) => Extra(name) as IParcelable[];

        public IList GetParcelableArrayListExtra(string name) => Extra(name) as IList;

        public Intent PutExtras(Bundle extras)
        {
            foreach (var kv in extras.Map)
            {
                Extras.Map[kv.Key] = kv.Value;
            }
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            Extras.Map[name] = value;
            return this;
        }

        public Intent PutExtra(string name, string[] value)
        {
            Extras.Map[name] = value;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetDataAndType(Uri data, string type)
        {
            Data = data;
            return SetType(type);
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags) => SetFlags(Flags | flags);
    }

    public class ContentResolver : Java.Lang.Object
    {
        internal ContentResolver() { }

        // A file:// uri, or a path given as the first selection argument, is one row: _id, _display_name, _data, _size.
        public ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            string[] cols = { "_id", "_display_name", "_data", "_size" };
            string path = uri.Scheme == "file" ? uri.Path : selectionArgs?.FirstOrDefault();
            if (path == null || !File.Exists(path))
            {
                return new Cursor(cols, null);
            }
            return new Cursor(cols, new[] { path, System.IO.Path.GetFileName(path), path, new FileInfo(path).Length.ToString() });
        }

        public Stream OpenInputStream(Uri uri) => uri.Scheme == "file" ? File.OpenRead(uri.Path) : throw new FileNotFoundException(uri.ToString());
    }

    public class CursorLoader : Java.Lang.Object
    {
        readonly Func<ICursor> load;

        public CursorLoader(Context context, Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            load = () => context.ContentResolver.Query(uri, projection, selection, selectionArgs, sortOrder);
        }

        public ICursor LoadInBackground() => load();
    }

    internal sealed class Cursor : Java.Lang.Object, ICursor
    {
        readonly string[] cols, row;

        internal Cursor(string[] cols, string[] row)
        {
            this.cols = cols;
            this.row = row;
        }

        public int Count => row == null ? 0 : 1;

        public bool MoveToFirst() => row != null;

        public string GetString(int columnIndex) => row[columnIndex];

        public int GetColumnIndex(string columnName) => Array.IndexOf(cols, columnName);

        public int GetColumnIndexOrThrow(string columnName) => GetColumnIndex(columnName) is int i && i >= 0 ? i : throw new ArgumentException(columnName);

        public void Close() { }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        KeyboardHidden = 0x20,
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum LaunchMode
    {
        SingleInstance = 3
    }

    [Flags]
    public enum PackageInfoFlags { }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo { VersionName = AndroidHost.Version };
    }
}

namespace Android.Content.Res
{
    [Flags]
    public enum ScreenLayout
    {
        SizeXlarge = 4,
        SizeMask = 15
    }

    public class Configuration : Java.Lang.Object
    {
        public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;

        public ScreenLayout ScreenLayout { get; set; } = (ScreenLayout)2;
    }

    public class Resources : Java.Lang.Object
    {
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 3, Xdpi = 420, Ydpi = 420 };

        public Configuration Configuration { get; } = new Configuration();

        public Color GetColor(int id) => AndroidHost.ParseColor(AndroidHost.ResName("Color", id));

        public Drawable GetDrawable(int id) => new Drawable();

        // "[package:]type/entry"; the android package only knows ids.
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            var m = Regex.Match(name, @"^(?:(\w+):)?(?:(\w+)/)?(\w+)$");
            string pkg = m.Groups[1].Success ? m.Groups[1].Value : defPackage, type = m.Groups[2].Success ? m.Groups[2].Value : defType;
            if (!m.Success || type == null)
            {
                return 0;
            }
            if (pkg == "android")
            {
                return type == "id" ? AndroidHost.FrameworkId(m.Groups[3].Value) : 0;
            }
            return AndroidHost.Res(type == "anim" ? "Animation" : char.ToUpper(type[0]) + type.Substring(1), m.Groups[3].Value);
        }
    }
}

namespace Android.Database
{
    public abstract class DataSetObserver : Java.Lang.Object { }

    public interface ICursor : IJavaObject
    {
        int Count { get; }
        bool MoveToFirst();
        string GetString(int columnIndex);
        int GetColumnIndex(string columnName);
        int GetColumnIndexOrThrow(string columnName);
        void Close();
    }
}

namespace Android.Net
{
    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo GetNetworkInfo(ConnectivityType networkType) => new NetworkInfo();
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected => true;

        public bool IsConnectedOrConnecting => true;
    }

    public class Uri : Java.Lang.Object, IParcelable
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
            int colon = text.IndexOf(':');
            Scheme = colon > 0 ? text.Substring(0, colon) : null;
        }

        internal string Scheme { get; }

        string Part => Scheme == null ? text : text.Substring(Scheme.Length + 1);

        public string Authority => Part.StartsWith("//") ? Part.Substring(2).Split('/', '?', '#')[0] : null;

        public string Path
        {
            get
            {
                if (!Part.StartsWith("//"))
                {
                    return null;
                }
                string rest = Part.Substring(2);
                rest = rest.IndexOf('/') is int i && i >= 0 ? rest.Substring(i) : "";
                return Scheme == "file" ? rest : rest.Split('?', '#')[0];
            }
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.Path);

        public static Uri FromParts(string scheme, string ssp, string fragment) => new Uri(scheme + ":" + ssp + (fragment == null ? "" : "#" + fragment));

        public override string ToString() => text;
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        M = 23
    }

    public interface IParcelable : IJavaObject { }

    // Android's bundles take a null key too.
    internal class BundleMap : Dictionary<string, object>
    {
        public new object this[string key] { get => base[key ?? "\0"]; set => base[key ?? "\0"] = value; }

        public new bool TryGetValue(string key, out object value) => base.TryGetValue(key ?? "\0", out value);
    }

    public class BaseBundle : Java.Lang.Object
    {
        internal readonly BundleMap Map = new BundleMap();

        public void PutString(string key, string value) => Map[key] = value;

        public string GetString(string key) => Map.TryGetValue(key, out var v) ? v as string : null;

        public void PutBoolean(string key, bool value) => Map[key] = value;

        public void PutInt(string key, int value) => Map[key] = value;
    }

    public sealed class Bundle : BaseBundle
    {
        public void PutIntArray(string key, int[] value) => Map[key] = value;

        public void PutParcelableArray(string key, IParcelable[] value) => Map[key] = value;
    }

    public static class Build
    {
        public static string Brand => "talritix";

        public static string Host => "headless";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)26;

            public static string Release => "8.0";
        }
    }

    public class Environment : Java.Lang.Object
    {
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(AndroidHost.Storage);
    }

    public sealed class SystemClock : Java.Lang.Object
    {
        public static long ElapsedRealtime() => AndroidHost.Uptime;
    }
}

namespace Android.Provider
{
    public sealed class ContactsContract : Java.Lang.Object
    {
        public sealed class CommonDataKinds : Java.Lang.Object
        {
            public sealed class Phone : Java.Lang.Object
            {
                public const string Number = "data1";

                public static Uri ContentUri => Uri.Parse("content://com.android.contacts/data/phones");
            }
        }

        public sealed class Contacts : Java.Lang.Object
        {
            public static Uri ContentUri => Uri.Parse("content://com.android.contacts/contacts");

            public static class InterfaceConsts
            {
                public const string Id = "_id";
                public const string DisplayName = "display_name";
            }
        }

        public sealed class Intents : Java.Lang.Object
        {
            public sealed class Insert : Java.Lang.Object
            {
                public const string Name = "name";
                public const string Company = "company";
                public const string Email = "email";
                public const string EmailType = "email_type";
                public const string Phone = "phone";
                public const string PhoneType = "phone_type";
                public const string SecondaryPhone = "secondary_phone";
                public const string SecondaryPhoneType = "secondary_phone_type";
                public const string TertiaryPhone = "tertiary_phone";
                public const string TertiaryPhoneType = "tertiary_phone_type";
                public const string Notes = "notes";
            }
        }

        public sealed class RawContacts : Java.Lang.Object
        {
            public const string ContentType = "vnd.android.cursor.dir/raw_contact";
        }
    }

    public sealed class MediaStore : Java.Lang.Object
    {
        public sealed class Images : Java.Lang.Object
        {
            public sealed class Media : Java.Lang.Object
            {
                public static Uri ExternalContentUri => Uri.Parse("content://media/external/images/media");
            }
        }

        public sealed class MediaColumns
        {
            public const string Data = "_data";
        }
    }

    public static class OpenableColumns
    {
        public const string DisplayName = "_display_name";
    }
}

namespace Android.Telephony
{
    public enum PhoneType
    {
        None = 0
    }

    public class TelephonyManager : Java.Lang.Object
    {
        public PhoneType PhoneType => (PhoneType)1;
    }
}

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Sp = 2
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int HeightPixels { get; set; }

        public int WidthPixels { get; set; }

        public float Density { get; set; }

        public float Xdpi { get; set; }

        public float Ydpi { get; set; }
    }
}
