public partial struct TypedPoint {
    public static DoublePoint ToDoublePoint(TypedPoint key) {
        return new DoublePoint(key.x, key.y);
    }

    public static FloatPoint ToFloatPoint(TypedPoint key) {
        // Each coordinate is narrowed to float, so values beyond the float range become
        // infinities.
        return new FloatPoint((float)key.x, (float)key.y);
    }

    public static int CompareX(TypedPoint a, TypedPoint b) {
        return a.x.CompareTo(b.x);
    }

    /// <summary>
    /// Swapping the operands gives descending order for a sort that takes this as a comparison.
    /// </summary>
    public static int CompareXDescending(TypedPoint a, TypedPoint b) {
        return b.x.CompareTo(a.x);
    }

    public static int CompareY(TypedPoint a, TypedPoint b) {
        return a.y.CompareTo(b.y);
    }

    public static int CompareYDescending(TypedPoint a, TypedPoint b) {
        return b.y.CompareTo(a.y);
    }

    public TypedPoint(double x, double y, PointKind type) {
        this.x = x;
        this.y = y;
        this.type = type;
    }

    public override string ToString() {
        // The coordinates are formatted in the current culture, so the decimal separator can
        // change between machines.
        return type.ToString() + ": [" + x.ToString() + "," + y.ToString() + "]";
    }
}
