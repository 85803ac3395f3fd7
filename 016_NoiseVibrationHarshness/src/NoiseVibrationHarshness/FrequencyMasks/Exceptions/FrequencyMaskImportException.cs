namespace NoiseVibrationHarshness.FrequencyMasks.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Thrown when any exception during frequency mask custom import session happens.
    /// </summary>
    [Serializable]
    public class FrequencyMaskImportException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FrequencyMaskImportException"/> class.
        /// </summary>
        public FrequencyMaskImportException()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="FrequencyMaskImportException"/> class.
        /// </summary>
        public FrequencyMaskImportException(string message) : base(message)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="FrequencyMaskImportException"/> class.
        /// </summary>
        public FrequencyMaskImportException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Constructor needed for serialization when exception propagates from a remoting server to the client.
        /// </summary>
        protected FrequencyMaskImportException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
