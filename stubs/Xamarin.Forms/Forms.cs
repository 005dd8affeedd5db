// Stand-in for Xamarin.Forms, which is not served here: only the members that the app and its Android head call.
// Pages, views and cells hold what the app sets; the platform (Forms.Init of the Android stand-in) runs the main
// thread, shows the pages and answers alerts and action sheets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    /// <summary>
    /// What the platform does for Forms: its main thread, and the dialogs that it shows and answers with the button chosen.
    /// </summary>
    public interface IPlatformServices
    {
        void BeginInvokeOnMainThread(Action action);

        Task<string> Ask(string title, string message, string cancel, string[] buttons);
    }

    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; set; }

        public Page MainPage { get; set; }

        internal void SendStart()
        {
            OnStart();
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnSleep()
        {
        }

        protected virtual void OnResume()
        {
        }
    }

    public interface INavigation
    {
        Task PushAsync(Page page);

        Task<Page> PopAsync();
    }

    public class Page
    {
        internal NavigationPage Host;

        public string Title { get; set; }

        public INavigation Navigation => Host;

        internal void SendAppearing()
        {
            OnAppearing();
        }

        public bool SendBackButtonPressed()
        {
            return OnBackButtonPressed();
        }

        protected virtual void OnAppearing()
        {
        }

        protected virtual bool OnBackButtonPressed()
        {
            return false;
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            return Device.PlatformServices.Ask(title, message, cancel, new string[0]);
        }

        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            return await Device.PlatformServices.Ask(title, message, cancel, new[] { accept }) == accept;
        }

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            var all = destruction == null ? buttons : new[] { destruction }.Concat(buttons).ToArray();
            return Device.PlatformServices.Ask(title, null, cancel, all);
        }
    }

    public class ContentPage : Page
    {
        public View Content { get; set; }
    }

    public class NavigationPage : Page, INavigation
    {
        private readonly List<Page> stack = new List<Page>();

        public NavigationPage(Page root)
        {
            Host = this;
            root.Host = this;
            stack.Add(root);
        }

        public Page CurrentPage => stack[stack.Count - 1];

        public Task PushAsync(Page page)
        {
            page.Host = this;
            stack.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync()
        {
            if (stack.Count < 2)
            {
                return Task.FromResult<Page>(null);
            }

            var page = CurrentPage;
            stack.Remove(page);
            CurrentPage.SendAppearing();
            return Task.FromResult(page);
        }

        protected override void OnAppearing()
        {
            CurrentPage.SendAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage.SendBackButtonPressed())
            {
                return true;
            }

            if (stack.Count < 2)
            {
                return false;
            }

            PopAsync();
            return true;
        }
    }

    public struct LayoutOptions
    {
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions();
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions();
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions();
    }

    public struct Color
    {
        public static readonly Color Black = new Color();
        public static readonly Color Default = new Color();
    }

    public enum NamedSize
    {
        Default,
        Micro,
        Small,
        Medium,
        Large
    }

    public class View
    {
        public LayoutOptions HorizontalOptions { get; set; }

        public LayoutOptions VerticalOptions { get; set; }
    }

    public class Label : View
    {
        public string Text { get; set; }

        public double FontSize { get; set; }
    }

    public class ActivityIndicator : View
    {
        public bool IsRunning { get; set; }

        public Color Color { get; set; }
    }

    public class StackLayout : View
    {
        public IList<View> Children { get; } = new List<View>();
    }

    public class WebView : View
    {
        public string Source { get; set; }
    }

    public enum TableIntent
    {
        Menu,
        Settings,
        Form,
        Data
    }

    public class TableView : View
    {
        public TableIntent Intent { get; set; }

        public bool HasUnevenRows { get; set; }

        public TableRoot Root { get; set; }
    }

    public class TableRoot : List<TableSection>
    {
    }

    public class TableSection : List<ImageCell>
    {
        public TableSection(string title)
        {
            Title = title;
        }

        public string Title { get; }
    }

    public class ImageCell
    {
        public ImageSource ImageSource { get; set; }

        public string Text { get; set; }

        public string Detail { get; set; }

        public ICommand Command { get; set; }
    }

    public class ImageSource
    {
        public string File { get; private set; }

        public static ImageSource FromFile(string file)
        {
            return new ImageSource { File = file };
        }
    }

    public class Command : ICommand
    {
        private readonly Action execute;

        public Command(Action execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute();
        }
    }

    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";
        public const string UWP = "UWP";

        public static string RuntimePlatform { get; set; }

        public static IPlatformServices PlatformServices { get; set; }

        public static void BeginInvokeOnMainThread(Action action)
        {
            PlatformServices.BeginInvokeOnMainThread(action);
        }

        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            return new double[] { 14, 10, 14, 17, 22 }[(int)size];
        }

        public static T OnPlatform<T>(T iOS = default, T Android = default, T WinPhone = default)
        {
            return RuntimePlatform == Device.iOS ? iOS : RuntimePlatform == Device.Android ? Android : WinPhone;
        }
    }

    /// <summary>
    /// Hands back the one instance of a registered type that implements the type asked for.
    /// </summary>
    public static class DependencyService
    {
        private static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static void Register<T>() where T : class
        {
            instances[typeof(T)] = null;
        }

        public static T Get<T>() where T : class
        {
            var type = instances.Keys.FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
            if (type == null)
            {
                return null;
            }

            return (T)(instances[type] ??= Activator.CreateInstance(type, true));
        }
    }
}
