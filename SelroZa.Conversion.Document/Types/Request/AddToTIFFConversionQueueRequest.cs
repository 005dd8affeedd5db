/*
 * Queue request with a file and an optional target resolution, which is null when not given.
 */
namespace SelroZa.Conversion.Document.Types.Request
{
    public class AddToTIFFConversionQueueRequest : BaseRequest
    {
        public int? TargetResolution { get; set; }

        public string FileName { get; set; }

        public byte[] FileBytes { get; set; }
    }
}
