namespace NorleFen.Drawing
{
    /// <summary>
    /// The cursor a view model asks its view to show over a graph.
    /// </summary>
    public enum Cursors
    {
        Arrow,
        Cross,
        Hand,
        OpenHand,
        ClosedHand,
        HorizontalSplit,
        VerticalSplit,
        IBeam,
        Wait,
        SizeAll,
        SizeNS,
        SizeWE,
        SizeNWSE,
        SizeNESW,
        HScroll,
        VScroll,
        ScrollHand,
    }
}
