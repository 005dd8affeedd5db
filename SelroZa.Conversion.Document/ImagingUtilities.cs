/*
 * Extension methods that turn a paper type and a resolution into page width or height in pixels.
 * They multiply the sheet's size in inches by the dpi and round the result. Both throw
 * ArgumentException for a dpi below 48 or for any paper type other than A4 and Letter.
 */
using System;
using SelroZa.Conversion.Document.Types;

namespace SelroZa.Conversion.Document
{
    public static class ImagingUtilities
    {
        public static int GetWidthAsPixel(this EnmPaperType paperType, int dpi)
        {
            // This check runs before the paper switch, so a low dpi is reported even when the
            // paper type is also unsupported.
            if (dpi < 48)
            {
                throw new ArgumentException("dpi");
            }

            double inch = 1;

            switch (paperType)
            {
                case EnmPaperType.A4:
                {
                    inch = 8.2675;
                    break;
                }
                case EnmPaperType.Letter:
                {
                    inch = 8.5;
                    break;
                }
                default:
                {
                    throw new ArgumentException("paperType");
                }
            }

            // Math.Round rounds halves to even. A4 at 96 dpi gives 8.2675 × 96 = 793.68 → 794, and
            // Letter at 49 dpi gives 416.5 → 416.
            double calc = Math.Round(inch * dpi);

            return (int)calc;
        }

        public static int GetHeightAsPixel(this EnmPaperType paperType, int dpi)
        {
            if (dpi < 48)
            {
                throw new ArgumentException("dpi");
            }

            double inch = 1;

            switch (paperType)
            {
                case EnmPaperType.A4:
                {
                    inch = 11.6925;
                    break;
                }
                case EnmPaperType.Letter:
                {
                    inch = 11;
                    break;
                }
                default:
                {
                    throw new ArgumentException("paperType");
                }
            }

            // A4 at 96 dpi gives 11.6925 × 96 = 1122.48 → 1122. Letter at 300 dpi gives 3300.
            double calc = Math.Round(inch * dpi);

            return (int)calc;
        }
    }
}
