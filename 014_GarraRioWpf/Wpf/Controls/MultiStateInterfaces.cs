namespace GarraRio.Wpf.Controls.Buttons
{
    /// <summary>
    /// A button that knows its place among its row's buttons.
    /// </summary>
    internal interface IIndexedButton
    {
        int Index { get; }
    }
}

namespace GarraRio.Wpf.Controls.MultiState
{
    /// <summary>
    /// A control that lays its choices out in rows of <see cref="Columns"/>.
    /// </summary>
    internal interface IWrappingMultiStateControl
    {
        int Columns { get; }

        int ChildrenCount { get; }

        double ActualWidth { get; }
    }
}
