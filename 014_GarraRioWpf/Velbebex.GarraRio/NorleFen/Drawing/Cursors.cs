namespace NorleFen.Drawing
{
    /// <summary>
    /// The mouse pointers a graph asks its view to show.
    /// </summary>
    public enum Cursors
    {
        Default,
        Cross,
        Hand,
        OpenHand,
        ClosedHand,
        ScrollHand,
        IBeam,
        Wait,
        SizeAll,
        SizeNS,
        SizeWE,
        SizeNWSE,
        SizeNESW,
        HorizontalSplit,
        VerticalSplit,
        HScroll,
        VScroll,
    }
}
