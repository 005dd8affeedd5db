using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace Program.Tests
{
    public class ConversionTests
    {
        /// <summary>
        /// Reads the whole file and decodes its first length bytes as ASCII to compare against a
        /// format signature.
        /// </summary>
        private static string header(string path, int length)
        {
            return Encoding.ASCII.GetString(File.ReadAllBytes(path).Take(length).ToArray());
        }

        [Fact]
        public void ADocumentIsConvertedToAPdfInTheDocumentsFolder()
        {
            var phone = new PhoneSession();

            var shown = phone.Convert("1", PhoneSession.MakeFile("notes.txt", "Meeting notes"), "Conversion completed, notes.pdf is saved in DOCUMENTS, do you want to share it?");

            // The progress text must appear before the completion prompt.
            Assert.Contains("Please wait while conversion is in progress.\nAt Stage 2\nPhase 1.", shown);

            Assert.Equal("%PDF", header(Path.Combine(phone.Documents, "notes.pdf"), 4));
        }

        [Fact]
        public void APdfIsConvertedToTiff()
        {
            var phone = new PhoneSession();
            phone.Convert("2", PhoneSession.MakePdf());

            // "II*\0" is the little-endian TIFF signature, and the output keeps the PDF's base
            // name "letter".
            Assert.Equal("II*\0", header(Path.Combine(phone.Documents, "letter.tif"), 4));
        }

        [Fact]
        public void APdfIsConvertedToWord()
        {
            var phone = new PhoneSession();
            phone.Convert("3", PhoneSession.MakePdf());

            // A .docx file is a zip container, so it starts with "PK".
            Assert.Equal("PK", header(Path.Combine(phone.Documents, "letter.docx"), 2));
        }

        [Fact]
        public void AFileTheApiCantConvertOrAnApiThatDoesntAnswerEndsInAMessage()
        {
            var phone = new PhoneSession();
            phone.Convert("1", PhoneSession.MakeFile("data.xyz", "?"), "Currently, we are not supporting the conversion for this file type.");
            phone.Tap("1", PhoneSession.MainPage);

            // The server stays reachable but every endpoint path is wrong. The variable stays
            // changed for this test only, because each new PhoneSession sets it back.
            Environment.SetEnvironmentVariable("CONVERSION_API_URI", Environment.GetEnvironmentVariable("CONVERSION_API_URI") + "/missing");
            phone.Tap("1", "[file picker]");
            phone.Tap(PhoneSession.MakeFile("notes.txt", "n"), "Could not connect to the conversion service.");
            phone.Tap("1", PhoneSession.MainPage);

            // Binding to port 0 takes a free port, and stopping the listener right away leaves
            // that port with nothing listening, so the connection is refused.
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            Environment.SetEnvironmentVariable("CONVERSION_API_URI", "http://" + closed.LocalEndpoint);
            closed.Stop();
            phone.Tap("1", "[file picker]");
            phone.Tap(PhoneSession.MakeFile("notes.txt", "n"), "An exception occured. Please try again.");
            phone.Tap("1", PhoneSession.MainPage);

            // None of the three failed attempts may leave a file in Documents, whether or not the
            // folder exists.
            Assert.False(Directory.Exists(phone.Documents) && Directory.EnumerateFiles(phone.Documents).Any());
        }

        [Fact]
        public void BackDuringAConversionAbortsItOnYes()
        {
            var phone = new PhoneSession();
            phone.Convert("1", PhoneSession.MakeFile("notes.txt", "n"), "Please wait while conversion");

            // Back while the wait message shows asks for confirmation, and Yes returns to the main
            // page.
            phone.Tap("back", "Do you want to abort?\n  1. Yes\n  2. No");
            phone.Tap("1", PhoneSession.MainPage);
            phone.Tap("4", "4. Cancel");

            // The span runs through opening row 4 and cancelling it; a share prompt there would
            // mean the aborted conversion still finished.
            Assert.DoesNotContain("do you want to share", phone.Tap("4", PhoneSession.MainPage));
        }

        [Fact]
        public void TheConvertedFileIsSharedAndTheThirdConversionAsksForARating()
        {
            var phone = new PhoneSession();
            var document = PhoneSession.MakeFile("notes.txt", "n");
            phone.Convert("1", document);

            var chooser = phone.Tap("1", "fileprovider/notes.pdf");
            // Saying yes shares the PDF through a content URI under the app's file provider.
            Assert.Contains("[chooser] Share converted file with: android.intent.action.SEND type=application/pdf STREAM=content://pdfconversion.droid.fileprovider/notes.pdf", chooser);

            phone.Tap("1", "[file picker]");
            // The second conversion of the same document is answered with No, and a second notes
            // file is saved beside the first.
            phone.Tap(document, "do you want to share");
            phone.Tap("2", PhoneSession.MainPage);
            phone.Tap("1", "[file picker]");
            // The third conversion shows the share prompt without the rating, which appears only
            // after answering that prompt.
            Assert.DoesNotContain("Rate us", phone.Tap(document, "do you want to share"));

            phone.Tap("2", "-- Rate us --\nAre you enjoying using PDF Converter?\n  1. Yes, for sure\n  2. Ask me later\n  3. Never ask again\n");
            phone.Tap("1", "[opens] android.intent.action.VIEW market://details?id=pdfConversion.Droid\n");
            // The second save of notes.pdf is renamed to notes_1.pdf instead of overwriting the
            // first.
            Assert.True(File.Exists(Path.Combine(phone.Documents, "notes_1.pdf")));
        }

        [Fact]
        public void ADocumentHandedInAtStartIsConvertedWithoutThePicker()
        {
            // The session starts with the document handed in, so the first tap only grants the
            // permission.
            var phone = new PhoneSession(PhoneSession.MakeFile("handed.txt", "Handed in"));
            phone.Tap("1", "[permission granted]");

            // The second tap converts the handed-in document directly, with no picker printed in
            // between.
            Assert.DoesNotContain("[file picker]", phone.Tap("1", "do you want to share"));
            Assert.Equal("%PDF", header(Path.Combine(phone.Documents, "handed.pdf"), 4));
        }

        [Fact]
        public void ADocumentHandedInThatCantBeReadSaysSo()
        {
            var phone = new PhoneSession("/nonexistent/handed.txt");
            phone.Tap("1", "[permission granted]");

            // A handed-in path that can't be read is reported only when the conversion is
            // attempted.
            phone.Tap("1", "Can't access the file.");
        }
    }
}
