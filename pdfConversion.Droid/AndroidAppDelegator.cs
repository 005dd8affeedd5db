/*
 * Connects the shared Xamarin.Forms app to Android. It saves the last converted file to a public
 * storage folder, offers to share it, and later may ask for a store rating. It also launches a
 * document picker for each conversion type, drives the extras menu and the premium purchase, and
 * sends analytics events. Premium expiry, rating state and conversion counts are kept in the
 * default shared preferences. Nearly every UI step goes through MainActivity.Instance, so that
 * activity must exist before these members run. GZip helpers compress and decompress byte arrays.
 */
namespace pdfConversion.Droid
{
    using System;
    using SelroZa.Conversion.Document;
    using pdfConversion.Common;
    using pdfConversion.ResX;
    using Android.App;
    using Android.BillingClient.Api;
    using Android.Content;
    using Android.Gms.Analytics;
    using Android.Net;
    using Android.OS;
    using Android.Preferences;
    using AndroidX.Core.Content;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Threading.Tasks;
    using Java.Util;
    using Android;
    using Xamarin.Forms;
    using FileInfo = Common.FileInfo;
    /// <summary>
    /// Implements IAppDelegator for Android. ShowMessage, ManageException, the expiration helpers
    /// and verifyStoragePermissions are static, so they can be called without an instance.
    /// </summary>
    internal class AndroidAppDelegator : IAppDelegator
    {
        /// <summary>
        /// Shared by all instances. TrackEvent creates it on its first call and reuses it
        /// afterwards.
        /// </summary>
        public static Tracker AppTracker;

        public string GetBaseUri()
        {
            return "file:///android_asset/";
        }

        /// <summary>
        /// Writes the bytes of App.Instance.LastSaveFile, so the caller must set that file before
        /// each call. A successful write clears it and shows a dialog: "yes" shares the file and
        /// then runs askRating, while "no" runs askRating only.
        /// </summary>
        public void SaveFile(FileSaveEventArgs args)
        {
            try
            {
                TrackEvent("Conversion", "FileSave", args.ConversionType.ToString());
                string folder = Android.OS.Environment.DirectoryDownloads;
                string foldername = AppResources.DOWNLOAD_FOLDER;
                
                // From KitKat on, the public Documents folder is tried first. foldername is the
                // localized label that the completion message shows instead of a path.
                if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
                {
                    folder = Android.OS.Environment.DirectoryDocuments;
                    foldername = AppResources.DOCUMENTS_FOLDER;
                }

                Java.IO.File path = Android.OS.Environment.GetExternalStoragePublicDirectory(folder);
                path.Mkdirs();
                // If Documents cannot be created, the code falls back to Downloads. It does not
                // check Downloads again, so a failure there surfaces when the output stream opens
                // and is reported as CANT_WRITE_FILE.
                if (!path.Exists())
                {
                    folder = Android.OS.Environment.DirectoryDownloads;
                    foldername = AppResources.DOWNLOAD_FOLDER;
                    path = Android.OS.Environment.GetExternalStoragePublicDirectory(folder);
                    path.Mkdirs();
                }

                // Starts at -1 because the loop increments before building a name, so the first
                // candidate suffix is _0. For example, if report.pdf and report_0.pdf already
                // exist, the loop settles on report_1.pdf.
                var uniqueId = -1;
                string fileName = App.Instance.LastSaveFile.Name;
                var tmpFile = new Java.IO.File(path, App.Instance.LastSaveFile.Name);
                while (tmpFile.Exists())
                {
                    string fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(App.Instance.LastSaveFile.Name);
                    string extension = System.IO.Path.GetExtension(App.Instance.LastSaveFile.Name);
                    fileName = App.Instance.LastSaveFile.Name;
                    uniqueId++;
                    if (uniqueId > -1)
                    {
                        fileName = fileNameWithoutExtension + "_" + uniqueId + extension;
                    }
                    tmpFile = new Java.IO.File(path, fileName);
                    if (!tmpFile.Exists())
                        break;
                    // Caps the search at roughly a thousand suffixes. The Java IOException is then
                    // reported as the CANT_WRITE_FILE message.
                    if (uniqueId > 1000)
                        throw new Java.IO.IOException();
                }
                Java.IO.FileOutputStream outputStream = new Java.IO.FileOutputStream(tmpFile);
                outputStream.Write(App.Instance.LastSaveFile.Data);
                outputStream.Close();

                // Reached only after the write succeeds. If anything earlier throws, LastSaveFile
                // stays set.
                App.Instance.LastSaveFile = null;

                TrackEvent("Conversion", "FileSaveSelected", args.ConversionType.ToString());
                var alert = new Android.App.AlertDialog.Builder(MainActivity.Instance);
                alert.SetTitle(AppResources.CONVERSION_DONE_TITLE);
                // {0} receives the name actually written, which may carry a numeric suffix. {1}
                // receives the localized folder label.
                alert.SetMessage(String.Format(AppResources.CONVERSION_DONE_DO_YOU_WANT_TO_SHARE, fileName, foldername));
                alert.SetPositiveButton(AppResources.YES_FOR_SURE, (s, posArgs) =>
                {
                    // askRating runs on its own after its delay. The click handler returns without
                    // waiting for it.
                    shareFile(tmpFile, args.ConversionType);
                    askRating();
                });
                alert.SetNegativeButton(AppResources.NO, (s, negaArgs) =>
                {
                    askRating();
                    return;
                });
                Dialog diag = alert.Create();
                diag.Show();
            }
            catch (System.IO.IOException)
            {
                // Both .NET and Java I/O failures become the same user-facing message. Any other
                // exception gets the generic technical text from ManageException.
                ManageException(new BusinessException(AppResources.CANT_WRITE_FILE));
            }
            catch (Java.IO.IOException)
            {
                ManageException(new BusinessException(AppResources.CANT_WRITE_FILE));
            }
            catch (Exception ex)
            {
                ManageException(ex);
            }
        }

        private void shareFile(Java.IO.File file, EnmConversionType conversionType)
        {
            Android.Net.Uri fileUri;
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {
                fileUri = AndroidX.Core.Content.FileProvider.GetUriForFile(MainActivity.Instance, "pdfconversion.droid.fileprovider", file);
            }
            else
            {
                // Older versions share a plain file URI built from the absolute path. The scheme
                // prefix is added only when it is missing.
                var filePath = file.AbsolutePath;
                if (!filePath.StartsWith("file://", StringComparison.InvariantCultureIgnoreCase))
                {
                    filePath = "file://" + filePath;
                }
                fileUri = Android.Net.Uri.Parse(filePath);
            }
            Intent shareIntent = new Intent(Intent.ActionSend);
            shareIntent.PutExtra(Intent.ExtraStream, fileUri);
            // The MIME type follows the conversion type. Any other type leaves the intent without
            // a type.
            switch (conversionType)
            {
                case EnmConversionType.TIFF:
                    shareIntent.SetType("image/tiff");
                    break;
                case EnmConversionType.DOCX:
                    shareIntent.SetType("application/vnd.openxmlformats-officedocument.wordprocessingml.document");
                    break;
                case EnmConversionType.PDF:
                    shareIntent.SetType("application/pdf");
                    break;
                default:
                    break;
            }
            MainActivity.Instance.StartActivity(Intent.CreateChooser(shareIntent, "Share converted file with"));
        }

        /// <summary>
        /// After three seconds, counts saves in TotalConversion while the app is not yet rated. The
        /// prompt appears once the count reaches NextRateAsk, which defaults to 3 and then rises by
        /// 3 after each prompt. For example, prompts come at the 3rd, 6th and 9th save. "Yes" and
        /// "never" both set Rated, which stops all further counting and prompts. "Later" changes
        /// nothing, so the next prompt comes three saves on. Every exception is swallowed, so the
        /// rating flow never reaches the user as an error.
        /// </summary>
        private async Task askRating()
        {
            try
            {
                await Task.Delay(3000);
                ISharedPreferences settings = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance.ApplicationContext);
                bool isRated = settings.GetBoolean("Rated", false);
                if (isRated)
                    return;

                var marketUri = Android.Net.Uri.Parse("market://details?id=" + MainActivity.Instance.ApplicationContext.PackageName);
                var rateAppIntent = new Intent(Intent.ActionView, marketUri);

                var contConv = settings.GetInt("TotalConversion", 0);
                contConv++;
                var nextRateAsk = settings.GetInt("NextRateAsk", 3);

                // The count is committed before any prompt, so it advances even if the dialog
                // later fails.
                settings.Edit().PutInt("TotalConversion", contConv).Commit();

                if (contConv >= nextRateAsk)
                {
                    // The threshold moves before the user answers, so dismissing the dialog acts
                    // like "later".
                    settings.Edit().PutInt("NextRateAsk", nextRateAsk + 3).Commit();

                    if (!isRated)
                    {
                        TrackEvent("Rate", "RateAsked", "");
                        var alert = new Android.App.AlertDialog.Builder(MainActivity.Instance);
                        alert.SetTitle(AppResources.RATE_US);
                        alert.SetMessage(AppResources.RATE_US_QUESTION);
                        alert.SetPositiveButton(AppResources.YES_FOR_SURE, (s, posArgs) =>
                        {
                            settings.Edit().PutBoolean("Rated", true).Commit();
                            TrackEvent("Rate", "RateAskedRateApproved", "");
                            // Opens the store page of this package, using the intent built earlier
                            // from the package name.
                            MainActivity.Instance.StartActivity(rateAppIntent);

                        });
                        alert.SetNeutralButton(AppResources.ASK_ME_LATER, (s, negaArgs) =>
                        {
                            return;
                        });
                        alert.SetNegativeButton(AppResources.NEVER_ASK_AGAIN, (s, negaArgs) =>
                        {
                            settings.Edit().PutBoolean("Rated", true).Commit();
                            TrackEvent("Rate", "RateAskedRateRejected", "");
                        });
                        Dialog rateDialog = alert.Create();
                        rateDialog.Show();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The expiry is stored as a long under PremExpiration using DateTime.ToBinary. A missing
        /// key or any failure yields a fixed past date, so IsPremium then returns false.
        /// </summary>
        public static DateTime GetExpiration()
        {
            try
            {
                ISharedPreferences settings = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance.ApplicationContext);
                string key = "PremExpiration";
                DateTime defValue = new DateTime(1984, 1, 1);

                // FromBinary reverses ToBinary, which keeps the DateTimeKind that was stored.
                return DateTime.FromBinary(settings.GetLong(key, defValue.ToBinary()));
            }
            catch (Exception)
            {
            }
            return new DateTime(1984, 1, 1);
        }

        /// <summary>
        /// Failures are silently ignored, and the previously stored expiry stays in place.
        /// </summary>
        public static void SetExpiration(DateTime date)
        {
            try
            {
                ISharedPreferences settings = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance.ApplicationContext);
                ISharedPreferencesEditor editor = settings.Edit();
                editor.PutLong("PremExpiration", date.ToBinary());
                editor.Commit();
            }
            catch (Exception)
            {
            }
        }

        public bool IsPremium()
        {
            // Compares against local time. The user stays premium up to and including the stored
            // instant.
            return GetExpiration() >= DateTime.Now;
        }

        /// <summary>
        /// Also sets AppResources.Culture as a side effect. First it tries the full Java default
        /// locale, with underscores turned into hyphens (de_DE becomes de-DE). If CultureInfo
        /// rejects that name, the second block tries a bare language code. If both fail, en-US is
        /// returned.
        /// </summary>
        public string GetCurrentLocale()
        {
            try
            {
                string localeName = Java.Util.Locale.Default.ToString().Replace("_", "-");
                AppResources.Culture = new CultureInfo(localeName);
                return localeName;
            }
            catch (Exception)
            {
            }
            try
            {
                // Scans the hyphen-separated segments in order and keeps the first one found in
                // this list. For example, a rejected name whose first segment is pt yields pt. If
                // no segment matches, localeName is left unchanged, and CultureInfo is likely to
                // throw again.
                string[] supported = { "af", "am", "cs", "da", "de", "el", "es", "fi", "fr", "id", "it", "ja", "ko", "ms", "no", "pl", "pt", "ro", "ru", "sk", "sr", "sv", "ta", "tr", "uk", "vi", "zh" };
                string localeName = Java.Util.Locale.Default.ToString().Replace("_", "-");
                var locales = localeName.Split(new[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
                bool foundLocale = false;
                foreach (var item in locales)
                {
                    if (string.IsNullOrEmpty(item))
                        continue;
                    var lang = item.ToLower();
                    foreach (var local in supported)
                    {
                        if (lang == local)
                        {
                            localeName = lang;
                            foundLocale = true;
                            break;
                        }
                    }
                    if (foundLocale)
                        break;
                }

                AppResources.Culture = new CultureInfo(localeName);
                return localeName;
            }
            catch (Exception)
            {
            }
            // Reached only when both earlier blocks threw. This path returns en-US without
            // changing AppResources.Culture.
            var culture = new CultureInfo("en-US");
            return culture.ToString();
        }

        /// <summary>
        /// From Marshmallow on, a missing permission triggers a request and the method returns
        /// without opening anything, so the user must start again after granting. An unknown
        /// conversion type throws NotSupportedException, which is shown as the generic error.
        /// </summary>
        public void OpenFile(FileSelectEventArgs args)
        {
            try
            {
                if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.M)
                {
                    if (!verifyStoragePermissions())
                        return;
                }
                switch (args.ConversionType)
                {
                    case EnmConversionType.PDF:
                        onPDFConvert();
                        break;
                    case EnmConversionType.TIFF:
                        onTiffConvert();
                        break;
                    case EnmConversionType.DOCX:
                        onDocxConvert();
                        break;
                    default:
                        throw new NotSupportedException();
                }
            }
            catch (Exception ex)
            {
                ManageException(ex);
            }
        }

        /// <summary>
        /// Builds the action sheet from localized labels, adding the remove-ads entry only for
        /// non-premium users. The chosen text is matched back against the same resources, and
        /// cancel or dismissal matches none of them. Choosing remove-ads casts sender to MainPage,
        /// so that entry requires a MainPage.
        /// </summary>
        public async void OtherActionClicked(ContentPage sender)
        {
            List<string> contActions = new List<string>();

            if (!IsPremium())
            {
                contActions.Add(AppResources.REMOVE_ADS_SUPPORT_DEV);
            }
            contActions.Add(AppResources.SHARE);
            contActions.Add(AppResources.ABOUT);

            string action = await sender.DisplayActionSheet(AppResources.ACTIONS, AppResources.CANCEL, null, contActions.ToArray());
            if (action == AppResources.REMOVE_ADS_SUPPORT_DEV)
            {
                await buyPremium((MainPage)sender);
            }
            else if (action == AppResources.SHARE)
            {
                shareApp();
            }
            else if (action == AppResources.ABOUT)
            {
                var helpPage = new HelpPage();
                await sender.Navigation.PushAsync(helpPage);
            }
        }

        /// <summary>
        /// Labels are built as "Title (Price)" in the same order as Products, so a label's index
        /// maps back to its SkuDetails. If no label matches, the first product is bought. Any
        /// exception shows a connection error instead.
        /// </summary>
        private async Task buyPremium(MainPage sender)
        {
            try
            {
                IList<SkuDetails> listingInformation = PlayBilling.Instance.Products;
                var productNames = new List<string>();
                foreach (SkuDetails product in listingInformation)
                {
                    var name = string.Format("{0} ({1})", product.Title, product.Price);
                    productNames.Add(name);
                }

                string contType = await sender.DisplayActionSheet(AppResources.PREMIUM_PACKAGES, AppResources.CANCEL, null, productNames.ToArray());
                // An empty or null result and the cancel label both end the flow without a
                // purchase.
                if (string.IsNullOrEmpty(contType) || string.Equals(contType, AppResources.CANCEL, StringComparison.OrdinalIgnoreCase))
                    return;
                SkuDetails prod = null;
                for (int i = 0; i < productNames.Count; i++)
                {
                    if (string.Equals(contType, productNames[i], StringComparison.OrdinalIgnoreCase))
                    {
                        prod = listingInformation[i];
                        break;
                    }
                }
                if (prod is null)
                    prod = listingInformation.First();

                PlayBilling.Instance.BuyItem(prod);
            }
            catch (Exception)
            {
                ShowMessage(AppResources.ERROR_TITLE, "Couldn't connect to Google Play!");
            }
        }

        /// <summary>
        /// A document URI that reached the activity through an intent takes priority. It is cleared
        /// so it is used only once, then converted directly with the PDF request code. Otherwise a
        /// picker for any file type starts, and MainActivity uses the request code to know which
        /// conversion to run. The FileOpen event is sent only on the picker path.
        /// </summary>
        private void onPDFConvert()
        {
            Android.Net.Uri uri;
            if (MainActivity.Instance.IntentDocumentUri != null)
            {
                uri = MainActivity.Instance.IntentDocumentUri;
                MainActivity.Instance.IntentDocumentUri = null;
                MainActivity.Instance.convertFromUri(MainActivity.READ_REQUEST_CODE_FOR_PDF, uri);
                return;
            }

            Intent intent = new Intent(Intent.ActionGetContent);
            intent.SetType("*/*");
            intent.AddCategory(Intent.CategoryOpenable);
            intent.SetAction(Intent.ActionGetContent);

            // Checks for any app that handles the get-content intent. If none exists, the user
            // gets the NO_FILE_MANAGER message instead of a chooser.
            IList<Android.Content.PM.ResolveInfo> resInfoList = MainActivity.Instance.BaseContext.PackageManager.QueryIntentActivities(intent, 0);
            if (resInfoList == null || resInfoList.Count < 1)
            {
                ShowMessage(AppResources.INFO_TITLE, AppResources.NO_FILE_MANAGER);
            }
            else
            {
                MainActivity.Instance.StartActivityForResult(Intent.CreateChooser(intent, AppResources.CHOOSE_DOCUMENT), MainActivity.READ_REQUEST_CODE_FOR_PDF);
            }

            TrackEvent("Conversion", "FileOpen", "PDF");
        }

        /// <summary>
        /// Same flow as onPDFConvert. Only the TIFF request code and the event label differ.
        /// </summary>
        private void onTiffConvert()
        {
            Android.Net.Uri uri;
            if (MainActivity.Instance.IntentDocumentUri != null)
            {
                uri = MainActivity.Instance.IntentDocumentUri;
                MainActivity.Instance.IntentDocumentUri = null;
                MainActivity.Instance.convertFromUri(MainActivity.READ_REQUEST_CODE_FOR_TIFF, uri);
                return;
            }

            Intent intent = new Intent(Intent.ActionGetContent);
            intent.SetType("*/*");
            intent.AddCategory(Intent.CategoryOpenable);
            intent.SetAction(Intent.ActionGetContent);

            IList<Android.Content.PM.ResolveInfo> resInfoList = MainActivity.Instance.BaseContext.PackageManager.QueryIntentActivities(intent, 0);
            if (resInfoList == null || resInfoList.Count < 1)
            {
                ShowMessage(AppResources.INFO_TITLE, AppResources.NO_FILE_MANAGER);
            }
            else
            {
                MainActivity.Instance.StartActivityForResult(Intent.CreateChooser(intent, AppResources.CHOOSE_DOCUMENT), MainActivity.READ_REQUEST_CODE_FOR_TIFF);
            }

            TrackEvent("Conversion", "FileOpen", "TIFF");
        }

        /// <summary>
        /// Same flow as onPDFConvert, except that the picker only offers application/pdf documents.
        /// The DOCX request code and event label are used.
        /// </summary>
        private void onDocxConvert()
        {
            Android.Net.Uri uri;
            if (MainActivity.Instance.IntentDocumentUri != null)
            {
                uri = MainActivity.Instance.IntentDocumentUri;
                MainActivity.Instance.IntentDocumentUri = null;
                MainActivity.Instance.convertFromUri(MainActivity.READ_REQUEST_CODE_FOR_DOCX, uri);
                return;
            }

            Intent intent = new Intent(Intent.ActionGetContent);
            intent.SetType("application/pdf");
            intent.AddCategory(Intent.CategoryOpenable);
            intent.SetAction(Intent.ActionGetContent);

            IList<Android.Content.PM.ResolveInfo> resInfoList = MainActivity.Instance.BaseContext.PackageManager.QueryIntentActivities(intent, 0);
            if (resInfoList == null || resInfoList.Count < 1)
            {
                ShowMessage(AppResources.INFO_TITLE, AppResources.NO_FILE_MANAGER);
            }
            else
            {
                MainActivity.Instance.StartActivityForResult(Intent.CreateChooser(intent, AppResources.CHOOSE_DOCUMENT), MainActivity.READ_REQUEST_CODE_FOR_DOCX);
            }

            TrackEvent("Conversion", "FileOpen", "DOCX");
        }

        /// <summary>
        /// Shows a dialog with a single dismiss button. It needs MainActivity.Instance and must run
        /// on the UI thread.
        /// </summary>
        public static void ShowMessage(string title, string message)
        {
            var alert = new Android.App.AlertDialog.Builder(MainActivity.Instance);
            alert.SetMessage(message);
            alert.SetTitle(title);
            alert.SetNegativeButton(AppResources.OK, (s, args) => { });
            Dialog diag = alert.Create();
            diag.Show();
        }

        /// <summary>
        /// Only BusinessException messages are shown to the user verbatim. Every other exception
        /// shows the same technical message.
        /// </summary>
        public static void ManageException(Exception exc)
        {
            if (exc is BusinessException bexc)
            {
                ShowMessage(AppResources.ERROR_TITLE, bexc.Message);
            }
            else
            {
                ShowMessage(AppResources.ERROR_TITLE, AppResources.TECHNICAL_EXCEPTION_OCCURED);
            }
        }

        /// <summary>
        /// Creates the shared tracker lazily and sends one event hit. Any failure is swallowed, so
        /// tracking never interrupts the caller.
        /// </summary>
        public void TrackEvent(string category, string action, string label)
        {
            try
            {
                if (AppTracker is null)
                {
                    AppTracker = GoogleAnalytics.GetInstance(MainActivity.Instance.ApplicationContext).NewTracker("UA-00000000-0");
                }

                var builder = new Android.Gms.Analytics.HitBuilders.EventBuilder();
                builder.SetCategory(category);
                builder.SetAction(action);
                builder.SetLabel(label);

                AppTracker.Send(builder.Build());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Checks three permissions in order and requests only the first missing one, using request
        /// code 7. It returns false after a request, so when several are missing, each call
        /// advances by one.
        /// </summary>
        public static bool verifyStoragePermissions()
        {
            if (MainActivity.Instance.CheckSelfPermission(Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted)
            {
                MainActivity.Instance.RequestPermissions(new string[] { Manifest.Permission.WriteExternalStorage }, 7);
                return false;
            }
            if (MainActivity.Instance.CheckSelfPermission(Manifest.Permission.AccessNetworkState) != Android.Content.PM.Permission.Granted)
            {
                MainActivity.Instance.RequestPermissions(new string[] { Manifest.Permission.AccessNetworkState }, 7);
                return false;
            }
            if (MainActivity.Instance.CheckSelfPermission(Manifest.Permission.Internet) != Android.Content.PM.Permission.Granted)
            {
                MainActivity.Instance.RequestPermissions(new string[] { Manifest.Permission.Internet }, 7);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shares a plain-text recommendation through a chooser. Any failure is ignored.
        /// </summary>
        private void shareApp()
        {
            try
            {
                //create new Intent
                var intent = new Intent(Android.Content.Intent.ActionSend);
                //set intent type as string
                string eType = "text/plain";
                intent.SetType(eType);
                //add data to intent 
                intent.PutExtra(Android.Content.Intent.ExtraSubject, AppResources.APP_NAME + " for Android");
                intent.PutExtra(Android.Content.Intent.ExtraText, "Have you checked out this Android App: " + AppResources.APP_NAME + "? https://play.google.com/store/apps/details?id=pdfConversion.Droid");
                //start with intent
                MainActivity.Instance.StartActivity(Intent.CreateChooser(intent, "Share via"));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// leaveOpen is true, so disposing the GZipStream writes the gzip trailer while the
        /// MemoryStream stays readable. ToArray then returns the whole buffer, whatever the stream
        /// position.
        /// </summary>
        public byte[] Compress(byte[] data)
        {
            using (var compressedStream = new MemoryStream())
            {
                // The inner using blocks must end before ToArray, or the output would lack the
                // final compressed block.
                using (var zipStream = new GZipStream(compressedStream, CompressionLevel.Optimal, true))
                {
                    using (MemoryStream tmpStream = new MemoryStream(data))
                    {
                        tmpStream.CopyTo(zipStream);
                    }
                }
                compressedStream.Seek(0, SeekOrigin.Begin);
                return compressedStream.ToArray();
            }
        }

        /// <summary>
        /// The input must be GZip data. Invalid data throws from the read, and the exception goes
        /// to the caller because this method does not catch it.
        /// </summary>
        public byte[] DeCompress(byte[] data)
        {
            using (var outStream = new MemoryStream())
            {
                using (MemoryStream tmpStream = new MemoryStream(data))
                using (var zipStream = new GZipStream(tmpStream, CompressionMode.Decompress, true))
                {
                    zipStream.CopyTo(outStream);
                }
                outStream.Seek(0, SeekOrigin.Begin);
                return outStream.ToArray();
            }
        }
    }
}
