using System;

namespace QuavoRix
{
    /// <summary>
    /// Thrown where the code meets a case its implementation does not cover: a bug, not bad input.
    /// </summary>
    [Serializable]
    public class InternalImplementationError : Exception
    {
        public InternalImplementationError(string message) : base(message) { }
    }
}
