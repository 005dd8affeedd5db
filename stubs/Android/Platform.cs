// Stand-in for AndroidX's FileProvider and for Xamarin.Forms' Android platform (Forms.Init and the activity that
// loads an Application), which are not served here.
using Android.App;
using Android.Content;
using Android.OS;
using PhoneHost;

namespace AndroidX.Core.Content
{
    public static class FileProvider
    {
        /// <summary>A content Uri for a file, under an authority that the manifest declares with its paths meta-data.</summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            if (!Phone.Current.Providers.Contains(authority))
            {
                throw new System.ArgumentException("Couldn't find meta-data for provider with authority " + authority);
            }

            // Only the file name is used and any folder is accepted, unlike AndroidX, which
            // requires a configured root.
            return Android.Net.Uri.Parse("content://" + authority + "/" + System.Uri.EscapeDataString(file.Name));
        }
    }
}

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            Device.RuntimePlatform = Device.Android;
            Device.PlatformServices = Phone.Current;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        internal Application Application { get; private set; }

        protected void LoadApplication(Application application)
        {
            Application = application;
            Phone.Current.Show(this);
            application.MainPage.SendAppearing();
            application.SendStart();
        }

        public override void OnBackPressed()
        {
            if (!Application.MainPage.SendBackButtonPressed())
            {
                base.OnBackPressed();
            }
        }
    }
}
