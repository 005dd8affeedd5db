/*
 * PDF or image output; GetFileName maps these to .pdf and .png.
 */
namespace SelroZa.Conversion.Document.Types
{
    public enum EnmWebConversionType
    {
        PDF = 0,
        Image = 1
    }
}
