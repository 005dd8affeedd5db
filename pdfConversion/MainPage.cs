/*
 * Builds the start screen as a table of conversion actions. Each action asks the platform service
 * resolved through DependencyService to open a file picker filtered to the valid source extensions
 * for its target. Off iOS, an extra action hands this page to the platform, and non-premium users
 * also get an ad view below the table. StartConversion pushes a ConversionPage for a chosen type.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using SelroZa.Conversion.Document;
using pdfConversion.Common;
using pdfConversion.ResX;
using Xamarin.Forms;

namespace pdfConversion
{
    public class MainPage : ContentPage
    {
        public MainPage()
        {
            this.Title = AppResources.APP_NAME;
            TableSection actionsSection = new TableSection(AppResources.ACTIONS)
            {
                new ImageCell
                {
                    // Device.OnPlatform picks the image for the running platform; Windows Phone
                    // needs the Assets/ folder prefix, while iOS and Android use the bare file
                    // name.
                    ImageSource = Device.OnPlatform(
                        iOS: ImageSource.FromFile("pdf.png"),
                        Android: ImageSource.FromFile("pdf.png"),
                        WinPhone: ImageSource.FromFile("Assets/pdf.png")),
                    Text = AppResources.CONVERT_TO_PDF,
                    Detail = AppResources.CONVERT_TO_PDF_TIP,
                    Command = new Command(() =>
                    {
                        // Union yields each extension once even when several FormatHelper lists
                        // share it; ToList gives a mutable list so the target's own extension can
                        // be removed below.
                        var extensions = FormatHelper.GetExcelExtensions()
                            .Union(FormatHelper.GetImageExtensions())
                            .Union(FormatHelper.GetMailExtensions())
                            .Union(FormatHelper.GetPowerPointExtensions())
                            .Union(FormatHelper.GetVisioExtensions())
                            .Union(FormatHelper.GetWebExtensions())
                            .Union(FormatHelper.GetWordExtensions())
                            .Union(FormatHelper.GetXpsExtensions())
                            .Distinct()
                            .ToList();

                        // A PDF is not offered as a source for PDF output; the match is exact and
                        // case-sensitive, so only a lowercase ".pdf" entry is removed.
                        if (extensions.Contains(".pdf"))
                        {
                            extensions.Remove(".pdf");
                        }

                        // The filter list and the target type travel together in the args, so the
                        // platform side receives both in one call.
                        DependencyService.Get<IAppDelegator>().OpenFile(new FileSelectEventArgs { ConversionType = EnmConversionType.PDF, FilterExtensions = extensions });
                    })
                },
                new ImageCell
                {
                    ImageSource = Device.OnPlatform(
                        iOS: ImageSource.FromFile("tiff.png"),
                        Android: ImageSource.FromFile("tiff.png"),
                        WinPhone: ImageSource.FromFile("Assets/tiff.png")),
                    Text = AppResources.CONVERT_TO_TIFF,
                    Detail = AppResources.CONVERT_TO_TIFF_TIP,
                    Command = new Command(() =>
                    {
                        // Same union as the PDF action, with FormatHelper.GetPdfExtensions added
                        // so PDFs can be converted to TIFF.
                        var extensions = FormatHelper.GetExcelExtensions()
                            .Union(FormatHelper.GetImageExtensions())
                            .Union(FormatHelper.GetMailExtensions())
                            .Union(FormatHelper.GetPowerPointExtensions())
                            .Union(FormatHelper.GetVisioExtensions())
                            .Union(FormatHelper.GetWebExtensions())
                            .Union(FormatHelper.GetPdfExtensions())
                            .Union(FormatHelper.GetWordExtensions())
                            .Union(FormatHelper.GetXpsExtensions())
                            .Distinct()
                            .ToList();

                        // Both TIFF spellings are dropped because such a file is already in the
                        // target format; a list holding .tif and .tiff loses both, while .TIF
                        // would stay.
                        if (extensions.Contains(".tif"))
                        {
                            extensions.Remove(".tif");
                        }

                        if (extensions.Contains(".tiff"))
                        {
                            extensions.Remove(".tiff");
                        }
                        DependencyService.Get<IAppDelegator>().OpenFile(new FileSelectEventArgs { ConversionType = EnmConversionType.TIFF, FilterExtensions = extensions });
                    })
                },
                new ImageCell
                {
                    ImageSource = Device.OnPlatform(
                        iOS: ImageSource.FromFile("doc.png"),
                        Android: ImageSource.FromFile("doc.png"),
                        WinPhone: ImageSource.FromFile("Assets/doc.png")),
                    Text = AppResources.CONVERT_PDF_TO_WORD,
                    Detail = AppResources.CONVERT_PDF_TO_WORD_TIP,
                    Command = new Command(() =>
                    {
                        // Word output is offered only from PDF, so the filter is a fixed
                        // single-entry list.
                        DependencyService.Get<IAppDelegator>().OpenFile(new FileSelectEventArgs { ConversionType = EnmConversionType.DOCX, FilterExtensions = new List<string> { ".pdf" } });
                    })
                }
            };

            // The other-actions cell is added only off iOS, so on iOS the section keeps three
            // cells.
            if (Device.RuntimePlatform != Device.iOS)
            {
                actionsSection.Add(new ImageCell
                {
                    ImageSource = Device.OnPlatform(
                        iOS: ImageSource.FromFile("web.png"),
                        Android: ImageSource.FromFile("web.png"),
                        WinPhone: ImageSource.FromFile("Assets/web.png")),
                    Text = AppResources.OTHER_ACTIONS,
                    Detail = AppResources.OTHER_ACTIONS_TIP,
                    Command = new Command(() =>
                    {
                        DependencyService.Get<IAppDelegator>().OtherActionClicked(this);
                    })
                });
            }

            TableView tableView = new TableView()
            {
                Intent = TableIntent.Form,
                HasUnevenRows = true,
                Root = new TableRoot()
                {
                    actionsSection
                }  
            };

            var verticalStackLayout = new StackLayout
            {
                Children =
            {
                tableView
            }
            };

            // Premium status is read once, when the page is built; a later change does not alter
            // an existing page.
            if (!DependencyService.Get<IAppDelegator>().IsPremium())
            {
                // EndAndExpand pushes the ad row to the bottom of the vertical stack, below the
                // table, and centres it horizontally.
                var adLayout = new StackLayout { VerticalOptions = LayoutOptions.EndAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand };

                adLayout.Children.Add(new MBDAdControl());


                verticalStackLayout.Children.Add(adLayout);
            }

            Content = verticalStackLayout;
            
        }

        /// <summary>
        /// Because the method is async void, callers cannot await the navigation or catch its
        /// exceptions. The type is set before the push, so the page already holds it when it is
        /// shown.
        /// </summary>
        public async void StartConversion(EnmConversionType ct)
        {
            var cPage = new ConversionPage();
            cPage.ConversionType = ct;
            await this.Navigation.PushAsync(cPage);
        }


    }

    /// <summary>
    /// A View with only an empty constructor; the shared code just places it where the ad goes.
    /// </summary>
    public class MBDAdControl : View
    {
        public MBDAdControl()
        {

        }
    }
}
