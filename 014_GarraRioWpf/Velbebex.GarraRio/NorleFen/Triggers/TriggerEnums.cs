namespace NorleFen.Triggers
{
    /// <summary>
    /// The kind of trigger: none, the simple edge of the toolbar, the advanced types, or a trigger on the digital
    /// inputs or on a logic condition of several sources.
    /// </summary>
    public enum TriggerType
    {
        NoTriggerType,
        SimpleEdge,
        AdvancedEdge,
        Window,
        PulseWidth,
        WindowPulseWidth,
        Interval,
        LevelDropout,
        WindowDropout,
        Runt,
        Digital,
        Logic
    }

    /// <summary>
    /// When captures start: at once (None), on the trigger or after the auto-trigger time (Auto), on each
    /// trigger (Repeat), or on one trigger only (Single).
    /// </summary>
    public enum TriggerMode
    {
        None,
        Auto,
        Repeat,
        Single
    }

    /// <summary>
    /// The direction of a trigger: the edges of the edge types, the ways in and out of the window types, the
    /// polarities of the pulse types.
    /// </summary>
    public enum ReactiveTriggerThresholdDirection
    {
        Rising,
        Falling,
        RisingOrFalling,
        Above,
        Below,
        Enter,
        Exit,
        EnterOrExit,
        Inside,
        Outside,
        PositiveRunt,
        NegativeRunt
    }

    /// <summary>
    /// The condition a digital input takes in a digital trigger.
    /// </summary>
    public enum DigitalTriggerCondition
    {
        DontCare,
        Low,
        High,
        Rising,
        Falling
    }

    /// <summary>
    /// The state a source takes in a logic trigger.
    /// </summary>
    public enum LogicTriggerCondition
    {
        DontCare,
        High,
        Low
    }

    /// <summary>
    /// How the states of a logic trigger's sources are combined.
    /// </summary>
    public enum LogicTriggerGate
    {
        And,
        Nand,
        Or,
        Nor,
        Xor,
        Xnor
    }

    /// <summary>
    /// Whether a logic trigger's source is judged against one threshold or a window of two.
    /// </summary>
    public enum LogicTriggerThresholdMode
    {
        Level,
        Window
    }
}
