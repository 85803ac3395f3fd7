using System;

namespace Velbebex.Automotive.OBD
{
	/// <summary>
	/// Base for a connected vehicle interface. Callers must Dispose it to release the underlying
	/// connection.
	/// </summary>
	public abstract class ConnectedVciDevice : IDisposable
	{
		public abstract string Name { get; }

		// If the VIN isn't yet instantiated or hasn't been found yet, this will return string.Empty.
		public abstract string VehicleIdentificationNumber { get; }

		#region Functional method(s).

		public abstract void AcquireVin(VinAcquisitionMethods enabledVinAcquisitionMethods, bool alsoRequestPinIfSupported);

		#endregion

		#region IDisposable interface implementation

		public abstract void Dispose();

		#endregion

		/// <summary>
		/// Each subclass decides which status flags mean the vehicle link is usable.
		/// </summary>
		public abstract bool TestVehicleConnection();
	}
}
