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
        WriteMd5Hash,
        /// <summary>
        /// The host's name for finishing without a hash: the appended data only follows the data
        /// already written and nothing before it is read back.
        /// </summary>
        DoNotOverwriteExistingData = DoNotWriteMd5Hash
    }
}
