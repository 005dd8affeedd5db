// The phone: a stand-in for the Android device that hosts the app. It reads the head's manifest, starts its launcher
// activity, runs the main thread, prints the current page and every dialog, sheet, picker and chooser, and takes one
// line at a time: a number taps that row or answers the open dialog or sheet, a path answers the file picker, `back`
// presses back. Its storage is a folder of this machine.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace PhoneHost
{
    public class Phone : IPlatformServices
    {
        private static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        private static readonly string[] dangerousPermissions = { Android.Manifest.Permission.WriteExternalStorage };

        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly TextWriter output;
        private readonly Type launcher;
        private readonly List<string> declared;
        private readonly List<Prompt> prompts = new List<Prompt>();
        private readonly List<ImageCell> rows = new List<ImageCell>();
        private FormsAppCompatActivity foreground;
        private string lastScreen;

        public Phone(TextWriter output)
        {
            Current = this;
            this.output = output;
            Storage = Directory.CreateTempSubdirectory("phone-").FullName;
            var manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root;
            PackageName = (string)manifest.Attribute("package");
            Providers = manifest.Descendants("provider").Where(p => p.Elements("meta-data").Any(m => (string)m.Attribute(android + "name") == "android.support.FILE_PROVIDER_PATHS")).Select(p => (string)p.Attribute(android + "authorities")).ToList();
            declared = manifest.Elements("uses-permission").Select(p => (string)p.Attribute(android + "name")).ToList();
            Granted = new HashSet<string>(declared.Except(dangerousPermissions));
            var activity = manifest.Descendants("activity").First(a => a.Descendants("category").Any(c => (string)c.Attribute(android + "name") == "android.intent.category.LAUNCHER"));
            launcher = Type.GetType((string)activity.Attribute(android + "name") + ", " + PackageName, true);
            new Thread(loop) { IsBackground = true }.Start();
            output.WriteLine("storage: " + Storage);
        }

        public static Phone Current { get; private set; }

        public event Action Closed;

        public string Storage { get; }

        public string PackageName { get; }

        public List<string> Providers { get; }

        public HashSet<string> Granted { get; }

        public Dictionary<string, object> Preferences { get; } = new Dictionary<string, object>();

        /// <summary>Starts the launcher activity, with a document handed to it (as "Open with" does) when one is given.</summary>
        public void Start(string document = null)
        {
            Post(() =>
            {
                var activity = (Activity)Activator.CreateInstance(launcher);
                activity.Intent = document == null
                    ? new Intent("android.intent.action.MAIN")
                    : new Intent(Intent.ActionView, Android.Net.Uri.FromFile(new Java.IO.File(document)));
                activity.Create(null);
            });
        }

        public void Input(string line)
        {
            Post(() => answer(line.Trim()));
        }

        public void Post(Action action)
        {
            queue.Add(action);
        }

        public void BeginInvokeOnMainThread(Action action)
        {
            Post(action);
        }

        public Task<string> Ask(string title, string message, string cancel, string[] buttons)
        {
            var chosen = new TaskCompletionSource<string>();
            var all = cancel == null ? buttons : buttons.Append(cancel);
            Show(title, message, all.Select(b => (b, (Action)(() => chosen.SetResult(b)))).ToArray(), () => chosen.SetResult(cancel));
            return chosen.Task;
        }

        public void Show(string title, string message, (string Text, Action Chosen)[] buttons, Action back)
        {
            prompts.Add(new Prompt { Title = title, Message = message, Buttons = buttons, Back = back });
        }

        internal void Show(FormsAppCompatActivity activity)
        {
            foreground = activity;
        }

        internal void Close(Activity activity)
        {
            // The activity argument is ignored: finishing any activity ends the app, whereas
            // Android returns to the activity beneath it.
            foreground = null;
            output.WriteLine("[app closed]");
            Closed?.Invoke();
        }

        internal void Grant(string[] permissions)
        {
            foreach (var permission in permissions)
            {
                // Any declared permission is granted at once with no dialog, unlike Android, which
                // asks the user; undeclared ones are denied, as on Android.
                var granted = declared.Contains(permission) && Granted.Add(permission);
                output.WriteLine("[permission " + (granted ? "granted" : "denied") + "] " + permission);
            }
        }

        internal void Open(Intent intent)
        {
            if (intent.Action == Intent.ActionChooser)
            {
                output.WriteLine("[chooser] " + intent.Extras[Intent.ExtraTitle] + ": " + intent.Extras[Intent.ExtraIntent]);
            }
            else
            {
                // The intent is only printed and no activity starts, unlike Android.
                output.WriteLine("[opens] " + intent);
            }
        }

        internal void OpenForResult(Activity activity, Intent intent, int requestCode)
        {
            var target = (Intent)intent.Extras.GetValueOrDefault(Intent.ExtraIntent, intent);
            if (target.Action != Intent.ActionGetContent)
            {
                // These intents never deliver a result, whereas Android calls back with one when
                // the started activity finishes.
                Open(intent);
                return;
            }

            prompts.Add(new Prompt
            {
                Title = "[file picker] " + intent.Extras.GetValueOrDefault(Intent.ExtraTitle) + " (" + target.Type + "): type the path of a file",
                Buttons = new (string, Action)[0],
                Picked = path => activity.SendActivityResult(requestCode, Result.Ok, new Intent(null, Android.Net.Uri.FromFile(new Java.IO.File(path)))),
                Back = () => activity.SendActivityResult(requestCode, Result.Canceled, null)
            });
        }

        private void answer(string line)
        {
            var prompt = prompts.LastOrDefault();
            if (line == "back")
            {
                if (prompt != null)
                {
                    prompts.Remove(prompt);
                    prompt.Back?.Invoke();
                }
                else
                {
                    foreground?.OnBackPressed();
                }
            }
            else if (prompt?.Picked != null)
            {
                if (!File.Exists(line))
                {
                    output.WriteLine("no such file: " + line);
                    return;
                }

                prompts.Remove(prompt);
                // The app gets a file Uri of the typed path, whereas Android's picker usually
                // returns a content Uri.
                prompt.Picked(Path.GetFullPath(line));
            }
            else if (int.TryParse(line, out int number) && number > 0 && number <= (prompt?.Buttons.Length ?? rows.Count))
            {
                if (prompt != null)
                {
                    prompts.Remove(prompt);
                    prompt.Buttons[number - 1].Chosen();
                }
                else
                {
                    rows[number - 1].Command?.Execute(null);
                }
            }
            else
            {
                output.WriteLine("type a number shown, a path for the file picker, or back");
            }
        }

        private void loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThread(this));
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // The crash is printed and the app keeps running, unlike Android, which ends
                    // the process on an unhandled exception.
                    output.WriteLine("[crash] " + e);
                }

                render();
            }
        }

        private void render()
        {
            var screen = new StringBuilder();
            rows.Clear();
            var app = foreground?.Application;
            if (app != null)
            {
                var page = app.MainPage is NavigationPage navigation ? navigation.CurrentPage : app.MainPage;
                screen.AppendLine("== " + page.Title + " ==");
                draw((page as ContentPage)?.Content, screen);
            }

            foreach (var prompt in prompts)
            {
                screen.AppendLine("-- " + prompt.Title + " --");
                if (!string.IsNullOrEmpty(prompt.Message))
                {
                    screen.AppendLine(prompt.Message);
                }

                for (int i = 0; i < prompt.Buttons.Length; i++)
                {
                    screen.AppendLine("  " + (i + 1) + ". " + prompt.Buttons[i].Text.Trim());
                }
            }

            var text = screen.ToString();
            if (text != lastScreen)
            {
                lastScreen = text;
                output.WriteLine(text);
            }
        }

        private void draw(View view, StringBuilder screen)
        {
            switch (view)
            {
                case StackLayout stack:
                    foreach (var child in stack.Children)
                    {
                        draw(child, screen);
                    }
                    break;
                case Label label:
                    screen.AppendLine(label.Text);
                    break;
                case ActivityIndicator indicator:
                    screen.AppendLine(indicator.IsRunning ? "(working)" : "");
                    break;
                case TableView table:
                    foreach (var section in table.Root)
                    {
                        screen.AppendLine(section.Title);
                        foreach (var cell in section)
                        {
                            rows.Add(cell);
                            screen.AppendLine("  " + rows.Count + ". " + cell.Text + ": " + cell.Detail);
                        }
                    }
                    break;
                case WebView web:
                    var asset = web.Source.Replace("file:///android_asset/", AppContext.BaseDirectory + "Assets/");
                    var html = Regex.Replace(File.ReadAllText(asset), "<[^>]*>", "");
                    screen.AppendLine(Regex.Replace(html, @"\s*\n\s*", "\n").Trim());
                    break;
                case null:
                    break;
                default:
                    // the app's only other view is its ad banner (MBDAdControl), which an ad SDK would draw
                    screen.AppendLine("[ad]");
                    break;
            }
        }

        private class Prompt
        {
            public string Title;
            public string Message;
            public (string Text, Action Chosen)[] Buttons;
            public Action<string> Picked;
            public Action Back;
        }

        private class MainThread : SynchronizationContext
        {
            private readonly Phone phone;

            public MainThread(Phone phone)
            {
                this.phone = phone;
            }

            public override void Post(SendOrPostCallback callback, object state)
            {
                phone.Post(() => callback(state));
            }
        }
    }
}
