/*
 * Pairs a list of UnitElement channels with a list of EntryInfo entries; both are the caller's
 * lists, stored and returned without copying.
 */
using System.Collections.Generic;
using AtfxTools.AtfxElements;

internal class ImportResult
{
    private readonly List<UnitElement> _channels;
    private readonly List<EntryInfo> _entries;

    internal ImportResult(List<UnitElement> channels, List<EntryInfo> entries)
    {
        _channels = channels;
        _entries = entries;
    }

    public List<UnitElement> Channels => _channels;

    public List<EntryInfo> Entries => _entries;
}
