/*
 * Queue request that carries a list of items to merge, with an optional orientation and paper
 * type.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SelroZa.Conversion.Document.Types.Request
{
    public class AddToMergePDFQueueRequest : BaseRequest
    {
        [JsonProperty("itemsToMerge")]
        public List<MergePDFInfo> ItemsToMerge { get; set; }

        /// <summary>
        /// Null when left out of the JSON. These enums carry no StringEnumConverter, so they
        /// serialize as numbers, such as 1 for Landscape.
        /// </summary>
        [JsonProperty("orientation")]
        public EnmPDFPageOrientation? Orientation { get; set; }

        [JsonProperty("paperType")]
        public EnmPaperType? PaperType { get; set; }
    }
}
