/*
 * One merge item: its raw bytes (base64 in JSON) and whether they are a PDF or an image.
 */
using Newtonsoft.Json;

namespace SelroZa.Conversion.Document.Types
{
    public class MergePDFInfo
    {
        [JsonProperty("fileData")]
        public byte[] FileData { get; set; }

        [JsonProperty("fileType")]
        public EnmMergePDFFileType FileType { get; set; }
    }
}
