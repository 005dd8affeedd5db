/*
 * Describes a web-to-PDF or web-to-image job. It carries a URI or raw HTML, a browser size,
 * page-number and message placement for header and footer, a PDF standard and a compression flag.
 * Enum fields marked with StringEnumConverter are written to JSON by name, such as "Image" or
 * "Left".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace SelroZa.Conversion.Document.Types.Request
{
    public class ConvertHTMLRequest : BaseRequest
    {
        [JsonProperty("conversionType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public EnmWebConversionType ConversionType { get; set; }

        [JsonProperty("uri")]
        public string Uri { get; set; }

        [JsonProperty("htmlContent")]
        public string HtmlContent { get; set; }

        [JsonProperty("browserWidth")]
        public int? BrowserWidth { get; set; }

        [JsonProperty("browserHeight")]
        public int? BrowserHeight { get; set; }

        [JsonProperty("pageLabel")]
        public string PageLabel { get; set; }

        [JsonProperty("headerPageNumberPosition")]
        [JsonConverter(typeof(StringEnumConverter))]
        public PageHorizontalPosition? HeaderPageNumberPosition { get; set; }

        [JsonProperty("footerPageNumberPosition")]
        [JsonConverter(typeof(StringEnumConverter))]
        public PageHorizontalPosition? FooterPageNumberPosition { get; set; }

        [JsonProperty("messageLabel")]
        public string MessageLabel { get; set; }

        [JsonProperty("headerMessagePosition")]
        [JsonConverter(typeof(StringEnumConverter))]
        public PageHorizontalPosition? HeaderMessagePosition { get; set; }

        [JsonProperty("footerMessagePosition")]
        [JsonConverter(typeof(StringEnumConverter))]
        public PageHorizontalPosition? FooterMessagePosition { get; set; }

        [JsonProperty("pdfStandard")]
        [JsonConverter(typeof(StringEnumConverter))]
        public EnmPDFStandard? PDFStandard { get; set; }

        [JsonProperty("useCompression")]
        public bool UseCompression { get; set; }

        /// <summary>
        /// Picks .png for Image and .pdf otherwise. The base name is "webSite" unless Uri is set;
        /// then it is only the URI's host, without scheme, port, path or query. An empty Uri with
        /// Image gives "webSite.png".
        /// </summary>
        public string GetFileName()
        {
            var extension = ".pdf";

            if (ConversionType == EnmWebConversionType.Image)
            {
                extension = ".png";
            }

            var fileName = "webSite" + extension;

            if (!string.IsNullOrEmpty(Uri))
            {
                // The single-string System.Uri constructor needs an absolute URI, so a relative
                // value such as "page.html" throws. Any such failure is rethrown as
                // ArgumentException("Uri_IsInvalid").
                try
                {
                    System.Uri fileUri = new System.Uri(Uri);
                    fileName = fileUri.Host + extension;
                }
                catch (Exception)
                {
                    throw new ArgumentException("Uri_IsInvalid");
                }
            }

            return fileName;
        }
    }
}
