using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using ConversionApi;
using PhoneHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>
    /// A phone started as its console starts it, with the conversion API stand-in on a free loopback port;
    /// the test types lines and waits for what the phone prints.
    /// </summary>
    internal sealed class PhoneSession
    {
        /// <summary>
        /// Marker printed when the main page appears, which Start and many taps wait for.
        /// </summary>
        public const string MainPage = "\nTasks:\n";

        /// <summary>
        /// The static initializer starts the host once per test process; port 0 lets the system
        /// choose, and Urls then holds the bound address.
        /// </summary>
        private static readonly string api = ConversionApiHost.Start("http://127.0.0.1:0").Urls.First();

        private readonly Output output = new Output();
        /// <summary>
        /// Index into the printed text before which everything has already been consumed by earlier
        /// waits.
        /// </summary>
        private int seen;

        public PhoneSession(string document = null)
        {
            // Set on every session because a conversion test points this variable elsewhere.
            Environment.SetEnvironmentVariable("CONVERSION_API_URI", api);
            Phone = new Phone(output);
            Start(document);
        }

        public Phone Phone { get; }

        public string Documents => Path.Combine(Phone.Storage, "Documents");

        public void Start(string document = null)
        {
            Phone.Start(document);
            // Waiting here leaves the cursor just after the main page, so a test's first Tap sees
            // only new output.
            Expect(MainPage);
        }

        /// <summary>Types a line and returns what the phone printed up to the expected text.</summary>
        public string Tap(string line, string expected)
        {
            Phone.Input(line);
            return Expect(expected);
        }

        public string Expect(string text)
        {
            // Two minutes leaves room for soffice and gs conversions on a slow machine.
            var deadline = DateTime.UtcNow.AddMinutes(2);
            while (true)
            {
                var printed = output.ToString();
                // The search starts at the cursor, so an earlier occurrence can't satisfy a later
                // wait. For example, with seen at 10 and a five-character text found at 30, the
                // method returns characters 10 to 34 and moves seen to 35.
                int at = printed.IndexOf(text, seen, StringComparison.Ordinal);
                if (at >= 0)
                {
                    var passed = printed.Substring(seen, at + text.Length - seen);
                    seen = at + text.Length;
                    return passed;
                }

                if (DateTime.UtcNow > deadline)
                {
                    // The failure shows only the unconsumed output, which is what the wait was
                    // searching.
                    throw new Xunit.Sdk.XunitException("not shown: " + text + "\nthe phone printed:\n" + printed.Substring(seen));
                }

                Thread.Sleep(50);
            }
        }

        /// <summary>Taps a conversion's row for the storage permission, again for the picker, and picks the document.</summary>
        public string Convert(string row, string document, string expected = "do you want to share")
        {
            Tap(row, "[permission granted]");
            Tap(row, "[file picker]");
            return Tap(document, expected);
        }

        public static string MakeFile(string name, string text)
        {
            var path = Path.Combine(Directory.CreateTempSubdirectory("doc-").FullName, name);
            File.WriteAllText(path, text);
            return path;
        }

        public static string MakePdf()
        {
            var path = Path.Combine(Directory.CreateTempSubdirectory("doc-").FullName, "letter.pdf");
            // Ghostscript renders one page from inline PostScript into letter.pdf, and WaitForExit
            // makes sure the file is complete before the path is returned.
            Process.Start("gs", new[] { "-q", "-dBATCH", "-dNOPAUSE", "-sDEVICE=pdfwrite", "-o", path, "-c", "/Helvetica findfont 24 scalefont setfont 72 720 moveto (Hello PDF) show showpage" }).WaitForExit();
            return path;
        }

        /// <summary>
        /// The phone may print from other threads while Expect reads, so every append and read
        /// takes the same lock.
        /// </summary>
        private sealed class Output : TextWriter
        {
            private readonly StringBuilder text = new StringBuilder();

            public override Encoding Encoding => Encoding.UTF8;

            public override void Write(char value)
            {
                lock (text)
                {
                    text.Append(value);
                }
            }

            public override void Write(string value)
            {
                lock (text)
                {
                    text.Append(value);
                }
            }

            public override string ToString()
            {
                lock (text)
                {
                    return text.ToString();
                }
            }
        }
    }
}
