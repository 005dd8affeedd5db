/*
 * Queue request with a file name and its bytes, plus the inherited Token and User.
 */
namespace SelroZa.Conversion.Document.Types.Request
{
    public class AddToDOCXConversionQueueRequest : BaseRequest
    {
        public string FileName { get; set; }

        public byte[] FileBytes { get; set; }
    }
}
