/*
 * Holds a task's status; a new instance starts at Waiting, the zero value.
 */
namespace SelroZa.Conversion.Document.Types
{
    public class ConversionTaskStatus
    {
        public EnmConversionStatus Status { get; set; }
    }
}
