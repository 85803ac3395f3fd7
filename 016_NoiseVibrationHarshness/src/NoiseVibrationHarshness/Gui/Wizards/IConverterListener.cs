/*
 * Declares callbacks for a converter device connecting and disconnecting.
 */
namespace NoiseVibrationHarshness.Gui.Wizards
{
	public interface IConverterListener
	{
		void DeviceConnected();
		void DeviceDisconnected();
	}
}
