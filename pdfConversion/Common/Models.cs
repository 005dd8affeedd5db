/*
 * Plain data carriers passed between the shared page and platform code: file-selection and
 * file-save arguments keyed by conversion type, plus an exception that carries only a message.
 */
using System;
using System.Collections.Generic;

namespace pdfConversion.Common
{
    public class BusinessException : Exception
    {
        public BusinessException(string message) : base(message)
        {
            
        }
    }

    public class FileConversionQueueItem
    {
        public string Id { get; set; }
    }

    public class FileInfo
    {
        public string Path { get; set; }
        public string Name { get; set; }
        public byte[] Data { get; set; }
    }

    public class FileSaveEventArgs
    {
        public EnmConversionType ConversionType { get; set; }
    }

    public class FileSelectEventArgs
    {
        /// <summary>
        /// Extensions include the leading dot, as MainPage builds them, e.g. ".pdf".
        /// </summary>
        public List<string> FilterExtensions { get; set; }
        public EnmConversionType ConversionType { get; set; }
    }
}
