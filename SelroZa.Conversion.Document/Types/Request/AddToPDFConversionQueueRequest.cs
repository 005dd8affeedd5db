/*
 * Queue request for converting a named file, sent as base64 bytes, together with author, title,
 * keywords and subject strings.
 */
using Newtonsoft.Json;

namespace SelroZa.Conversion.Document.Types.Request
{
    public class AddToPDFConversionQueueRequest : BaseRequest
    {
        /// <summary>
        /// Each of these string fields stays null when it is omitted from the JSON.
        /// </summary>
        [JsonProperty("authorName")]
        public string AuthorName { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("keywords")]
        public string Keywords { get; set; }

        [JsonProperty("subject")]
        public string Subject { get; set; }

        [JsonProperty("fileName")]
        public string FileName { get; set; }

        [JsonProperty("fileBytes")]
        public byte[] FileBytes { get; set; }
    }
}
