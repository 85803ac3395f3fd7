public partial struct DoubleInterval : IInterval {
    /// <summary>
    /// Both ends shift by the scalar and both endpoint types are kept, so [1,2) plus 0.5 gives
    /// [1.5,2.5). Adding never reverses the order of the ends, so no swap is needed.
    /// </summary>
    public static DoubleInterval Add(DoubleInterval lhs, double rhs) {
        return new DoubleInterval(lhs.lowEnd, lhs.low + rhs, lhs.high + rhs, lhs.highEnd);
    }

    public static DoubleInterval Add(double lhs, DoubleInterval rhs) {
        return new DoubleInterval(rhs.lowEnd, rhs.low + lhs, rhs.high + lhs, rhs.highEnd);
    }

    /// <summary>
    /// Both ends move down by rhs and the endpoint types stay, so (3,5] minus 1 gives (2,4].
    /// </summary>
    public static DoubleInterval Subtract(DoubleInterval lhs, double rhs) {
        return new DoubleInterval(lhs.lowEnd, lhs.low - rhs, lhs.high - rhs, lhs.highEnd);
    }

    /// <summary>
    /// Both ends are scaled and the endpoint types are kept, swapping ends for a negative factor; [1,2] times 3 gives [3,6].
    /// </summary>
    public static DoubleInterval Multiply(DoubleInterval lhs, double rhs) {
        // A negative factor reverses the order, so the old high end becomes the new low end and
        // brings its endpoint type with it: [1,2) times -2 gives (-4,-2]. Zero and -0.0 are not
        // below zero, so they take the other branch and collapse a finite interval onto 0.
        if (rhs < 0) {
            return new DoubleInterval(lhs.highEnd, lhs.high * rhs, lhs.low * rhs, lhs.lowEnd);
        }
        return new DoubleInterval(lhs.lowEnd, lhs.low * rhs, lhs.high * rhs, lhs.highEnd);
    }

    public static DoubleInterval Multiply(double lhs, DoubleInterval rhs) {
        if (lhs < 0) {
            return new DoubleInterval(rhs.highEnd, rhs.high * lhs, rhs.low * lhs, rhs.lowEnd);
        }
        return new DoubleInterval(rhs.lowEnd, rhs.low * lhs, rhs.high * lhs, rhs.highEnd);
    }

    /// <summary>
    /// A zero divisor takes the non-negative branch and yields double infinities: [1,2] over 0
    /// gives [+inf,+inf], and [-1,2] over 0 gives [-inf,+inf].
    /// </summary>
    public static DoubleInterval Divide(DoubleInterval lhs, double rhs) {
        if (rhs < 0) {
            return new DoubleInterval(lhs.highEnd, lhs.high / rhs, lhs.low / rhs, lhs.lowEnd);
        }
        return new DoubleInterval(lhs.lowEnd, lhs.low / rhs, lhs.high / rhs, lhs.highEnd);
    }

    /// <summary>
    /// Each end is narrowed to float and the endpoint types are dropped. Ends outside the float
    /// range become infinities, and the others may round.
    /// </summary>
    public static SimpleFloatInterval ToSimpleFloatInterval(DoubleInterval rng) {
        return new SimpleFloatInterval((float)rng.low, (float)rng.high);
    }

    public static SimpleDoubleInterval ToSimpleDoubleInterval(DoubleInterval rng) {
        return new SimpleDoubleInterval(rng.low, rng.high);
    }

    public static DoubleInterval OpenInterval(double lowEndpoint, double highEndpoint) {
        return new DoubleInterval('(', lowEndpoint, highEndpoint, ')');
    }

    public static DoubleInterval ClosedInterval(double lowEndpoint, double highEndpoint) {
        return new DoubleInterval('[', lowEndpoint, highEndpoint, ']');
    }

    public void SetLow(double min) {
        low = min;
    }

    public double GetLow() {
        return low;
    }

    public void SetHigh(double max) {
        high = max;
    }

    public double GetHigh() {
        return high;
    }

    public void SetLength(double size) {
        high = low + size;
    }

    public double GetLength() {
        return high - low;
    }

    public EndpointType GetLowType() {
        return lowEnd;
    }

    public void SetLowType(EndpointType type) {
        lowEnd = type;
    }

    public EndpointType GetHighType() {
        return highEnd;
    }

    public void SetHighType(EndpointType type) {
        highEnd = type;
    }

    /// <summary>
    /// Expects a bracket or parenthesis at each end and two invariant-culture numbers separated by
    /// a comma, so "(1.5,2]" gives an open low end at 1.5 and a closed high end at 2. Any failure
    /// inside is rethrown as ArgumentException: an empty string, an unknown bracket, a missing
    /// comma or a bad number. Text after a second comma is ignored.
    /// </summary>
    public DoubleInterval(string str) {
        // Assigning default first makes every field definitely assigned, which a struct
        // constructor needs before it can call the instance method convertToType.
        this = default(DoubleInterval);
        try {
            lowEnd = convertToType(str[0]);
            highEnd = convertToType(str[str.Length - 1]);
            str = str.Substring(1, str.Length - 2);
            var text = str.Split(',');
            double num = double.Parse(text[0], System.Globalization.CultureInfo.InvariantCulture);
            double num2 = double.Parse(text[1], System.Globalization.CultureInfo.InvariantCulture);
            low = num;
            high = num2;
        } catch (System.Exception) {
            throw new System.ArgumentException("str must be on the form [0.0,0.0] where [] can be () as well");
        }
    }

    public DoubleInterval(DoubleInterval rhs) {
        this = default(DoubleInterval);
        low = rhs.low;
        lowEnd = rhs.lowEnd;
        high = rhs.high;
        highEnd = rhs.highEnd;
    }

    /// <summary>
    /// Each endpoint character is converted separately, so the exception names the side that
    /// failed. The numbers are stored as given, with no check that low is not above high.
    /// </summary>
    public DoubleInterval(char lowEndpointType, double low, double high, char highEndpointType) {
        this = default(DoubleInterval);
        try {
            lowEnd = convertToType(lowEndpointType);
        } catch (System.Exception) {
            throw new System.ArgumentOutOfRangeException("lowEndpointType must be ')' or ']'");
        }

        try {
            highEnd = convertToType(highEndpointType);
        } catch (System.Exception) {
            throw new System.ArgumentOutOfRangeException("highEndpointType must be ')' or ']'");
        }

        this.low = low;
        this.high = high;
    }

    /// <summary>
    /// Both brackets of a kind map to the same type, so '(' and ')' both mean open. Which side the
    /// character appears on is not checked.
    /// </summary>
    private EndpointType convertToType(char ch) {
        char c = ch;
        switch (c) {
            case '(':
            case ')':
                return EndpointType.OPEN_ENDPOINT;
            case '[':
            case ']':
                return EndpointType.CLOSED_ENDPOINT;
            default:
                throw new System.ArgumentOutOfRangeException("ch must be one of the following ( ) [ ]");
        }
    }

    IInterval IInterval.Clone() {
        return new DoubleInterval(this);
    }

    double IInterval.Low {
        get {
            return low;
        }
    }

    double IInterval.High {
        get {
            return high;
        }
    }

    double IInterval.Length {
        get {
            return GetLength();
        }
    }

    /// <summary>
    /// The test is inclusive at both ends whatever the endpoint types are, so (0,1) includes 0 and
    /// 1. NaN fails both comparisons and is therefore reported as included. If low is above high,
    /// every other value is rejected.
    /// </summary>
    bool IInterval.Includes(double d) {
        if (d < low) {
            return false;
        }

        if (d > high) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// True only when r lies wholly within [low, high], compared inclusively and without endpoint
    /// types: [0,10] includes [2,10] but not [2,11].
    /// </summary>
    bool IInterval.Includes(IInterval r) {
        if (r.Low < low) {
            return false;
        }

        if (r.Low > high) {
            return false;
        }

        if (r.High < low) {
            return false;
        }

        if (r.High > high) {
            return false;
        }

        return true;
    }

    bool IInterval.Excludes(double d) {
        if (d < low) {
            return true;
        }

        if (d > high) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True only when r lies entirely above or entirely below this interval. Touching intervals
    /// such as [0,1] and [1,2] count as overlapping.
    /// </summary>
    bool IInterval.Excludes(IInterval r) {
        if (r.Low > high) {
            return true;
        }

        if (r.High < low) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Clamps to the ends, testing high first: in [0,10], 12 gives 10 and -3 gives 0. NaN fails
    /// both tests and is returned unchanged.
    /// </summary>
    double IInterval.Limit(double d) {
        if (d > high) {
            return high;
        }

        if (d < low) {
            return low;
        }

        return d;
    }

    bool IInterval.Intersects(IInterval r) {
        if (r.Low > high) {
            return false;
        }

        if (r.High < low) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// The overlap comes back as a SimpleDoubleInterval without endpoint types: [0,5] with [3,8]
    /// gives [3,5], and touching intervals give a single point. Disjoint intervals throw
    /// IntervalException.
    /// </summary>
    IInterval IInterval.Intersection(IInterval r) {
        if (!(r.Low > high) && !(r.High < low)) {
            return new SimpleDoubleInterval(System.Math.Max(low, r.Low), System.Math.Min(high, r.High));
        }

        throw new IntervalException();
    }

    IInterval IInterval.Union(IInterval r) {
        // With the global contiguousUnion setting off, the hull is returned even for disjoint
        // intervals, so [0,1] with [3,4] gives [0,4]. With it on, disjoint intervals throw
        // IntervalException.
        if (!IntervalSettings.contiguousUnion || !(r.Low > high) && !(r.High < low)) {
            return new SimpleDoubleInterval(System.Math.Min(low, r.Low), System.Math.Max(high, r.High));
        }

        throw new IntervalException();
    }

    IInterval IInterval.Union(IInterval r, bool strict) {
        // The strict flag replaces the global setting for this one call.
        if (!strict || !(r.Low > high) && !(r.High < low)) {
            return new SimpleDoubleInterval(System.Math.Min(low, r.Low), System.Math.Max(high, r.High));
        }

        throw new IntervalException();
    }

    public DoubleInterval Copy() {
        return new DoubleInterval(this);
    }

    public bool IsOutside(double d) {
        return !IsInside(d);
    }

    /// <summary>
    /// The hash depends only on the product of the ends, truncated toward zero, so [2,3] and [1,6]
    /// both hash to 6. Endpoint types never affect it.
    /// </summary>
    public override int GetHashCode() {
        return (int)(low * high);
    }

    /// <summary>
    /// Square brackets are always written, so an open interval read back through the string
    /// constructor comes out closed.
    /// </summary>
    public override string ToString() {
        return '[' + low.ToString(System.Globalization.CultureInfo.InvariantCulture) + ',' + high.ToString(System.Globalization.CultureInfo.InvariantCulture) + ']';
    }

    public string ToString(string format) {
        return '[' + low.ToString(format, System.Globalization.CultureInfo.InvariantCulture) + ',' + high.ToString(format, System.Globalization.CultureInfo.InvariantCulture) + ']';
    }
}
