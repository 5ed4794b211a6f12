// Stand-in for Xamarin.Android's Mono.Android, i.e. the Android OS and device, which this machine
// cannot run. It holds only the types and members the app calls, plus what a device does around
// them: the main thread (Looper), the activity back stack and the layout inflater that
// stubs/Device drives.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Activity : Context
    {
        /// <summary>The back stack, the top activity last.</summary>
        public static readonly List<Activity> Stack = new List<Activity>();
        public static Activity Top => Stack.LastOrDefault();
        /// <summary>Where the device tells its Toasts, the intents it would open and crashes.</summary>
        public static Action<string> Output = Console.WriteLine;

        public Intent Intent { get; set; }
        public View ContentView { get; private set; }
        public string Label => GetType().GetCustomAttribute<ActivityAttribute>()?.Label;

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        internal void Create() => OnCreate(null);

        public void Finish() => Stack.Remove(this);

        /// <summary>Inflates Resources/layout/NAME.axml, embedded in the app, NAME from its Resource.Layout.</summary>
        public void SetContentView(int layoutResID)
        {
            var name = ResourceField("Layout", f => (int)f.GetRawConstantValue() == layoutResID).Name;
            using (var stream = GetType().Assembly.GetManifestResourceStream("Resources/layout/" + name + ".axml"))
                ContentView = Inflate(XElement.Load(stream));
        }

        public T FindViewById<T>(int id) where T : View =>
            ContentView?.Descendants.FirstOrDefault(v => v.IdName != null && v.Id == id) as T;

        View Inflate(XElement element)
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var id = ((string)element.Attribute(android + "id"))?.Replace("@+id/", "");
            var view = id == null ? new View()
                : (View)Activator.CreateInstance(typeof(View).Assembly.GetType("Android.Widget." + element.Name.LocalName, true));
            if (id != null)
            {
                view.IdName = id;
                view.Id = (int)ResourceField("Id", f => f.Name == id).GetRawConstantValue();
            }
            if (view is TextView textView)
                textView.Text = (string)element.Attribute(android + "text") ?? string.Empty;
            view.Children.AddRange(element.Elements().Select(Inflate));
            return view;
        }

        FieldInfo ResourceField(string kind, Func<FieldInfo, bool> match) =>
            GetType().Assembly.GetTypes().Single(t => t.Name == kind && t.DeclaringType?.Name == "Resource")
                .GetFields().FirstOrDefault(match) ?? throw new InvalidOperationException("No Resource." + kind + " for the layout");
    }

    public class ProgressDialog
    {
        /// <summary>How many dialogs are up; the device is settled only when none is.</summary>
        public static int Showing;
        int up = 1;

        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
        {
            Interlocked.Increment(ref Showing);
            return new ProgressDialog();
        }

        public void Dismiss()
        {
            if (Interlocked.Exchange(ref up, 0) == 1)
                Interlocked.Decrement(ref Showing);
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string ConnectivityService = "connectivity";

        public Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();

        public object GetSystemService(string name) =>
            name == ConnectivityService ? new Android.Net.ConnectivityManager() : null;

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        /// <summary>An activity's intent puts it on top and runs its OnCreate on the main thread;
        /// any other intent is told as what the device would open.</summary>
        public void StartActivity(Intent intent)
        {
            if (intent.Component == null)
            {
                Activity.Output("Opens: " + intent);
                return;
            }
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            Activity.Stack.Add(activity);
            Looper.MainLooper.Run(activity.Create);
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        NewTask = 0x10000000,
        NoHistory = 0x40000000,
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionChooser = "android.intent.action.CHOOSER";

        readonly Dictionary<string, string> extras = new Dictionary<string, string>();
        Android.Net.Uri data;
        string type;
        Intent target;

        public Intent(string action) { Action = action; }
        public Intent(Context packageContext, Type type) { Component = type; }

        public string Action { get; }
        public Type Component { get; }
        public ActivityFlags Flags { get; private set; }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => extras.TryGetValue(name, out var value) ? value : null;

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            this.data = data;
            this.type = type;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags) => SetFlags(Flags | flags);

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser) { target = target }.PutExtra("android.intent.extra.TITLE", title);

        public override string ToString() =>
            string.Join(" ", new object[] { Action, GetStringExtra("android.intent.extra.TITLE"), data, type, target }.Where(o => o != null));
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }
}

namespace Android.Content.PM
{
    /// <summary>Declared so that the app's "using Android.Content.PM;" compiles.</summary>
    public enum ScreenOrientation { Unspecified = -1 }
}

namespace Android.Gestures
{
    /// <summary>Declared so that the app's "using Android.Gestures;" compiles.</summary>
    public class Gesture { }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}

namespace Android.OS
{
    public class Bundle { }

    public static class Environment
    {
        /// <summary>The device's shared storage: the folder sdcard in this machine's temporary folder, made when asked for.</summary>
        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                var file = new Java.IO.File(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sdcard"));
                file.Mkdir();
                return file;
            }
        }
    }

    /// <summary>The device's main thread: OnCreate, clicks and posted continuations run on it one after
    /// another, under it as SynchronizationContext, as on a phone.</summary>
    public class Looper : SynchronizationContext
    {
        public static readonly Looper MainLooper = new Looper();

        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        int pending;

        Looper()
        {
            new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var action in queue.GetConsumingEnumerable())
                {
                    try { action(); }
                    catch (Exception e) { Activity.Output("FATAL EXCEPTION: " + e); }
                    Interlocked.Decrement(ref pending);
                }
            }) { IsBackground = true, Name = "main" }.Start();
        }

        public override void Post(SendOrPostCallback d, object state) => Run(() => d(state));

        public override SynchronizationContext CreateCopy() => this;

        public void Run(Action action)
        {
            Interlocked.Increment(ref pending);
            queue.Add(action);
        }

        /// <summary>Waits until no progress dialog is up and nothing is queued, and that still holds
        /// after a short grace, since a task's continuation is posted just after its dialog goes.</summary>
        public void WaitUntilSettled()
        {
            var settledSince = DateTime.UtcNow;
            for (var deadline = DateTime.UtcNow.AddSeconds(60); DateTime.UtcNow < deadline; Thread.Sleep(20))
            {
                if (pending > 0 || ProgressDialog.Showing > 0)
                    settledSince = DateTime.UtcNow;
                else if (DateTime.UtcNow - settledSince > TimeSpan.FromMilliseconds(250))
                    return;
            }
        }
    }
}

namespace Android.Net
{
    public class ConnectivityManager
    {
        /// <summary>Set when the device starts without a network.</summary>
        public static bool Offline;

        public NetworkInfo ActiveNetworkInfo => Offline ? null : new NetworkInfo();
    }

    public class NetworkInfo
    {
        public bool IsConnected => true;
    }

    public class Uri
    {
        readonly string uriString;

        Uri(string uriString) { this.uriString = uriString; }

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.Path);

        public override string ToString() => uriString;
    }
}

namespace Android.Util
{
    /// <summary>A phone's screen: 1080 by 1920 pixels at density 3.</summary>
    public class DisplayMetrics
    {
        public float Density => 3f;
        public int WidthPixels => 1080;
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b) { R = (byte)r; G = (byte)g; B = (byte)b; }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public override string ToString() => $"#{R:X2}{G:X2}{B:X2}";
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable { }
}

namespace Android.Views
{
    public class View
    {
        public int Id { get; set; }
        /// <summary>The name of android:id in the layout; null for a plain container.</summary>
        public string IdName { get; set; }
        public List<View> Children { get; } = new List<View>();
        public IEnumerable<View> Descendants => new[] { this }.Concat(Children.SelectMany(c => c.Descendants));

        public event EventHandler Click;

        public virtual bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        string text;

        /// <summary>New text in an edit field hides its error, as when the user types.</summary>
        public string Text
        {
            get => text;
            set
            {
                text = value;
                if (this is EditText)
                    Error = null;
            }
        }
        public string Error { get; set; }
        public Color? TextColor { get; private set; }
        public int MaxWidth { get; private set; }

        public void SetError(string error, Drawable icon) => Error = error;
        public void SetTextColor(Color color) => TextColor = color;
        public void SetMaxWidth(int maxpixels) => MaxWidth = maxpixels;
    }

    public class EditText : TextView { }

    public class Button : TextView { }

    public class CompoundButton : Button
    {
        public bool Checked { get; set; }

        public override bool PerformClick()
        {
            Checked = !Checked;
            return base.PerformClick();
        }
    }

    public class CheckBox : CompoundButton { }

    public class RadioButton : CompoundButton { }

    public class DatePicker : View
    {
        DateTime dateTime;

        /// <summary>A date picker holds a day, so the time of day is dropped.</summary>
        public DateTime DateTime { get => dateTime; set => dateTime = value.Date; }
    }

    public enum ToastLength { Short, Long }

    public class Toast
    {
        string text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };

        public void Show() => Activity.Output("Toast: " + text);
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string pathname) { Path = pathname; }

        public string Path { get; }

        public bool Exists() => System.IO.Directory.Exists(Path) || System.IO.File.Exists(Path);

        public bool Mkdir() => !Exists() && System.IO.Directory.CreateDirectory(Path).Exists;
    }
}

namespace Java.Security
{
    /// <summary>Declared so that the app's "using Java.Security;" compiles.</summary>
    public class KeyStore { }
}
