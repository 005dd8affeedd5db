// Stand-in for Mono.Android (Android is a device, not served here): only the members that the head calls.
// What a device does is left to the phone (Phone.cs): it shows the dialogs, opens the file picker, grants permissions,
// prints what an intent would open, and holds the preferences and the storage folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using PhoneHost;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string AccessNetworkState = "android.permission.ACCESS_NETWORK_STATE";
            public const string Internet = "android.permission.INTERNET";
        }
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";

        public string PackageName => Phone.Current.PackageName;

        /// <summary>
        /// Returns the same object, unlike Android, where ApplicationContext is the application's
        /// single context rather than the calling activity.
        /// </summary>
        public Context ApplicationContext => this;

        public Context BaseContext => this;

        public PackageManager PackageManager { get; } = new PackageManager();

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public Java.Lang.Object GetSystemService(string name)
        {
            // Any name other than layout_inflater gives null in this stub, unlike Android, which
            // returns a service for each of its defined service names.
            return name == LayoutInflaterService ? new Android.Views.LayoutInflater() : null;
        }
    }

    public class ContentResolver
    {
        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            return File.OpenRead(uri.Path);
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public Intent(string action = null, Android.Net.Uri data = null)
        {
            Action = action;
            Data = data;
        }

        public string Action { get; private set; }

        public Android.Net.Uri Data { get; set; }

        public string Type { get; private set; }

        public List<string> Categories { get; } = new List<string>();

        public Dictionary<string, object> Extras { get; } = new Dictionary<string, object>();

        public static Intent CreateChooser(Intent target, string title)
        {
            return new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent AddCategory(string category)
        {
            Categories.Add(category);
            return this;
        }

        public Intent PutExtra(string name, object value)
        {
            Extras[name] = value;
            return this;
        }

        public override string ToString()
        {
            var extras = Extras.Select(e => " " + e.Key.Split('.').Last() + "=" + e.Value);
            return Action + (Type == null ? "" : " type=" + Type) + (Data == null ? "" : " " + Data) + string.Concat(extras);
        }
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutInt(string key, int value);

        ISharedPreferencesEditor PutLong(string key, long value);

        ISharedPreferencesEditor PutBoolean(string key, bool value);

        bool Commit();
    }

    public interface ISharedPreferences
    {
        bool GetBoolean(string key, bool defValue);

        int GetInt(string key, int defValue);

        long GetLong(string key, long defValue);

        ISharedPreferencesEditor Edit();
    }

    /// <summary>Preferences kept by the phone; an editor's changes land on Commit.</summary>
    internal class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        private readonly Dictionary<string, object> values;
        private readonly Dictionary<string, object> changes = new Dictionary<string, object>();

        public SharedPreferences(Dictionary<string, object> values)
        {
            this.values = values;
        }

        public bool GetBoolean(string key, bool defValue) => get(key, defValue);

        public int GetInt(string key, int defValue) => get(key, defValue);

        public long GetLong(string key, long defValue) => get(key, defValue);

        public ISharedPreferencesEditor Edit() => new SharedPreferences(values);

        public ISharedPreferencesEditor PutInt(string key, int value) => put(key, value);

        public ISharedPreferencesEditor PutLong(string key, long value) => put(key, value);

        public ISharedPreferencesEditor PutBoolean(string key, bool value) => put(key, value);

        public bool Commit()
        {
            foreach (var change in changes)
            {
                values[change.Key] = change.Value;
            }

            return true;
        }

        private T get<T>(string key, T defValue)
        {
            return values.TryGetValue(key, out var value) ? (T)value : defValue;
        }

        private ISharedPreferencesEditor put(string key, object value)
        {
            changes[key] = value;
            return this;
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public class ResolveInfo : Java.Lang.Object
    {
    }

    public class PackageManager
    {
        /// <summary>The phone has one activity that answers: its file picker, for GET_CONTENT.</summary>
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, int flags)
        {
            var found = new List<ResolveInfo>();
            if (intent.Action == Intent.ActionGetContent)
            {
                found.Add(new ResolveInfo());
            }

            return found;
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly System.Uri uri;

        private Uri(string text)
        {
            uri = new System.Uri(text);
        }

        public string Path => System.Uri.UnescapeDataString(uri.AbsolutePath);

        public string LastPathSegment => System.IO.Path.GetFileName(Path);

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public static Uri FromFile(Java.IO.File file)
        {
            return new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri);
        }

        public override string ToString()
        {
            return uri.OriginalString;
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        Kitkat = 19,
        M = 23,
        N = 24,
        P = 28
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
        public const string DirectoryDocuments = "Documents";

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            // Returns a folder inside the phone's temporary storage directory rather than the
            // device's shared external storage.
            return new Java.IO.File(System.IO.Path.Combine(Phone.Current.Storage, type));
        }
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
        {
            return new SharedPreferences(Phone.Current.Preferences);
        }
    }
}

namespace Android.Runtime
{
    public static class Extensions
    {
        public static T JavaCast<T>(this Java.Lang.Object instance) where T : Java.Lang.Object
        {
            // A plain C# cast that throws InvalidCastException on a type mismatch, unlike
            // Mono.Android, which can wrap the Java object in a different binding type.
            return (T)instance;
        }
    }
}

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
    }
}

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public void Finish()
        {
            Phone.Current.Close(this);
        }

        internal void Create(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        internal void SendActivityResult(int requestCode, Result resultCode, Intent data)
        {
            OnActivityResult(requestCode, resultCode, data);
        }

        public void StartActivity(Intent intent)
        {
            Phone.Current.Open(intent);
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Phone.Current.OpenForResult(this, intent, requestCode);
        }

        public Permission CheckSelfPermission(string permission)
        {
            return Phone.Current.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
        }

        public void RequestPermissions(string[] permissions, int requestCode)
        {
            // The answer comes at once from Phone.Grant, with no dialog, and no result callback
            // follows. Android instead asks the user and later calls OnRequestPermissionsResult.
            Phone.Current.Grant(permissions);
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
    }

    public class Dialog
    {
        internal string Title;
        internal string Message;
        internal readonly List<(string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons = new List<(string, EventHandler<DialogClickEventArgs>)>();

        public void Show()
        {
            Phone.Current.Show(Title, Message, Buttons.Select(b => (b.Text, (Action)(() => b.Handler(this, new DialogClickEventArgs())))).ToArray(), null);
        }
    }

    public class AlertDialog : Dialog
    {
        public class Builder
        {
            private readonly AlertDialog dialog = new AlertDialog();
            private (string, EventHandler<DialogClickEventArgs>)? positive, neutral, negative;

            public Builder(Context context)
            {
            }

            public Builder SetTitle(string title)
            {
                dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.Message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                positive = (text, handler);
                return this;
            }

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                neutral = (text, handler);
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                negative = (text, handler);
                return this;
            }

            public AlertDialog Create()
            {
                dialog.Buttons.AddRange(new[] { positive, neutral, negative }.Where(b => b != null).Select(b => b.Value));
                return dialog;
            }
        }
    }
}
