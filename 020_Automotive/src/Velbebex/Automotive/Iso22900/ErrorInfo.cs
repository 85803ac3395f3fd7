/*
 * Holds one error event as a fixed set of values: the error code, a timestamp, an extra info value
 * and the handle of the communication primitive it concerns.
 */
namespace Velbebex.Automotive.Iso22900 {
	using Types;

	public class ErrorInfo {
		private readonly EventError errorCodeId;
		private readonly uint timestamp;
		private readonly uint extraInfo;
		private readonly uint comPrimitiveHandle;

		internal ErrorInfo(EventError errorCodeId, uint timestamp, uint extraInfo, uint comPrimitiveHandle) {
			this.errorCodeId = errorCodeId;
			this.timestamp = timestamp;
			this.extraInfo = extraInfo;
			this.comPrimitiveHandle = comPrimitiveHandle;
		}

		public EventError Error => this.errorCodeId;

		public uint Timestamp => this.timestamp;

		public uint ExtraInfo => this.extraInfo;

		public uint ComPrimitiveHandle => this.comPrimitiveHandle;

		/// <summary>
		/// Builds a multi-line text with the handle in hexadecimal, so handle 26 prints as 0x1A.
		/// </summary>
		public override string ToString() => $"Error: {this.Error}\n  Timestamp: {this.Timestamp}\n  ExtraInfo: {this.ExtraInfo}\n  Com Primitive Handle: 0x{this.ComPrimitiveHandle:X}";
	}
}
