/*
 * Immutable event data that pairs a status text with a display colour for the communication
 * interface, and another text and colour for the vehicle. The constructor fills all four read-only
 * fields, and the properties only return them.
 */
using System.Drawing;

namespace MelnoZa.Common
{
	public class VehicleCommunicationInterfaceStatusEventArgs : System.EventArgs
	{
		#region Members
		// Private data
		private readonly string  _vciStatus;
		private readonly Color   _vciColor;
		private readonly string  _vehicleStatus;
		private readonly Color   _vehicleColor;
		#endregion

		#region Construction
		/// <summary>
		/// Default constructor
		/// </summary>
		public VehicleCommunicationInterfaceStatusEventArgs(string vciStatus, Color vciColor, string vehicleStatus, Color vehicleColor)
		{
			// Values are stored exactly as given; a null string stays null.
			_vciStatus = vciStatus;
			_vciColor = vciColor;
			_vehicleStatus = vehicleStatus;
			this._vehicleColor = vehicleColor;
		}
		#endregion

		#region Properties
		public string VciStatus
		{
			get
			{
				return _vciStatus;
			}
		}
		
		public Color VciColor
		{
			get
			{
				return _vciColor;
			}
		}
		
		public string VehicleStatus
		{
			get
			{
				return _vehicleStatus;
			}
		}
		
		public Color VehicleColor
		{
			get
			{
				return _vehicleColor;
			}
		}
		#endregion
	}
}
