/*
 * Contract for platform-specific services that the shared UI reaches through DependencyService:
 * file picking and saving, compression, locale, premium status, base URI and event tracking.
 */
using pdfConversion.Common;
using Xamarin.Forms;

namespace pdfConversion
{
    public interface IAppDelegator
    {
        string GetCurrentLocale();
        void SaveFile(FileSaveEventArgs args);
        void OpenFile(FileSelectEventArgs args);
        void OtherActionClicked(ContentPage sender);
        byte[] Compress(byte[] data);
        byte[] DeCompress(byte[] data);
        bool IsPremium();
        string GetBaseUri();
        void TrackEvent(string category, string action, string label);
    }
}
