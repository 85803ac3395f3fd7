/*
 * Exposes a read-only flag saying whether an implementer is enabled.
 */
#pragma warning disable CS1591, S1591

internal interface IEnableable
{
	bool Enabled { get; }
}
