/*
 * Bundles four lists of element objects so they travel as one value. The constructor keeps the
 * references it is given, with no copy and no null check. Each property returns that same list, so
 * a change made through either side is seen by both.
 */
using System.Collections.Generic;

internal class MeasurementLists
{
    private readonly List<LocalColumnElement> channels;
    private readonly List<MeasurementQuantityElement> channelGroups;
    private readonly List<ChannelElement> measurements;
    private readonly List<ObdiiPidElement> parameters;

    public MeasurementLists(List<LocalColumnElement> channels, List<MeasurementQuantityElement> channelGroups, List<ChannelElement> measurements, List<ObdiiPidElement> parameters)
    {
        this.channels = channels;
        this.channelGroups = channelGroups;
        this.measurements = measurements;
        this.parameters = parameters;
    }

    public List<LocalColumnElement> Channels => this.channels;

    public List<MeasurementQuantityElement> ChannelGroups => channelGroups;

    public List<ChannelElement> Measurements => measurements;

    public List<ObdiiPidElement> Parameters => parameters;
}
