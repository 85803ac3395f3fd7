/*
 * Stages of a test run, in order from idle through start, cranking, settle and measure to
 * complete.
 */
#pragma warning disable CS1591, S1591

internal enum Phase : int
{
	Idle,
	Start,
	Cranking,
	Settle,
	Measure,
	Complete
}
