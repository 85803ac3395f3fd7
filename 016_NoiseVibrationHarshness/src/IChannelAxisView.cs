/*
 * Declares a per-channel Y axis view with its index, axis rectangle, bounding ranges and settable
 * first-channel range.
 */
using System.Drawing;
using BrivaVik.Ranges;

internal interface IChannelAxisView
{ 
    int Index { get; }
    Rectangle YAxisRectangle { get; }
    RangeD MaximumRange { get; }
    RangeD MinimumRange { get;  }
    RangeD GetFirstChannelRange();
    RangeD SetFirstChannelRange(RangeD inputRange);
    void Dispose();
}
