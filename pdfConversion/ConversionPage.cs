/*
 * Shows a waiting screen while a file is sent to the remote conversion service, polled until it
 * finishes, downloaded and then deleted from the server. OnAppearing runs DoConversion on the main
 * thread with a fresh CancellationTokenSource. On success, App.SaveFile saves App.LastSaveFile and
 * pops the page; otherwise an error alert may be shown and doBack pops it. The back button asks
 * for confirmation and cancels the shared token source before popping. DoConversion turns
 * connection and memory failures into BusinessException messages and returns false after a
 * cancellation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SelroZa.Conversion.Document.Types;
using SelroZa.Conversion.Document.Types.Request;
using Newtonsoft.Json;
using pdfConversion.Common;
using pdfConversion.ResX;
using Xamarin.Forms;

namespace pdfConversion
{
    public class ConversionPage : ContentPage
    {
        public ConversionPage()
        {
            this.Title = AppResources.APP_NAME;

            // DoConversion rewrites this label with the current stage and polling phase.
            waitProgressLabel = new Label
            {
                Text = "...",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            var lblWait = new Label
            {
                Text = AppResources.PLEASE_WAIT_WHILE,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            var progressIndicator = new ActivityIndicator { IsRunning = true };
            var runtime = Device.RuntimePlatform;
            // On iOS the spinner is drawn black; every other platform keeps the default color.
            switch (runtime)
            {
                case Device.iOS:
                    progressIndicator.Color = Color.Black;
                    break;

                default:
                    progressIndicator.Color = Color.Default;
                    break;
            }


            var waitIndicatorStack = new StackLayout
            {
                Children =
                    {
                        new StackLayout
                            {
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                Children =
                                    {
                                        lblWait,
                                        waitProgressLabel,
                                        progressIndicator
                                    }
                            }
                    }
            };

            // MBDAdControl is appended below the centered wait content only when the platform
            // delegate reports the user is not premium.
            if (!DependencyService.Get<IAppDelegator>().IsPremium())
            {
                var adStack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Children =
                        {
                            new MBDAdControl()
                        }
                };
                waitIndicatorStack.Children.Add(adStack);
            }

            this.Content = waitIndicatorStack;

        }

        public EnmConversionType ConversionType { get; set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A new token source is made on each appearance, so a cancel from an earlier visit
            // cannot stop this run; OnBackButtonPressed cancels it.
            this.cts = new CancellationTokenSource();

            Device.BeginInvokeOnMainThread(async () =>
            {
                bool result = false;
                // errorMessage stays empty when DoConversion returns false without throwing, for
                // example after a cancel, so the page leaves without an alert.
                string errorMessage = string.Empty;

                try
                {
                    result = await DoConversion(this.cts.Token);
                }
                catch (Exception exc)
                {
                    // BusinessException carries a localized message meant for the user; any other
                    // exception is shown as a generic technical error.
                    if (exc is BusinessException be)
                    {
                        errorMessage = be.Message;
                    }
                    else
                    {
                        errorMessage = AppResources.TECHNICAL_EXCEPTION_OCCURED;
                    }
                }

                if (result)
                {
                    // SaveFile hands App.LastSaveFile to the platform and pops this page.
                    await App.Instance.SaveFile(ConversionType);
                }
                else
                {
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        await this.DisplayAlert(AppResources.ERROR_TITLE, errorMessage, AppResources.OK);
                    }

                    // This can run after the back button has already popped the page; doBack then
                    // finds no ConversionPage on top and does nothing.
                    await doBack();
                }
            });
        }

        private CancellationTokenSource cts;

        /// <summary>
        /// Runs five stages and shows each on waitProgressLabel: queue the upload, poll the status,
        /// download the result, delete the server task, and name the output file.
        /// </summary>
        public async Task<bool> DoConversion(CancellationToken ct)
        {
            try
            {
                FileInfo openFile = App.Instance.LastOpenFile;
                // The opened file is taken and cleared so that a later appearance cannot convert
                // it again; a null file makes the Name access throw NullReferenceException, which
                // is caught below and yields false.
                App.Instance.LastOpenFile = null;

                ConversionUtil util = new ConversionUtil();
                FileConversionQueueItem taskResponse = null;

                string stage1Label = string.Format(AppResources.AT_STAGE, "1");
                waitProgressLabel.Text = stage1Label;

                // Any conversion type outside these three cases leaves taskResponse null, which
                // raises the connection message below.
                switch (this.ConversionType)
                {
                    case EnmConversionType.PDF:
                        taskResponse = await util.ConvertToPDF(openFile.Name, openFile.Data, ct);
                        break;
                    case EnmConversionType.TIFF:
                        taskResponse = await util.ConvertToTIFF(openFile.Name, openFile.Data, ct);
                        break;
                    case EnmConversionType.DOCX:
                        taskResponse = await util.ConvertToDocX(openFile.Name, openFile.Data, ct);
                        break;
                }

                // The queue calls return null on a non-OK status, so a refused request surfaces as
                // a connection error.
                if (taskResponse == null)
                {
                    throw new BusinessException(AppResources.COULDNT_CONNECT_CONVERSION);
                }

                bool success = false;
                int iInternalCounter = 0;

                // Polls at most 1000 times with a 2-second delay before each check, so the wait is
                // capped at about 2000 seconds (just over 33 minutes) plus request time.
                while (iInternalCounter < 1000)
                {
                    iInternalCounter++;

                    string stage2Label = string.Format(AppResources.AT_STAGE, "2");

                    string phaseLabel = string.Format(AppResources.PHASE_LABEL, iInternalCounter);

                    waitProgressLabel.Text = stage2Label + Environment.NewLine + phaseLabel;

                    // Passing the token lets a cancel interrupt the delay, throwing an
                    // OperationCanceledException that the catch below turns into false.
                    await Task.Delay(2000, ct);

                    var statusResult = await util.CheckStatus(taskResponse.Id, ct);

                    // A Failed status stops polling at once; any status other than Failed or
                    // Completed keeps the loop going.
                    if (statusResult.Status == EnmConversionStatus.Failed)
                    {
                        throw new BusinessException(AppResources.CANT_CONVERT_THIS_FILE);
                    }

                    if (statusResult.Status == EnmConversionStatus.Completed)
                    {
                        success = true;
                        break;
                    }
                }

                // Reached only when all 1000 polls ended without a Completed status.
                if (!success)
                {
                    throw new BusinessException(AppResources.CANT_CONVERT_THIS_FILE);
                }

                string stage3Label = string.Format(AppResources.AT_STAGE, "3");
                waitProgressLabel.Text = stage3Label;

                // DownloadFile returns the decompressed result bytes, or null on a non-OK status.
                var fileData = await util.DownloadFile(taskResponse.Id, ct);

                if (fileData == null)
                {
                    throw new BusinessException(AppResources.CANT_CONVERT_THIS_FILE);
                }

                string stage4Label = string.Format(AppResources.AT_STAGE, "4");
                waitProgressLabel.Text = stage4Label;

                // The server task is deleted only once the result is held locally; the outcome of
                // the delete call is not checked.
                await util.DeleteConversionTask(taskResponse.Id, ct);

                string stage5Label = string.Format(AppResources.AT_STAGE, "5");
                waitProgressLabel.Text = stage5Label;

                // Example: report.docx converted to PDF becomes report.pdf; the new extension
                // follows the target type, not the source.
                string fileWOExt = System.IO.Path.GetFileNameWithoutExtension(openFile.Name);
                string fileName = string.Empty;
                switch (this.ConversionType)
                {
                    case EnmConversionType.PDF:
                        fileName = fileWOExt + ".pdf";
                        break;
                    case EnmConversionType.TIFF:
                        fileName = fileWOExt + ".tif";
                        break;
                    case EnmConversionType.DOCX:
                        fileName = fileWOExt + ".docx";
                        break;
                }

                // App.SaveFile reads this value after DoConversion returns true.
                App.Instance.LastSaveFile = new FileInfo()
                {
                    Data = fileData,
                    Name = fileName
                };

                return true;
            }
            catch (OperationCanceledException)
            {

            }
            catch (NullReferenceException)
            {

            }
            catch (System.Net.WebException)
            {
                // Network failures become the user-facing connection message, and running out of
                // memory gets its own message; both are shown by OnAppearing.
                throw new BusinessException(AppResources.COULDNT_CONNECT_CONVERSION);
            }
            catch (AggregateException)
            {

            }
            catch (OutOfMemoryException)
            {
                throw new BusinessException(AppResources.DEVICE_MEMORY_NOT_ENOUGH);
            }
            finally
            {
                // The token source is dropped on every exit, so a later back-button press finds
                // cts null and skips Cancel.
                this.cts = null;
            }

            // Reached after an OperationCanceledException, NullReferenceException or
            // AggregateException was caught, so the page leaves without an alert.
            return false;
        }

        /// <summary>
        /// Returning true blocks the default back navigation; the page is popped only after the
        /// user confirms the abort dialog.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var response = await this.DisplayAlert(AppResources.ABORT_CONVERSION_TITLE, AppResources.DO_YOU_WANT_TO_ABORT, AppResources.YES, AppResources.NO);

                if (response)
                {
                    if (this.cts != null)
                    {
                        this.cts.Cancel();
                    }

                    await doBack();
                }
            });

            return true;
        }

        /// <summary>
        /// Pops only while a ConversionPage is on top of the stack; any navigation exception is
        /// swallowed and does not reach the caller.
        /// </summary>
        private async Task doBack()
        {
            try
            {
                var navPage = (NavigationPage)App.Instance.MainPage;

                ConversionPage curPage = navPage.CurrentPage as ConversionPage;

                if (curPage != null)
                {
                    await this.Navigation.PopAsync();
                }
            }
            catch (Exception)
            {
            }
        }

        private Label waitProgressLabel;
    }
}
