namespace MelnoZa.Common.Security
{
	using System;
	using System.Security.Cryptography;
	using MelnoZa.Common;

	/// <summary>
	/// this class decodes the raw license data into its parts.  the license format is:
	///     0 - 3  : prefix, = "RSA1"
	///     4 - 7  : size of the exponent
	///     8 -11  : size of the modulus
	///     12-15  : size of the public exponent
	///     16-131 : public modulus (128 bytes)
	///     132 on space for the rest of the stuff required to create an RSA provider
	/// 
	/// At the time this is being written, the code will not yet support this
	/// full syntax.  It does not yet support exponent length and the fixed
	/// length of the constituent parts.  The actual syntax supported is:
	/// 
	///     0 - 7  : prefix, = "RSA2"
	///     8 -11  : size of the exponent
	///     12-15  : size of the modulus
	///     16-131 : public modulus (128 bytes)
	/// 
	/// The full syntax for the private key gets:
	///     0 - 7  : prefix, = "RSA2"
	///     8 -8+(28)    : padding = 0's
	///     8+(28)+4 - 8+(28)+4+(4) : size of the exponent (big endian unsigned)
	///     8+(28)+4+(4) - 8+(28)+4+(4)+(4) : size of the modulus (big endian unsigned)
	///     8+(28)+4+(4)+(4) - 8+(28)+4+(4)+(4)+(128) : The modulus (big endian unsigned)
	///     8+(28)+4+(4)+(4)+(128)  - 8+(28)+4+(4)+(4)+(128)+(64)  : The "P" prime, big endian unsigned
	///     8+(28)+4+(4)+(4)+(128)+(64) - 8+(28)+4+(4)+(4)+(128)+(64)+(64) : The "Q" prime, big endian unsigned
	///     8+(28)+4+(4)+(4)+(128)+(64)+(64) - 8+(28)+4+(4)+(4)+(128)+(64)+(64)+(64) : DP, big endian unsigned
	///     8+(28)+4+(4)+(4)+(128)+(64)+(64)+(64)  - 8+(28)+4+(4)+(4)+(128)+(64)+(64)+(64)+(64) : DQ, big endian unsigned
	///     8+(28)+4+(4)+(4)+(128)+(64)+(64)+(64)+(64) - 8+(28)+4+(4)+(4)+(128)+(64)+(64)+(64)+(64)+(64) : inverq, big endian unsigned
	///     8+(28)+4+(4)+(4)+(128)+(64)+(64)+(64)+(64)+(64) - 8+(28)+4+(4)+(4)+(128)+(64)+(64)+(64)+(64)+(64)+(128) : d, big endian unsigned
	/// 
	/// after the above data, at position     8+(28)+4+(4)+(4)+(128)+(64)+(64)+(64)+(64)+(64)+(128), there is 
	/// another section of data which indicates the start menu text for any features that are restricted.
	/// Here is that format:
	///     0       : 1 byte holding the number of features that are restricted
	///     for each feature structure:
	///         0   : 1 byte holding the size of the feature name (strlen of name)
	///         1-X : the feature name in unicode, the length of the bytes must equal the value in the bytes 
	///               before it.  Unicode is null terminated.
	///         X+1 : 1 byte holding the size of the start menu text
	///         X+2 : the start menu text the length of the bytes must equal the value is the bytes before it.
	///               unicode is null terminted.
	/// </summary>
	internal class RawLicenseInfo
	{
		// size of the rsa1 prefix, in bytes
		private const Int32 RSA1_PREFIX_LENGTH = 20;

		// size of the rsa2 prefix, in bytes
		private const Int32 RSA2_PREFIX_LENGTH = 8;

		// padding for the rsa1 prefix
		private const Int32 PADDING_BETWEEN_PREFIX_AND_EXPONENT_LENGTH = 4;

		private RawLicenseInfo()
		{
		}

		/// <summary>
		/// Reads RSA fields from licence bytes and reverses each one, turning the stored
		/// little-endian order into the big-endian order RSAParameters uses. Null or empty input
		/// returns parameters with every field null.
		/// </summary>
		public static RSAParameters DecodeRawLicenseData(byte[] vals)
		{
			// create the parameters
			RSAParameters rsaParams = new RSAParameters();

			// check that the data is valid
			if (vals == null || vals.Length < 1)
			{
				return rsaParams;
			}

			// check the length
			bool isPrivateKey = IsPrivateKeyCandidate(vals);

			// check the prefix
			if (isPrivateKey && !IsRSA1Candidate(vals))
			{
				return rsaParams;
			}

			if (!isPrivateKey && !IsRSA2Candidate(vals))
			{
				return rsaParams;
			}

			// The tag is expected at byte 20 for RSA1 and byte 8 for RSA2. The exponent field then
			// starts 8 bytes later, at byte 28 or 16, and the modulus starts 4 bytes after that,
			// at byte 32 or 20.
			int prefixSize = isPrivateKey ? RSA1_PREFIX_LENGTH : RSA2_PREFIX_LENGTH;
			int offsetToExponent = prefixSize + PADDING_BETWEEN_PREFIX_AND_EXPONENT_LENGTH;

			int exponentLength = sizeof(UInt32); // each length is sizeof(UInt32)
			int offsetAfterExponentLength = offsetToExponent + exponentLength;

			int modulusLength = sizeof(UInt32);  // each length is sizeof(UInt32)
			int offsetAfterModulusLength = offsetAfterExponentLength + modulusLength;

			// For a 160-byte RSA1 buffer the modulus fills bytes 32 to 159 exactly.
			int modulusSize = 1024 / 8;   // modulus is 1024 bits
			int offsetAfterModulus = offsetAfterModulusLength + modulusSize;

			int pSize = 512 / 8;        // p prime
			int offsetAfterP = offsetAfterModulus + pSize;

			int qSize = 512 / 8;        // q prime
			int offsetAfterQ = offsetAfterP + qSize;

			int dpSize = 512 / 8;       // dp
			int offsetAfterDP = offsetAfterQ + dpSize;

			int dqSize = 512 / 8;       // dq
			int offsetAfterDQ = offsetAfterDP + dqSize;

			int inverseQSize = 512 / 8; // inverse q
			int offsetAfterInverseQ = offsetAfterDQ + inverseQSize;

			int dSize = 1024 / 8;       // d

			// The exponent is 4 bytes wide; modulusLength is used only because both length fields
			// share that size.
			rsaParams.Exponent = GetNextBuffer(vals, offsetAfterExponentLength, modulusLength);
			Array.Reverse(rsaParams.Exponent);

			rsaParams.Modulus = GetNextBuffer(vals, offsetAfterModulusLength, modulusSize);
			Array.Reverse(rsaParams.Modulus);

			if (isPrivateKey)
			{
				// The RSA1 path returns only the exponent and modulus; the remaining fields stay
				// null.
				return rsaParams;
			}

			// On the RSA2 path P starts at byte 148, and D ends at byte 596, past the five 64-byte
			// fields and two 128-byte fields.
			rsaParams.P = GetNextBuffer(vals, offsetAfterModulus, pSize);
			Array.Reverse(rsaParams.P);

			rsaParams.Q = GetNextBuffer(vals, offsetAfterP, qSize);
			Array.Reverse(rsaParams.Q);

			rsaParams.DP = GetNextBuffer(vals, offsetAfterQ, dpSize);
			Array.Reverse(rsaParams.DP);

			rsaParams.DQ = GetNextBuffer(vals, offsetAfterDP, dqSize);
			Array.Reverse(rsaParams.DQ);

			rsaParams.InverseQ = GetNextBuffer(vals, offsetAfterDQ, inverseQSize);
			Array.Reverse(rsaParams.InverseQ);

			rsaParams.D = GetNextBuffer(vals, offsetAfterInverseQ, dSize);
			Array.Reverse(rsaParams.D);

			return rsaParams;
		}

		/// <summary>
		/// Returns a copy of the bytes of the given length that start at the given offset.
		/// </summary>
		/// <param name="srcBuffer">Buffer containing all of the data</param>
		/// <param name="offsetOfTheLengthOfTheBytesWeWishToRetrieve">Offset of the first byte to copy.</param>
		/// <param name="expectedLength">number of bytes to copy from the given offset.</param>
		/// <returns>If the srcBuffer is invalid (i.e. null, too small), then null is returned, otherwise the found data is returned</returns>
		private static byte[] GetNextBuffer(byte[] srcBuffer, int offsetOfTheLengthOfTheBytesWeWishToRetrieve, int expectedLength)
		{

			// ensure the buffer is okay
			if ((srcBuffer == null) || (srcBuffer.Length < offsetOfTheLengthOfTheBytesWeWishToRetrieve + expectedLength))
			{
				return null;
			}

			// create the buffer
			byte[] buffer = new byte[expectedLength];

			// copy the data
			Buffer.BlockCopy(srcBuffer, offsetOfTheLengthOfTheBytesWeWishToRetrieve, buffer, 0, expectedLength);

			return buffer;
		}

		/// <summary>
		/// Check to see if the Data that was passed in could potentially be an RSA1 key format (Full RSA private key)
		/// </summary>
		/// <param name="vals">buffer holding the license data</param>
		/// <returns>True if the license data is an RSA1 key, otherwise false</returns>
		private static bool IsRSA1Candidate(byte[] vals)
		{
			byte[] rsa1 = new byte[] { (byte)'R', (byte)'S', (byte)'A', (byte)'1' };
			return IsValidPrefixKey(vals, rsa1, RSA1_PREFIX_LENGTH);
		}

		/// <summary>
		/// Check to see if the Data that was passed in could potentially be an RSA2 key format (Public RSA Key)
		/// </summary>
		/// <param name="vals">buffer holding the license data</param>
		/// <returns>True if the license data is an RSA2 key, otherwise false</returns>
		private static bool IsRSA2Candidate(byte[] vals)
		{
			byte[] rsa2 = new byte[] { (byte)'R', (byte)'S', (byte)'A', (byte)'2' };
			return IsValidPrefixKey(vals, rsa2, RSA2_PREFIX_LENGTH);
		}

		/// <summary>
		/// Check that the prefix part of the license truly exists.
		/// </summary>
		/// <returns>True if the expectedRsaPrefix exists in vals (i.e. Data was in form = RSA1 or RSA2)
		/// False otherwise</returns>
		private static bool IsValidPrefixKey(byte[] vals, byte[] expectedRsaPrefix, int expectedPrefixLength)
		{
			// get the prefix
			byte[] rsaprefix = GetNextBuffer(vals, expectedPrefixLength, PADDING_BETWEEN_PREFIX_AND_EXPONENT_LENGTH);
			if (rsaprefix == null)
			{
				return false;
			}

			// check the prefix against what is expected
			for (int idx = 0; idx < PADDING_BETWEEN_PREFIX_AND_EXPONENT_LENGTH; idx++)
			{
				if (expectedRsaPrefix[idx] != rsaprefix[idx])
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// In this case, we can't check the prefix. We yust check to see if the length
		/// is as expected; set to 160. This function is kind of pointless right now, but may
		/// come in handy in the future in case something is changed in the lengths.
		/// </summary>
		/// <param name="vals">data to check whether it is a valid private key</param>
		/// <returns>True if the data is a valid private key, otherwise false.</returns>
		private static bool IsPrivateKeyCandidate(byte[] vals)
		{
			if (vals == null)
			{
				return false;
			}

			// Length is the only test; the content is checked later by IsRSA1Candidate.
			return (vals.Length == 160);
		}

	}
}
