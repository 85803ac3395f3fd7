/*
 * Enumerations for block kinds, filter types and three tiers.
 */
namespace Converters
{
	internal enum BlockKind
	{
		Stored,
		Fixed,
		Dynamic
	}

	public enum FilterType
	{
		LowPass,
		HighPass,
		BandPass,
		BandStop
	}

	internal enum Tier
	{
		Low,
		Medium,
		High
	}
}
