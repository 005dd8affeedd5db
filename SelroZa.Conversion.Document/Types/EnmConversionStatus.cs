namespace SelroZa.Conversion.Document.Types
{
    /// <summary>
    /// Numeric values are set explicitly; Waiting is 0 and so the default.
    /// </summary>
    public enum EnmConversionStatus
    {
        /// <summary>
        /// The task is waiting to be processed
        /// </summary>
        Waiting = 0,

        /// <summary>
        /// The task is completed.
        /// </summary>
        Completed = 1,

        /// <summary>
        /// An error prevent to complete the task.
        /// </summary>
        Failed = 2
    }
}
