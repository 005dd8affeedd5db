/*
 * These tests drive the app through PhoneSession's typed lines and check the printed pages. They
 * cover the main menu, the storage permission that comes before the picker, the Share and About
 * entries under row 4, and the purchase flow switched by BillingClient's static test flag. A last
 * test checks the file and folder helper extensions against a real temp folder.
 */
using System.IO;
using Android.BillingClient.Api;
using pdfConversion.Droid;
using Xunit;

namespace Program.Tests
{
    public class AppTests
    {
        [Fact]
        public void StartShowsTheFourActionsAndTheAdArea()
        {
            // Expect returns everything printed after the main-page marker up to the ad area, so
            // all four rows must come before "[ad]".
            var page = new PhoneSession().Expect("[ad]");

            Assert.Contains("1. Convert to PDF: ", page);
            Assert.Contains("2. Convert to TIFF: ", page);
            Assert.Contains("3. Convert PDF to Word: ", page);
            Assert.Contains("4. Other (ppt, excel..): ", page);
        }

        [Fact]
        public void TheFirstConversionTapAsksForStorageThenThePickerOpens()
        {
            var phone = new PhoneSession();

            // The first tap on a conversion row only grants the permission; a picker in that same
            // span would mean the permission step was skipped.
            Assert.DoesNotContain("[file picker]", phone.Tap("3", "[permission granted] android.permission.WRITE_EXTERNAL_STORAGE"));
            phone.Tap("3", "[file picker] Choose Document (application/pdf)");
            phone.Tap("back", PhoneSession.MainPage);
        }

        [Fact]
        public void ShareSendsTheAppsTextToAChooser()
        {
            var phone = new PhoneSession();
            phone.Tap("4", "4. Cancel");

            var chooser = phone.Tap("2", "details?id=pdfConversion.Droid");

            Assert.Contains("[chooser] Share via: android.intent.action.SEND type=text/plain SUBJECT=PDF Converter for Android TEXT=Have you checked out this Android App: PDF Converter?", chooser);
        }

        [Fact]
        public void AboutShowsTheHelpPage()
        {
            var phone = new PhoneSession();
            phone.Tap("4", "3. About");

            phone.Tap("3", "Convert PDF to Word: pick a PDF");
            phone.Tap("back", PhoneSession.MainPage);
        }

        [Fact]
        public void RemoveAdsEndsUnpaidUnlessTheTestPays()
        {
            var phone = new PhoneSession();
            phone.Tap("4", "1. Remove Ads and Support Dev.");
            // Without the test flag, both products show "(n/a)", and choosing the yearly one ends
            // in the problem message.
            phone.Tap("1", "1. premium_1_month (n/a)\n  2. premium_1_year (n/a)\n  3. Cancel");
            phone.Tap("2", "There was a problem with your purchase.");
            phone.Tap("1", PhoneSession.MainPage);

            // The flag is static and process-wide, so the finally block resets it; otherwise later
            // tests would start as premium.
            BillingClient.TestPurchasesPaid = true;
            try
            {
                phone.Tap("4", "1. Remove Ads and Support Dev.");
                phone.Tap("1", "2. premium_1_year (n/a)");
                phone.Tap("2", "You have bought the premium membership.");
                phone.Tap("1", PhoneSession.MainPage);
            }
            finally
            {
                BillingClient.TestPurchasesPaid = false;
            }

            // After the purchase, row 4 no longer offers Remove Ads, which leaves only Share,
            // About and Cancel.
            phone.Tap("4", "-- Tasks: --\n  1. Share\n  2. About\n  3. Cancel");
            phone.Tap("back", PhoneSession.MainPage);
            // Back from the main page closes the app, and Start reopens the same Phone, so the
            // premium state must survive a restart.
            phone.Tap("back", "[app closed]");
            phone.Start();
            // After Start has consumed the Tasks heading, this span runs to the first blank line
            // and must hold no ad area.
            Assert.DoesNotContain("[ad]", phone.Expect("\n\n"));
        }

        [Fact]
        public void HelpersTellFoldersFilesAndHiddenOnes()
        {
            // The real folder holds a visible file, a dot-named file and a name that is never
            // created, so each helper meets all three cases.
            var folder = Directory.CreateTempSubdirectory("helpers-");
            var file = new FileInfo(Path.Combine(folder.FullName, "a.txt"));
            File.WriteAllText(file.FullName, "a");
            var hidden = new FileInfo(Path.Combine(folder.FullName, ".hidden"));
            File.WriteAllText(hidden.FullName, "h");
            var missing = new FileInfo(Path.Combine(folder.FullName, "missing"));

            Assert.True(folder.IsDirectory() && folder.IsVisible() && !folder.IsFile());
            Assert.True(file.IsFile() && file.IsVisible() && !file.IsDirectory());
            // A name starting with a dot counts as a file but not as visible.
            Assert.True(hidden.IsFile() && !hidden.IsVisible());
            Assert.False(missing.IsFile() || missing.IsDirectory() || missing.IsVisible());
            // A null argument gives false from every helper instead of throwing.
            Assert.False(Helpers.IsFile(null) || Helpers.IsDirectory(null) || Helpers.IsVisible(null));
        }
    }
}
