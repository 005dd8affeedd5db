/*
 * Sets the localized resource culture and a navigation stack rooted at MainPage. It holds the last
 * opened and last converted files between pages. It also passes conversion start and save requests
 * on to the current page and the platform delegate.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using pdfConversion.Common;
using pdfConversion.ResX;
using Xamarin.Forms;

namespace pdfConversion
{
    public class App : Application
    {
        public App()
        {
            string cultureStr = DependencyService.Get<IAppDelegator>().GetCurrentLocale();
            // The platform locale string must be a name CultureInfo accepts; an unknown name
            // throws during app construction.
            AppResources.Culture = new CultureInfo(cultureStr);

            MainPage = new NavigationPage(new MainPage());
        }

        /// <summary>
        /// ConversionPage.DoConversion reads and clears LastOpenFile, then fills LastSaveFile for
        /// the platform save step.
        /// </summary>
        public FileInfo LastOpenFile { get; set; }
        public FileInfo LastSaveFile { get; set; }

        public static App Instance
        {
            get
            {
                return Application.Current as App;
            }
        }

        /// <summary>
        /// Does nothing unless MainPage is the top page of the navigation stack.
        /// </summary>
        public void ContinueFileSelection(EnmConversionType ct)
        {
            var navPage = (NavigationPage)MainPage;

            MainPage mainPage = navPage.CurrentPage as MainPage;

            if (mainPage != null)
            {
                mainPage.StartConversion(ct);
            }
        }

        /// <summary>
        /// Passes the conversion type to the platform save routine, then pops the top page, which
        /// is ConversionPage when OnAppearing calls this.
        /// </summary>
        public async Task SaveFile(EnmConversionType ct)
        {
            var fsArg = new FileSaveEventArgs()
            {
                ConversionType = ct
            };

            DependencyService.Get<IAppDelegator>().SaveFile(fsArg);

            var navPage = (NavigationPage)MainPage;
            await navPage.PopAsync();
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
