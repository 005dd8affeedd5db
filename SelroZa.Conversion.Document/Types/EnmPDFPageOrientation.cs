/*
 * Page orientation; Portrait is the zero value, so non-nullable fields default to it.
 */
namespace SelroZa.Conversion.Document.Types
{
    public enum EnmPDFPageOrientation
    {
        Portrait = 0,
        Landscape = 1
    }
}
