using System.Text;

/// <summary>
/// Produces text values made of a prefix, a zero-padded hexadecimal counter and a suffix.
/// </summary>
internal class HexCounterSequence
{
    /// <summary>
    /// Prefix and suffix start as empty strings so FullText can read their Length. Setting either
    /// one to null makes FullText throw.
    /// </summary>
    private string prefix = string.Empty;

    private string suffix = string.Empty;

    private int startValue;

    private int endValue;

    private int hexDigitCount;

    /// <summary>
    /// Step defaults to 1. A step of 0 never moves the counter, so Advance keeps returning true.
    /// </summary>
    private int step = 1;

    private int currentValue;

    private bool isMarked;

    /// <summary>
    /// Gets or sets the text placed before the hexadecimal counter.
    /// </summary>
    public string Prefix
    {
        get => this.prefix;
        set => this.prefix = value;
    }

    /// <summary>
    /// Gets or sets the text placed after the hexadecimal counter.
    /// </summary>
    public string Suffix
    {
        get => this.suffix;
        set => this.suffix = value;
    }

    /// <summary>
    /// Gets or sets the value the counter is reset to.
    /// </summary>
    public int StartValue
    {
        get => this.startValue;
        set => this.startValue = value;
    }

    /// <summary>
    /// Gets or sets the value at which the counter stops advancing.
    /// </summary>
    public int EndValue
    {
        get => this.endValue;
        set => this.endValue = value;
    }

    /// <summary>
    /// Gets or sets the number of hexadecimal digits written for the counter.
    /// </summary>
    public int HexDigitCount
    {
        get => this.hexDigitCount;
        set => this.hexDigitCount = value;
    }

    /// <summary>
    /// Gets or sets the amount added to the counter on each advance.
    /// </summary>
    public int Step
    {
        get => this.step;
        set => this.step = value;
    }

    /// <summary>
    /// Gets or sets the current counter value.
    /// </summary>
    public int CurrentValue
    {
        get => this.currentValue;
        set => this.currentValue = value;
    }

    /// <summary>
    /// Gets the current counter value as zero-padded lower case hexadecimal text.
    /// </summary>
    public string CurrentHex
    {
        get
        {
            string hex = string.Empty;

            // A digit count of zero or less gives empty text, so FullText is then just the prefix
            // and suffix.
            if (this.HexDigitCount > 0)
            {
                // PadLeft only widens, so a longer value is not cut. With 2 digits, 0x1A5 gives
                // "1a5", and 5 gives "05". A negative value formats as two's complement, for
                // example -1 gives "ffffffff".
                hex = this.CurrentValue.ToString("x");
                hex = hex.PadLeft(this.HexDigitCount, '0');
            }

            return hex;
        }
    }

    /// <summary>
    /// Gets the prefix, the current hexadecimal counter and the suffix joined together.
    /// </summary>
    public string FullText
    {
        get
        {
            string hex = this.CurrentHex;
            var builder = new StringBuilder(this.Prefix.Length + hex.Length + this.Suffix.Length);
            builder.Append(this.Prefix).Append(hex).Append(this.Suffix);
            return builder.ToString();
        }
    }

    /// <summary>
    /// Gets or sets a value that marks the sequence.
    /// </summary>
    public bool IsMarked
    {
        get => this.isMarked;
        set => this.isMarked = value;
    }

    /// <summary>
    /// Creates a sequence with the given prefix.
    /// </summary>
    public static HexCounterSequence Create(string prefix)
    {
        // StartValue, EndValue and HexDigitCount stay at 0. The caller has to set them before
        // Reset or Advance mean anything.
        return (new HexCounterSequence
        {
            Prefix = prefix,
            CurrentValue = 0,
            IsMarked = false
        });
    }

    /// <summary>
    /// Sets the counter back to its start value.
    /// </summary>
    public void Reset()
    {
        this.CurrentValue = this.StartValue;
    }

    /// <summary>
    /// Moves the counter on by one step unless it has reached the end value.
    /// </summary>
    /// <returns><c>true</c> if the counter was advanced; otherwise <c>false</c>.</returns>
    public bool Advance()
    {
        // The stop test is exact equality. If a step jumps past EndValue, or the counter starts
        // beyond it, the counter never stops advancing.
        if (this.CurrentValue == this.EndValue)
        {
            return false;
        }

        this.CurrentValue += this.Step;
        return true;
    }
}
