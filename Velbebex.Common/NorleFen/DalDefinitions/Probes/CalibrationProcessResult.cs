namespace NorleFen.DalDefinitions.Probes
{
    /// <summary>
    /// Outcome of calibrating an intelligent probe. Pending: nothing was done (no probe support);
    /// Completed: the probe needs no (more) calibration; the Corrupt values say which side failed.
    /// </summary>
    public enum CalibrationProcessResult
    {
        Pending = 0,
        Completed,
        OscilloscopeCorrupt,
        ProbeCorrupt
    }
}
