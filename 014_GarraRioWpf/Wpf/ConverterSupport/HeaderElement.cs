namespace ConverterSupport
{
    /// <summary>
    /// The header of a view in a viewport, which the user drags to tear the view off or dock it.
    /// The viewports add the members their views share.
    /// </summary>
    internal partial interface HeaderElement
    {
    }
}
