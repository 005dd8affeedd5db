/*
 * Base class of the queue and HTML request types, supplying the Token and User strings.
 */
namespace SelroZa.Conversion.Document.Types.Request
{
    public class BaseRequest
    {
        public string Token { get; set; }

        public string User { get; set; }
    }
}
