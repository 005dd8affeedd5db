/*
 * Conversion targets; MainPage tags each file-open request with one.
 */
namespace pdfConversion.Common
{
    public enum EnmConversionType
    {
        PDF,
        TIFF,
        DOCX,
    }
}
