public partial struct FloatInterval : IInterval {
    /// <summary>
    /// Both ends are added in float arithmetic and the endpoint types are kept. Large ends may
    /// round, so adding 1 to an end of 1e8 leaves it unchanged.
    /// </summary>
    public static FloatInterval Add(FloatInterval lhs, float rhs) {
        return new FloatInterval(lhs.lowEnd, lhs.low + rhs, lhs.high + rhs, lhs.highEnd);
    }

    public static FloatInterval Add(float lhs, FloatInterval rhs) {
        return new FloatInterval(rhs.lowEnd, rhs.low + lhs, rhs.high + lhs, rhs.highEnd);
    }

    public static FloatInterval Subtract(FloatInterval lhs, float rhs) {
        return new FloatInterval(lhs.lowEnd, lhs.low - rhs, lhs.high - rhs, lhs.highEnd);
    }

    /// <summary>
    /// Both ends are scaled in float and the endpoint types are kept, with ends and types swapped for
    /// a negative scalar; [1,2] times 3 gives [3,6].
    /// </summary>
    public static FloatInterval Multiply(FloatInterval lhs, float rhs) {
        // A negative float -0f is not below zero, so it takes the order-keeping branch like 0.
        return rhs < 0 ? new FloatInterval(lhs.highEnd, lhs.high * rhs, lhs.low * rhs, lhs.lowEnd) : new FloatInterval(lhs.lowEnd, lhs.low * rhs, lhs.high * rhs, lhs.highEnd);
    }

    public static FloatInterval Multiply(float lhs, FloatInterval rhs) {
        return lhs < 0 ? new FloatInterval(rhs.highEnd, rhs.high * lhs, rhs.low * lhs, rhs.lowEnd) : new FloatInterval(rhs.lowEnd, rhs.low * lhs, rhs.high * lhs, rhs.highEnd);
    }

    public static FloatInterval Divide(FloatInterval lhs, float rhs) {
        // A zero divisor yields float infinities: [1,2] over 0 gives [+inf,+inf], and [-1,2] over
        // 0 gives [-inf,+inf].
        return rhs < 0 ? new FloatInterval(lhs.highEnd, lhs.high / rhs, lhs.low / rhs, lhs.lowEnd) : new FloatInterval(lhs.lowEnd, lhs.low / rhs, lhs.high / rhs, lhs.highEnd);
    }

    /// <summary>
    /// Copies the float ends as they are and drops the endpoint types.
    /// </summary>
    public static SimpleFloatInterval ToSimpleFloatInterval(FloatInterval rng) {
        return new SimpleFloatInterval(rng.low, rng.high);
    }

    public static SimpleDoubleInterval ToSimpleDoubleInterval(FloatInterval rng) {
        // Widening to double is exact, so each end keeps the float value it holds, including any
        // rounding it already carries.
        return new SimpleDoubleInterval((double)rng.low, (double)rng.high);
    }

    public static FloatInterval OpenInterval(float lowEndpoint, float highEndpoint) {
        return new FloatInterval('(', lowEndpoint, highEndpoint, ')');
    }

    public static FloatInterval ClosedInterval(float lowEndpoint, float highEndpoint) {
        return new FloatInterval('[', lowEndpoint, highEndpoint, ']');
    }

    public void SetLow(float min) {
        low = min;
    }

    public float GetLow() {
        return low;
    }

    public void SetHigh(float max) {
        high = max;
    }

    public float GetHigh() {
        return high;
    }

    public void SetLength(float size) {
        high = low + size;
    }

    public float GetLength() {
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
    /// Parses the same shape as the double version, but each number is rounded to the nearest
    /// float, so "(0.1,2]" stores the float nearest 0.1. Any failure is rethrown as
    /// ArgumentException.
    /// </summary>
    public FloatInterval(string str) {
        // Assigning default first makes every field definitely assigned, so the instance method
        // convertToType can be called before low and high are set.
        this = default(FloatInterval);
        try {
            lowEnd = convertToType(str[0]);
            highEnd = convertToType(str[str.Length - 1]);
            str = str.Substring(1, str.Length - 2);
            var text = str.Split(',');
            float num = float.Parse(text[0], System.Globalization.CultureInfo.InvariantCulture);
            float num2 = float.Parse(text[1], System.Globalization.CultureInfo.InvariantCulture);
            low = num;
            high = num2;
        } catch (System.Exception) {
            throw new System.ArgumentException("str must be on the form [0.0,0.0] where [] can be () as well");
        }
    }

    public FloatInterval(FloatInterval rhs) {
        this = default(FloatInterval);
        low = rhs.low;
        lowEnd = rhs.lowEnd;
        high = rhs.high;
        highEnd = rhs.highEnd;
    }

    /// <summary>
    /// The endpoint characters are checked one by one, but the float ends are stored without any
    /// check that low is not above high.
    /// </summary>
    public FloatInterval(char lowEndpointType, float low, float high, char highEndpointType) {
        this = default(FloatInterval);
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
    /// The character's side is not checked, so ']' given for the low end still makes it closed.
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
        return new FloatInterval(this);
    }

    /// <summary>
    /// The float end is widened to double, so it can differ from a double literal: a low end of
    /// 0.1f reads back as 0.100000001490116.
    /// </summary>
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
    /// The float ends widen to double before comparison, so on [0.1f,1] Includes(0.1) is false,
    /// because the double 0.1 lies just below the widened 0.1f. The test is inclusive and ignores
    /// endpoint types.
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
    /// True only when r lies wholly within the widened [low, high], compared inclusively without
    /// endpoint types.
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
    /// Touching intervals count as overlapping, so Excludes gives false for [0,1] against [1,2].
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
    /// Clamps in double, testing high first. An input above high comes back as the widened float
    /// end, not the input's own precision.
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

    IInterval IInterval.Intersection(IInterval r) {
        // The overlap is computed in double and cast back to float in a SimpleFloatInterval
        // without endpoint types. Disjoint intervals throw IntervalException.
        if (!(r.Low > high) && !(r.High < low)) {
            return new SimpleFloatInterval((float)System.Math.Max(low, r.Low), (float)System.Math.Min(high, r.High));
        }

        throw new IntervalException();
    }

    IInterval IInterval.Union(IInterval r) {
        // The hull is taken in double and cast to float, so an end of r beyond the float range
        // becomes infinity. The global contiguousUnion setting decides whether disjoint intervals
        // throw IntervalException or still give the hull.
        if (!IntervalSettings.contiguousUnion || !(r.Low > high) && !(r.High < low)) {
            return new SimpleFloatInterval((float)System.Math.Min(low, r.Low), (float)System.Math.Max(high, r.High));
        }

        throw new IntervalException();
    }

    IInterval IInterval.Union(IInterval r, bool strict) {
        // The strict flag replaces the global setting for this call only.
        if (!strict || !(r.Low > high) && !(r.High < low)) {
            return new SimpleFloatInterval((float)System.Math.Min(low, r.Low), (float)System.Math.Max(high, r.High));
        }

        throw new IntervalException();
    }

    public FloatInterval Copy() {
        return new FloatInterval(this);
    }

    public bool IsOutside(float d) {
        // Returns the negation of IsInside for the same float.
        return !IsInside(d);
    }

    public override int GetHashCode() {
        // The product is formed in float and truncated toward zero, so [2,3] and [1,6] both hash
        // to 6, and endpoint types are ignored.
        return (int)(low * high);
    }

    public override string ToString() {
        return '[' + low.ToString(System.Globalization.CultureInfo.InvariantCulture) + ',' + high.ToString(System.Globalization.CultureInfo.InvariantCulture) + ']';
    }

    public string ToString(string format) {
        return '[' + low.ToString(format, System.Globalization.CultureInfo.InvariantCulture) + ',' + high.ToString(format, System.Globalization.CultureInfo.InvariantCulture) + ']';
    }
}
