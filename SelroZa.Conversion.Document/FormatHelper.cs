/*
 * Sorts file names into document families by extension. Each family has a Get method that returns
 * its list of dotted extensions, and a paired Is method that walks that list and tests whether the
 * name ends with any entry, ignoring case. Adding an extension to a Get method therefore also
 * changes what the paired Is method accepts. No entry here is a suffix of another entry, so a name
 * matches at most one family, and a name without a listed extension matches none. Nothing is
 * cached: every call builds a fresh array.
 */
using System;

namespace SelroZa.Conversion.Document
{
    public static class FormatHelper
    {
        /// <summary>
        /// Plain text (.txt, .text) counts as Word here, so IsWord accepts text files.
        /// </summary>
        public static string[] GetWordExtensions()
        {
            // Each call returns a new array, so a caller may sort or edit the result without
            // changing later calls or the Is checks.
            return new string[]
                {
                    ".doc",
                    ".docx",
                    ".rtf",
                    ".dot",
                    ".dotx",
                    ".dotm",
                    ".docm",
                    ".odt",
                    ".odf",
                    ".ott",
                    ".txt",
                    ".text"
                };
        }

        public static string[] GetPowerPointExtensions()
        {
            return new string[]
                {
                    ".ppt",
                    ".pptx",
                    ".pps",
                    ".pot",
                    ".ppsx",
                    ".pptm",
                    ".ppsm",
                    ".potx",
                    ".potm",
                    ".odp",
                    ".otp"
                };
        }

        /// <summary>
        /// Delimited text (.csv, .tsv) goes with spreadsheets, not with the text entries of the
        /// Word list.
        /// </summary>
        public static string[] GetExcelExtensions()
        {
            return new string[]
                {
                    ".xls",
                    ".xlsx",
                    ".xlsb",
                    ".xlt",
                    ".xltx",
                    ".xltm",
                    ".xlsm",
                    ".csv",
                    ".tsv",
                    ".ods",
                    ".ots"
                };
        }

        /// <summary>
        /// .mht counts as mail here; IsWeb accepts only .html and .htm.
        /// </summary>
        public static string[] GetMailExtensions()
        {
            return new string[]
                {
                    ".msg",
                    ".eml",
                    ".mht"
                };
        }

        public static string[] GetVisioExtensions()
        {
            return new string[]
                {
                    ".vsdx",
                    ".vsx",
                    ".vtx",
                    ".vdx",
                    ".vssx",
                    ".vstx",
                    ".vsdm",
                    ".vssm",
                    ".vstm"
                };
        }

        public static string[] GetImageExtensions()
        {
            return new string[]
                {
                    ".jpg",
                    ".png",
                    ".jpeg",
                    ".tif",
                    ".tiff",
                    ".gif",
                    ".bmp"
                };
        }

        public static string[] GetXpsExtensions()
        {
            return new string[]
                {
                    ".xps",
                    ".oxps"
                };
        }

        public static string[] GetWebExtensions()
        {
            return new string[]
                {
                    ".html",
                    ".htm"
                };
        }

        public static string[] GetPdfExtensions()
        {
            return new string[]
                {
                    ".pdf"
                };
        }

        /// <summary>
        /// Returns true on the first listed extension the name ends with. This is a pure suffix
        /// test, so a full path or "notes.backup.docx" matches, but "notes.docx.bak" does not. An
        /// empty name gives false, and a null name throws NullReferenceException at EndsWith.
        /// </summary>
        public static bool IsWord(string fileName)
        {
            foreach (string ext in GetWordExtensions())
            {
                // InvariantCultureIgnoreCase lets "REPORT.DOCX" match ".docx" whatever the current
                // culture is.
                if (fileName.EndsWith(ext, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the same loop as IsWord. ".ppt" and ".pptx" are separate entries because "x.pptx"
        /// does not end with ".ppt".
        /// </summary>
        public static bool IsPowerPoint(string fileName)
        {
            foreach (string ext in GetPowerPointExtensions())
            {
                if (fileName.EndsWith(ext, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsExcel(string fileName)
        {
            foreach (string ext in GetExcelExtensions())
            {
                if (fileName.EndsWith(ext, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsMail(string fileName)
        {
            foreach (string ext in GetMailExtensions())
            {
                if (fileName.EndsWith(ext, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsVisio(string fileName)
        {
            foreach (string ext in GetVisioExtensions())
            {
                if (fileName.EndsWith(ext, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// "scan.TIFF" matches ".tiff", which ".tif" alone would not, so both spellings must stay
        /// listed.
        /// </summary>
        public static bool IsImage(string fileName)
        {
            foreach (string ext in GetImageExtensions())
            {
                if (fileName.EndsWith(ext, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsXps(string fileName)
        {
            foreach (string ext in GetXpsExtensions())
            {
                if (fileName.EndsWith(ext, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// ".htm" does not match "x.html", so both entries are needed.
        /// </summary>
        public static bool IsWeb(string fileName)
        {
            foreach (string ext in GetWebExtensions())
            {
                if (fileName.EndsWith(ext, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsPdf(string fileName)
        {
            foreach (string ext in GetPdfExtensions())
            {
                if (fileName.EndsWith(ext, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
