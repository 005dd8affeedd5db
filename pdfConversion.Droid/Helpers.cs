using System.IO;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace pdfConversion.Droid
{
    /// <summary>
    /// Some extension methods to make code a little cleaner
    /// </summary>
    public static class Helpers
    {
        public static LayoutInflater GetLayoutInflater(this Context context)
        {
            // GetSystemService returns a Java.Lang.Object, so JavaCast is needed to get the
            // LayoutInflater binding; a plain C# cast can fail.
            return context.GetSystemService(Context.LayoutInflaterService).JavaCast<LayoutInflater>();
        }

        /// <summary>
        /// Check to see if a file is a directory.
        /// </summary>
        public static bool IsDirectory(this FileSystemInfo fsi)
        {
            // Attributes means nothing for a missing entry, so null or missing is never a
            // directory.
            if (fsi == null || !fsi.Exists)
                return false;

            return (fsi.Attributes & FileAttributes.Directory) == FileAttributes.Directory;
        }

        /// <summary>
        /// Check to see if the fileSystemInfo is a file.
        /// </summary>
        public static bool IsFile(this FileSystemInfo fsi)
        {
            if (fsi == null || !fsi.Exists)
                return false;

            // Any existing entry that is not a directory counts as a file.
            return !fsi.IsDirectory();
        }

        /// <summary>
        /// Check to see if the file is visible or is hidden/system.
        /// </summary>
        public static bool IsVisible(this FileSystemInfo fsi)
        {
            if (fsi == null || !fsi.Exists)
                return false;

            // Only the Hidden flag is tested.
            return (fsi.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden;
        }
    }
}
