/*
 * Checks licence keys of the form XXXX-XXXX-XXXX-XXXX against a batch-and-serial string. Each key
 * embeds a number in its third group. CheckCode reads that number back, rebuilds the expected key
 * from an MD5 hash of the serial with the number inserted, and compares the two. Callers run
 * CheckMask first, then RemoveDashesFromPassword, then CheckCode.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace MelnoZa.Common.Licence
{
    public static class LicenceCode
    {
        private const int PassNumOffset = 8;
        private const int HexRadix = 16;

        public delegate string PerformConvertion(string hashCode);

        public static string RemoveDashesFromPassword(string hashCode)
        {
            if (string.IsNullOrEmpty(hashCode))
                return null;
            // Removes every dash, so a 19-character key that passed CheckMask becomes 16
            // characters.
            string[] hashCodeParts = hashCode.Split('-');
            StringBuilder hashCodeStripped = new StringBuilder();
            foreach (string part in hashCodeParts)
            {
                hashCodeStripped.Append(part);
            }
            return hashCodeStripped.ToString();
        }

        public static bool CheckCode(string inputtedCodeWithDashesRemoved, string batchAndSerialKey)
        {
            if (string.IsNullOrEmpty(inputtedCodeWithDashesRemoved))
                return false;

            uint passNum = GetKeyFromHashCode(inputtedCodeWithDashesRemoved);
            string hashCode = GenerateLicenceKey(batchAndSerialKey, passNum);

            // The comparison ignores case, since the generated key is upper case.
            return hashCode.Equals(inputtedCodeWithDashesRemoved, StringComparison.CurrentCultureIgnoreCase);

        }

        public static bool CheckMask(string str)
        {
            char[] maskChrs = "0000-0000-0000-0000".ToCharArray();
            char[] strChrs = str.ToCharArray();
            if (maskChrs.Length != strChrs.Length)
                return false;

            int[] arrInt = new int[strChrs.Length];

            for (int idx = 0; idx < strChrs.Length; idx++)
            {
                // The XOR is zero exactly where a character matches the mask.
                arrInt[idx] = maskChrs[idx] ^ strChrs[idx];
            }

            // Only positions 4, 9 and 14 are checked, so the key must be 19 characters with dashes
            // there; the other characters are not tested. XOR values are never negative, so a zero
            // sum means all three match.
            return arrInt[4] + arrInt[9] + arrInt[14] == 0;

        }

        private static string GenerateLicenceKey(string batchAndSerialKey, uint passNum)
        {
            string stringToIncludeInHash = GetBoundedSerialFromSerialAndNum(batchAndSerialKey, passNum);
            string hashed = MD5Hash(stringToIncludeInHash);

            StringBuilder sb = new StringBuilder();
            // Layout: hash characters 0-7, the number as three upper-case hex digits, a literal F,
            // then hash characters 12-15. A number of 5 gives "005F" in the middle, for 16
            // characters in all.
            sb.Append(hashed.Substring(0, 4));
            sb.Append(hashed.Substring(4, 4));
            sb.Append(passNum.ToString("X3"));
            sb.Append('F');
            sb.Append(hashed.Substring(12, 4));

            return sb.ToString().ToUpper();
        }

        private static string GetBoundedSerialFromSerialAndNum(string batchAndSerialKey, uint passNum)
        {
            string[] serialParts = batchAndSerialKey.Split('-');

            // insert passNum between the two parts of batchAndSerialKey.
            StringBuilder sb = new StringBuilder();
            sb.Append(serialParts[0]);
            // The number is written in decimal between the parts: "P-H012" with number 5 gives
            // "P5H012". Any parts after a second dash are dropped.
            sb.Append(passNum);
            sb.Append(serialParts[1]);
            return sb.ToString();
        }

        private static string MD5Hash(string input)
        {
            // Use input string to calculate MD5 hash
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = Encoding.Default.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash)
            {
                // Lower-case hex, two digits per byte, giving a 32-character string.
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }

        private static uint GetKeyFromHashCode(string inputtedCodeWithDashesRemoved)
        {
            // Characters 8 to 10 hold the number written by GenerateLicenceKey; text that is not
            // hex yields 0.
            string str = inputtedCodeWithDashesRemoved.Substring(8, 3);

            try
            {
                uint num = Convert.ToUInt32(str, 16);
                return num;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }

}
