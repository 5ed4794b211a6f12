// stubs/Device: the start. It stands in for the phone: it launches the app's MainLauncher activity
// on the stand-in Android device (stubs/Android), then reads one command a line from standard input
// (type ID TEXT, click ID, date ID YYYY-MM-DD, back, show) and, once the app has settled, prints
// the screen. Toasts and the intents the phone would open are printed as they happen.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Stubs
{
    public static class Device
    {
        public static void Main(string[] args)
        {
            Launch(args.Contains("--offline"));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                    continue;
                Run(line);
                Console.Write(Screen());
            }
        }

        /// <summary>Starts the app afresh: an empty back stack, then its MainLauncher activity.</summary>
        public static void Launch(bool offline)
        {
            ConnectivityManager.Offline = offline;
            Activity.Stack.Clear();
            new Context().StartActivity(typeof(SeiMobile.Droid.Main).Assembly.GetTypes()
                .Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
            Looper.MainLooper.WaitUntilSettled();
        }

        /// <summary>Runs one command on the main thread, then waits until the app has settled.</summary>
        public static void Run(string line)
        {
            var words = line.Trim().Split(' ', 3);
            var text = words.Length > 2 ? words[2] : string.Empty;
            var view = words.Length > 1 ? Activity.Top?.ContentView?.Descendants.FirstOrDefault(v => v.IdName == words[1]) : null;
            Action action;
            if (words[0] == "back")
                action = () => Activity.Top?.Finish();
            else if (words[0] == "show")
                action = () => { };
            else if (view == null)
                action = () => Activity.Output("No view " + line.Substring(words[0].Length).Trim() + " on this screen");
            else if (words[0] == "type" && view is TextView textView)
                action = () => textView.Text = text;
            else if (words[0] == "click")
                action = () => view.PerformClick();
            else if (words[0] == "date" && view is DatePicker datePicker && DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                action = () => datePicker.DateTime = date;
            else
                action = () => Activity.Output("Not a command: " + line);
            Looper.MainLooper.Run(action);
            Looper.MainLooper.WaitUntilSettled();
        }

        /// <summary>The top activity's label, then each view that has an id, with its text, checked state and error.</summary>
        public static string Screen()
        {
            var activity = Activity.Top;
            if (activity == null)
                return "(no activity: the app is closed)\n";
            var screen = new StringBuilder($"== {activity.Label} ({activity.GetType().Name}) ==\n");
            foreach (var view in activity.ContentView?.Descendants.Where(v => v.IdName != null) ?? Enumerable.Empty<View>())
            {
                screen.Append("  ").Append(view.IdName);
                if (view is CompoundButton button)
                    screen.Append(button.Checked ? " [x]" : " [ ]");
                if (view is TextView textView)
                    screen.Append(": \"").Append(textView.Text).Append('"')
                        .Append(textView.TextColor == null ? "" : " color " + textView.TextColor)
                        .Append(textView.Error == null ? "" : " error: " + textView.Error);
                if (view is DatePicker datePicker)
                    screen.Append(": ").Append(datePicker.DateTime.ToString("yyyy-MM-dd"));
                screen.Append('\n');
            }
            return screen.ToString();
        }
    }
}
