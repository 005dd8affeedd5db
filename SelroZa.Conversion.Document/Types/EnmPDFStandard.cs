namespace SelroZa.Conversion.Document.Types
{
    /// <summary>
    /// Enumerate the possible PDF standard.
    /// </summary>
    public enum EnmPDFStandard
    {
        /// <summary>
        /// Standard PDF (valid for most of the scenarios).
        /// </summary>
        PDF = 0,

        /// <summary>
        /// PDF/A-1a
        /// </summary>
        PDF_A = 1,

        /// <summary>
        /// PDF/X-3
        /// </summary>
        PDF_X = 2
    }
}
