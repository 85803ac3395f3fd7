namespace NoiseVibrationHarshness.FrequencyMasks;

/// <summary>
/// Represents the <see cref="MaskPoint"/> within frequency mask.
/// </summary>
public readonly struct MaskPoint
{
    /// <summary>
    /// The struct does not enforce any range; the importer is what guarantees a non-negative
    /// frequency. A default instance holds 0 for both values.
    /// </summary>
    private readonly double frequencyValue;
    private readonly double limitYValue;

    /// <summary>
    /// Initializes new instance of <see cref="MaskPoint"/>.
    /// </summary>
    /// <param name="frequencyValue"> Frequency value of the point.</param>
    /// <param name="limitYValue"> Y value of the point in terms of <see cref="Unit"/>.</param>
    public MaskPoint(double frequencyValue, double limitYValue)
    {
        this.frequencyValue = frequencyValue;
        this.limitYValue = limitYValue;
    }

    /// <summary>
    /// The string representation of <see cref="MaskPoint"/>.
    /// </summary>
    /// <returns>Representation of the <see cref="MaskPoint"/>.</returns>
    public override string ToString()
    {
        // Formats numbers with the current culture, unlike the invariant-culture parsing used on
        // import.
        return $"Frequency: {FrequencyValue}, Y: {LimitYValue}";
    }

    /// <summary>
    /// <see cref="MaskPoint"/> containing value of concrete frequency value.
    /// </summary>
    public double FrequencyValue => this.frequencyValue;

    /// <summary>
    /// <see cref="MaskPoint"/> containing value of limit on Y axis.
    /// </summary>
    public double LimitYValue => this.limitYValue;
}
