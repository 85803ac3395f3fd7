using System;
using System.Linq;
using System.Runtime.Serialization;

namespace RP1210.Exceptions
{
    /// <summary>
    /// A necessary method from the RP1210 library was not available 
    /// Uses the "Standard Expection" design pattern
    /// </summary>
    public class NecessaryLibraryFunctionsMissingException : OpeningLibraryFailedException
    {
        /// <summary>
        /// Leaves MissingFunctionNames null; callers reading the list must allow for that.
        /// </summary>
        public NecessaryLibraryFunctionsMissingException()
        {
        }

        public NecessaryLibraryFunctionsMissingException(string message, string[] missingFunctionNames) : base(message)
        {
	        // Copies the array so later changes to the caller's array do not alter the list held
	        // here; a null argument throws here.
	        this.MissingFunctionNames = missingFunctionNames.ToArray();
        }

        public NecessaryLibraryFunctionsMissingException(string message, Exception inner) : base(message, inner)
        {
        }

        protected NecessaryLibraryFunctionsMissingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// The name of the methods that are missing
        /// </summary>
        public string[] MissingFunctionNames { get; internal set; }
    }
}
