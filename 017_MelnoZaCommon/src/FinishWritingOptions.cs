namespace MelnoZa.Common
{
    /// <summary>
    /// Options for finishing the writing of a file.
    /// </summary>
    public enum FinishWritingOptions
    {
        /// <summary>
        /// Chooses whether an MD5 hash is written when a file is finished.
        /// </summary>
        DoNotWriteMd5Hash,
        WriteMd5Hash
    }
}
