namespace SelroZa.Conversion.Document.Types
{
    /// <summary>
    /// Enumerate for supported paper types
    /// </summary>
    public enum EnmPaperType
    {
        /// <summary>
        /// ISO 216 A4 (210 x 297 mm, 8.3 x 11.7 inches)
        /// </summary>
        A4 = 1,

        /// <summary>
        /// North American 8.5 x 11 inch (215.9 x 279.4 mm)
        /// </summary>
        Letter = 2
    }
}
