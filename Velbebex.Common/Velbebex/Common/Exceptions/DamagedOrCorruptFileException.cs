using System;

namespace Velbebex.Common.Exceptions
{
    /// <summary>A file being loaded holds something it never could have been saved with.</summary>
    [Serializable]
    public class DamagedOrCorruptFileException : Exception
    {
        public DamagedOrCorruptFileException(string message)
            : base(message)
        {
        }
    }
}
