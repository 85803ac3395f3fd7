namespace NoiseVibrationHarshness.Gui.TimeSignal
{
    /// <summary>
    /// The first and last sample indexes (both inclusive) of a selection of a signal.
    /// </summary>
    public struct StartAndEndIndexes
    {
        public StartAndEndIndexes(int startIndex, int endIndex)
        {
            StartIndex = startIndex;
            EndIndex = endIndex;
        }

        public int StartIndex { get; }

        public int EndIndex { get; }
    }
}
