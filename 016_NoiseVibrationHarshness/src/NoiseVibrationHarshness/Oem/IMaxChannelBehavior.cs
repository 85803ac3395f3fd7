/*
 * Declares channel limits: the maximum channel count, three-plus-one support, and whether tach is
 * on a separate channel.
 */
namespace NoiseVibrationHarshness.Oem
{
	public interface IMaxChannelBehavior
	{
		bool SupportThreePlusOne { get; }
		bool IsTachChannelSeparate { get; }

		int GetMaxNoOfChannels();
	}
}
