namespace Velbebex.GarraRio.Reactive.Probes
{
    /// <summary>
    /// How the probe a channel's settings name compares with the probe found on the channel.
    /// </summary>
    public enum ProbeMatchItemState
    {
        Found,
        Selectable,
        Selected,
        NotFound,
        OutOfRange,
        Absent,
        Matched,
        NotMatched,
        NotLoaded,
        NotRequired,
    }
}
