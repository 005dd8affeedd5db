/*
 * Runs the Xamarin.Forms app on Android and brings picked or opened documents into it. OnCreate
 * publishes the activity as Instance, initialises Forms, registers AndroidAppDelegator, keeps the
 * Uri of a VIEW intent in IntentDocumentUri, starts Play billing and then loads App. When a picker
 * started with one of the three request codes returns, OnActivityResult hands its Uri to
 * convertFromUri. That method reads the whole content into App.Instance.LastOpenFile and then
 * resumes App's file selection with the conversion type tied to that code.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using pdfConversion.Common;
using pdfConversion.ResX;
using Xamarin.Forms;
using FileInfo = pdfConversion.Common.FileInfo;

namespace pdfConversion.Droid
{
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// convertFromUri maps each of these three request codes to a conversion type; any other
        /// code still reads the file but resumes nothing.
        /// </summary>
        public const int READ_REQUEST_CODE_FOR_PDF = 42;
        public const int READ_REQUEST_CODE_FOR_TIFF = 43;
        public const int READ_REQUEST_CODE_FOR_DOCX = 44;

        public static MainActivity Instance { get; private set; }

        public Android.Net.Uri IntentDocumentUri { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Instance = this;

            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            DependencyService.Register<AndroidAppDelegator>();

            // A VIEW intent means the app was opened with a document. Its Uri is only stored here,
            // and nothing is read from it in this method.
            if (Intent?.Action == Intent.ActionView)
            {
                IntentDocumentUri = Intent.Data;
            }

            // The constructor sets PlayBilling.Instance, so the object stays reachable even though
            // this expression's result is discarded.
            new PlayBilling(this);
            LoadApplication(new App());
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // A cancelled picker, or one that returns no Uri, is ignored without any message.
            if (resultCode == Result.Ok && data?.Data != null)
            {
                convertFromUri(requestCode, data.Data);
            }
        }

        public void convertFromUri(int requestCode, Android.Net.Uri uri)
        {
            try
            {
                // If opening or copying fails, the can't-access message is shown and the method
                // returns before the switch, so LastOpenFile keeps its previous value.
                using (var input = ContentResolver.OpenInputStream(uri))
                using (var data = new MemoryStream())
                {
                    input.CopyTo(data);
                    // The whole file is held in memory as one byte array, and Name is the Uri's
                    // last path segment.
                    App.Instance.LastOpenFile = new FileInfo { Path = uri.Path, Name = uri.LastPathSegment, Data = data.ToArray() };
                }
            }
            catch (Exception)
            {
                AndroidAppDelegator.ShowMessage(AppResources.ERROR_TITLE, AppResources.CANT_ACCESS_FILE);
                return;
            }

            switch (requestCode)
            {
                case READ_REQUEST_CODE_FOR_PDF:
                    App.Instance.ContinueFileSelection(EnmConversionType.PDF);
                    break;
                case READ_REQUEST_CODE_FOR_TIFF:
                    App.Instance.ContinueFileSelection(EnmConversionType.TIFF);
                    break;
                case READ_REQUEST_CODE_FOR_DOCX:
                    App.Instance.ContinueFileSelection(EnmConversionType.DOCX);
                    break;
            }
        }
    }
}
