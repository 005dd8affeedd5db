/*
 * These tests check the format library against fixed values: which extensions belong to which
 * family, paper sizes in pixels, and the file names of web-page conversions, along with the
 * argument errors they raise.
 */
using System;
using System.Linq;
using SelroZa.Conversion.Document;
using SelroZa.Conversion.Document.Types;
using SelroZa.Conversion.Document.Types.Request;
using Xunit;

namespace Program.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Pairs each family's extension list with its predicate so that all nine families go
        /// through the same loops.
        /// </summary>
        private static readonly (Func<string[]> List, Func<string, bool> Is)[] families =
        {
            (FormatHelper.GetWordExtensions, FormatHelper.IsWord),
            (FormatHelper.GetPowerPointExtensions, FormatHelper.IsPowerPoint),
            (FormatHelper.GetExcelExtensions, FormatHelper.IsExcel),
            (FormatHelper.GetMailExtensions, FormatHelper.IsMail),
            (FormatHelper.GetVisioExtensions, FormatHelper.IsVisio),
            (FormatHelper.GetImageExtensions, FormatHelper.IsImage),
            (FormatHelper.GetXpsExtensions, FormatHelper.IsXps),
            (FormatHelper.GetWebExtensions, FormatHelper.IsWeb),
            (FormatHelper.GetPdfExtensions, FormatHelper.IsPdf)
        };

        [Fact]
        public void EveryListedExtensionTellsItsOwnFamilyOnly()
        {
            foreach (var (list, isFamily) in families)
            {
                foreach (var extension in list())
                {
                    // An upper-cased extension after the "File" prefix must still match, so the
                    // family check ignores case.
                    Assert.True(isFamily("File" + extension.ToUpperInvariant()), extension);
                    // Exactly one family may accept each listed extension, so no extension is
                    // claimed twice.
                    Assert.Single(families, f => f.Is("file" + extension));
                }
            }
        }

        [Theory]
        [InlineData("archive.zip")]
        [InlineData("pdf")]
        [InlineData("letter.pdf.bak")]
        public void ANameOutsideTheListsHasNoFamily(string fileName)
        {
            Assert.DoesNotContain(families, f => f.Is(fileName));
        }

        [Theory]
        [InlineData(EnmPaperType.A4, 300, 2480, 3508)]
        [InlineData(EnmPaperType.Letter, 48, 408, 528)]
        public void PaperSizeInPixelsFollowsTheDpi(EnmPaperType paper, int dpi, int width, int height)
        {
            Assert.Equal(width, paper.GetWidthAsPixel(dpi));
            Assert.Equal(height, paper.GetHeightAsPixel(dpi));
        }

        [Fact]
        public void PaperSizeRefusesALowDpiAndAnUnknownPaper()
        {
            // At 47 dpi both dimensions throw, and the message is only the parameter name.
            Assert.Equal("dpi", Assert.Throws<ArgumentException>(() => EnmPaperType.A4.GetWidthAsPixel(47)).Message);
            Assert.Equal("dpi", Assert.Throws<ArgumentException>(() => EnmPaperType.Letter.GetHeightAsPixel(47)).Message);
            // The cast values 0 and 3 are expected to be refused as paper types.
            Assert.Equal("paperType", Assert.Throws<ArgumentException>(() => ((EnmPaperType)0).GetWidthAsPixel(96)).Message);
            Assert.Equal("paperType", Assert.Throws<ArgumentException>(() => ((EnmPaperType)3).GetHeightAsPixel(96)).Message);
        }

        [Theory]
        [InlineData("https://www.example.org/news/today?x=1", EnmWebConversionType.PDF, "www.example.org.pdf")]
        [InlineData("http://example.org", EnmWebConversionType.Image, "example.org.png")]
        [InlineData(null, EnmWebConversionType.PDF, "webSite.pdf")]
        [InlineData("", EnmWebConversionType.Image, "webSite.png")]
        public void WebConversionIsNamedAfterItsHost(string uri, EnmWebConversionType type, string fileName)
        {
            Assert.Equal(fileName, new ConvertHTMLRequest { Uri = uri, ConversionType = type }.GetFileName());
        }

        [Fact]
        public void WebConversionRefusesABadUri()
        {
            var request = new ConvertHTMLRequest { Uri = "not a uri" };

            // Non-empty text that isn't a URI throws instead of falling back to the default name.
            Assert.Equal("Uri_IsInvalid", Assert.Throws<ArgumentException>(() => request.GetFileName()).Message);
        }
    }
}
