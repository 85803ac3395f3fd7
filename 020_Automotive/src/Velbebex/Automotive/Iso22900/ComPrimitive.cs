/*
 * Wraps one native communication-primitive handle together with the device and channel handles it
 * belongs to. GetStatus asks the native library for the current status and throws if the return
 * code is not Success. Disposal, whether through Dispose or the finalizer, calls the native cancel
 * function once and then drops the API reference.
 */
namespace Velbebex.Automotive.Iso22900 {
	using System;
	using Velbebex.Automotive.Iso22900.Types;

	public sealed class ComPrimitive : IDisposable {
		private readonly uint deviceHandle;
		private readonly uint channelHandle;
		private Iso22900Api api;
		private readonly uint comPrimitiveHandle; // handle
		private bool disposed;

		internal ComPrimitive(Iso22900Api api, uint handle, uint channelHandle, uint deviceHandle) {
			this.comPrimitiveHandle = handle;
			this.api = api;
			this.deviceHandle = deviceHandle;
			this.channelHandle = channelHandle;
		}

		~ComPrimitive() {
			this.Dispose(false);
		}

		internal uint Handle => this.comPrimitiveHandle;

		private bool Disposed {
			get => this.disposed;
			set => this.disposed = value;
		}

		public void Dispose() {
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		public ObjectStatus GetStatus() {
			PduStatus status;
			uint timestamp;
			uint apiError;
			// A failed call throws before any ObjectStatus is built, so the out values are used
			// only after Success.
			PduApiException.ThrowIfError(
				this.api.FunctionLibrary.GetDelegate<Iso22900Api.PDUGetStatus>().Invoke(
					this.deviceHandle,
					this.channelHandle,
					this.Handle,
					out status,
					out timestamp,
					out apiError));
			return new ObjectStatus(status, timestamp, apiError);
		}

		private void Dispose(bool disposing) {
			if (this.Disposed) {
				return;
			}

			// The flag is set before the native cancel, so a second Dispose returns at once and
			// does not cancel again.
			this.Disposed = true;
			this.api.FunctionLibrary.GetDelegate<Iso22900Api.PDUCancelComPrimitive>().Invoke(this.deviceHandle, this.channelHandle, this.Handle);
			this.api = null;
		}
	}
}
