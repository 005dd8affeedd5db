/*
 * Horizontal placement of a page number or message; None is the zero value.
 */
namespace SelroZa.Conversion.Document.Types
{
    public enum PageHorizontalPosition
    {
        None = 0,
        Left = 1,
        Right = 2
    }
}
