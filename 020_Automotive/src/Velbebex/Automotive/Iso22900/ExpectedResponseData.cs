namespace Velbebex.Automotive.Iso22900 {
	using QuavoRix;
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Holds unmanaged copies of the match data; a copy of this struct shares the same pointers, so
	/// only one copy may be disposed.
	/// </summary>
	public struct ExpectedResponseData : IDisposable {
		#region Fields

		private uint responseType;
		private uint acceptanceId;
		private uint respMatchHexLength;
		private IntPtr maskData;
		private IntPtr patternData;
		private uint uniqueResponseIdLength;
		private IntPtr uniqueResponseIds;

		#endregion

		#region Properties

		public ResponseType ResponseType {
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			readonly get => (ResponseType)this.responseType;
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set => this.responseType = (uint)value;
		}

		public uint AcceptanceId {
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			readonly get => this.acceptanceId;
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set => this.acceptanceId = value;
		}

		public byte[] MaskData {
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			readonly get => IntPtrTools.ToArray<byte>(this.maskData, this.respMatchHexLength);
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set {
				// Setting the mask before the pattern fails unless the lengths already match, so
				// the pattern must be assigned first.
				if (value.Length != this.respMatchHexLength) {
					throw new PduApplicationException("Mask must be the same size as the pattern. Always set the pattern before the mask.");
				}

				// Since the pointer is exposed to the native code, it must be freed if it has been allocated.
				if (this.maskData != IntPtr.Zero) {
					Marshal.FreeHGlobal(this.maskData);
				}
				this.maskData = value.ToPtr(0);
			}
		}

		public byte[] PatternData {
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			readonly get => IntPtrTools.ToArray<byte>(this.patternData, this.respMatchHexLength);
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set {
				// Since the pointer is exposed to the native code, it must be freed if it has been allocated.
				if (this.patternData != IntPtr.Zero) {
					Marshal.FreeHGlobal(this.patternData);
				}
				this.patternData = value.ToPtr(0);
				// Changing the pattern length frees any existing mask, which no longer fits, so the
				// mask must be set again afterwards.
				if (this.maskData != IntPtr.Zero && value.Length != this.respMatchHexLength) {
					Marshal.FreeHGlobal(this.maskData);
					this.maskData = IntPtr.Zero;
				}
				this.respMatchHexLength = (uint)value.Length;
			}
		}

		public uint[] UniqueResponseIds {
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			readonly get => IntPtrTools.ToArray<uint>(this.uniqueResponseIds, this.uniqueResponseIdLength);
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set {
				// Since the pointer is exposed to the native code, it must be freed if it has been allocated.
				if (this.uniqueResponseIds != IntPtr.Zero) {
					Marshal.FreeHGlobal(this.uniqueResponseIds);
				}
				this.uniqueResponseIds = value.ToPtr(0);
				this.uniqueResponseIdLength = (uint)value.Length;
			}
		}

		#endregion

		/// <summary>
		/// Frees all three buffers and resets the pointers, so the same memory is not freed again.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void Dispose() {
			Marshal.FreeHGlobal(this.uniqueResponseIds);
			Marshal.FreeHGlobal(this.patternData);
			Marshal.FreeHGlobal(this.maskData);
			this.uniqueResponseIds = IntPtr.Zero;
			this.patternData = IntPtr.Zero;
			this.maskData = IntPtr.Zero;
			this.uniqueResponseIdLength = 0;
			this.respMatchHexLength = 0;
		}
	}
}
