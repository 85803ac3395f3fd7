/*
 * Defines a list-view column header that carries a sequence of text and color pairs alongside its
 * normal header text.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using NoiseVibrationHarshness.Gui.SimpleVibrationReport;

internal class TextPairColumnHeader : ColumnHeader
{
    private IEnumerable<TextColorPair> _splittedTitle;
    public IEnumerable<TextColorPair> TextColorPairs
    {
        get => _splittedTitle;
        set => _splittedTitle = value;
    }
}
