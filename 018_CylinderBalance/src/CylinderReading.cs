using CylinderBalance;

/// <summary>
/// Snapshot of one cylinder's entry from a data set; an empty set, where a_ is 0, yields all zeros
/// and a default cylinder.
/// </summary>
internal readonly struct CylinderReading
{
    private readonly Cylinder cylinder;

    private readonly int sequence;

    private readonly int offset;

    private readonly float magnitude;

    internal CylinderReading(CylinderDataSet.er data, int index)
    {
        // The index is read only when a_ is non-zero, so an out-of-range index on an empty set
        // does not throw.
        this.offset = ((data.a_ == 0) ? 0 : data.f[index]);
        this.sequence = ((data.a_ == 0) ? 0 : data.e[index]);
        this.magnitude = ((data.a_ == 0) ? 0f : data.c(index));
        this.cylinder = ((data.a_ != 0) ? data.g[index] : default(Cylinder));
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
