/*
 * Describes a named group of signals with duration, readiness and loading.
 */
using BrivaVik.Signals;

interface ISignalGroup
{
	Signal[] Signals { get; }
	bool IsReady { get; }
	string Name { get; }
	double Duration { get; }
    void Load(Signal[] signals);
}
