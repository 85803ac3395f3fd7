/*
 * Exception types for this API under the abstract PduException base. PduApiException carries a
 * failed native return code, and PduApplicationException reports problems found in managed code.
 * ComLogicalLinkDestroyedException derives from PduApplicationException.
 */
namespace Velbebex.Automotive.Iso22900 {
	using QuavoRix;
	using System;
	using Types;

	public class ComLogicalLinkDestroyedException : PduApplicationException {
		internal ComLogicalLinkDestroyedException() : base(string.Empty) {
		}

		internal ComLogicalLinkDestroyedException(string message) : base(message) {
		}

		/// <summary>
		/// Throws when the flag is true and does nothing otherwise.
		/// </summary>
		internal static void ThrowIfDestroyed(bool wasConsumed) {
			if (wasConsumed) {
				throw new ComLogicalLinkDestroyedException();
			}
		}
	}

	public class PduApiException : PduException {
		/// <summary>
		/// The message is the description text of the return code.
		/// </summary>
		internal PduApiException(DpduReturnCode error) : base(error.GetDescription()) {
		}

		internal static void ThrowIfError(DpduReturnCode error) {
			// Any return code other than Success throws, including codes that are not errors in
			// themselves.
			if (error != DpduReturnCode.Success) {
				throw new PduApiException(error);
			}
		}
	}

	public class PduApplicationException : PduException {
		internal PduApplicationException(string message) : base(message) {
		}
	}

	public abstract class PduException : Exception {
		protected PduException(string message) : base(message) {
		}
	}
}
