/*
 * Shows help.html from the base address supplied by the platform delegate in a WebView that fills
 * the page. The page is titled with the app name.
 */
using Xamarin.Forms;

namespace pdfConversion
{
    public class HelpPage : ContentPage
    {
        public HelpPage()
        {
            this.Title = pdfConversion.ResX.AppResources.APP_NAME;

            var webView = new WebView();
            webView.HorizontalOptions = LayoutOptions.FillAndExpand;
            webView.VerticalOptions = LayoutOptions.FillAndExpand;
            var baseUri = DependencyService.Get<IAppDelegator>().GetBaseUri();
            // The base URI is joined with no separator, so it must end with a slash for help.html
            // to resolve under it.
            webView.Source = baseUri + "help.html";

            // The outer stack holds one filling stack that contains only the WebView.
            var stack = new StackLayout
            {
                Children =
                    {
                        new StackLayout
                            {
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                Children =
                                    {
                                        webView
                                    }
                            }
                    }
            };

            this.Content = stack;
        }
    }
}
