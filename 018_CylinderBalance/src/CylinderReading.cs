using CylinderBalance;

/// <summary>
/// Snapshot of one cylinder's entry from a data set; an empty set yields all zeros
/// and a default cylinder.
/// </summary>
internal readonly struct CylinderReading
{
    private readonly Cylinder cylinder;

    private readonly int sequence;

    private readonly int offset;

    private readonly float magnitude;

    internal CylinderReading(CylinderDataSet.CylinderChannelHistory data, int index)
    {
        // The index is read only when the history is non-empty, so an out-of-range index on an
        // empty set does not throw. Offset and Sequence are the running misfire and cycle totals
        // (the bar graph's counter over its total).
        this.offset = ((data.Count == 0) ? 0 : data.Misfires[index]);
        this.sequence = ((data.Count == 0) ? 0 : data.Times[index]);
        this.magnitude = ((data.Count == 0) ? 0f : data.GetAverage(index));
        this.cylinder = ((data.Count != 0) ? data.Cylinders[index] : default(Cylinder));
    }

    public Cylinder Cylinder
    {
        get
        {
            return this.cylinder;
        }
    }

    public int Sequence
    {
        get
        {
            return this.sequence;
        }
    }

    public int Offset
    {
        get
        {
            return this.offset;
        }
    }

    public float Magnitude
    {
        get
        {
            return this.magnitude;
        }
    }
}
