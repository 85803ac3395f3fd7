using System;

namespace Velbebex.Common
{
    /// <summary>
    /// The password of the encrypted resources (vehicle-type definitions, OEM diagnostic tool settings).
    /// It is a hidden value, held in a resource this source does not include.
    /// </summary>
    public static class EncryptedResourcePasswordGenerator
    {
        public static string Generate()
        {
            throw new InvalidOperationException(
                "The encrypted resource password is held in a resource this source does not include.");
        }
    }
}
