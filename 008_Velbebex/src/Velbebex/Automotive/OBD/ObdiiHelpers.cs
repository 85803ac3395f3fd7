/*
 * Static helpers that build a byte array of a given length, either filled from a new Random or
 * filled with one repeated value.
 */
using System;

namespace Velbebex.Automotive.OBD
{
    public static class ObdiiHelpers
    {
        public static byte[] GenerateRandomlyFilledByteArray(int requiredArrayLength)
        {
            var result = new byte[requiredArrayLength];
            // A new Random is created on each call, so the bytes cannot be reproduced between
            // calls.
            new Random().NextBytes(result);
            return result;
        }

        public static byte[] GenerateByteArrayFilledWithValue(int requiredArrayLength, byte value)
        {
            var result = new byte[requiredArrayLength];
            for (var i = 0; i < result.Length; i++)
            {
                result[i] = value;
            }
            return result;
        }
    }
}
