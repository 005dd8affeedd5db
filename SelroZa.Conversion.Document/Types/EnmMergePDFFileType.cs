/*
 * Marks whether a MergePDFInfo item's bytes hold a PDF or an image.
 */
namespace SelroZa.Conversion.Document.Types
{
    public enum EnmMergePDFFileType
    {
        PDF = 0,
        Image = 1
    }
}
