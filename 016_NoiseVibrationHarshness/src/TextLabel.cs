using System.Drawing;

/// <summary>
/// This is an immutable description of one label: its location, text, highlight state and measured
/// size.
/// </summary>
internal class TextLabel {
    private Point mLocation;                        // Private instance of the Location property.
    private string mText;                           // Private instance of the Text property.
    private bool mHighlighted;                      // Private instance of the Highlighted property.
    private SizeF mTextSize;                        // Private instance of the TextSize property.


    /// <summary>
    /// Constructs an instance of this class that describes a label to draw.
    /// </summary>
    /// <param name="pt">The location of the label.</param>
    /// <param name="lb1">The label text.</param>
    /// <param name="highlighted">True if the label is highlighted, false otherwise.</param>
    /// <param name="sz">Glyph size needed to display the label.</param>
    internal TextLabel(Point pt, string lb1, bool highlighted, SizeF sz) {
        Location = pt;
        Text = lb1;
        Highlighted = highlighted;
        // The measured size is stored with the label, so the text does not need to be measured
        // again when it is drawn.
        TextSize = sz;
    }


    /// <summary>
    /// The location of the label.
    /// </summary>
    public Point Location { get => mLocation; private set => mLocation = value; }
    public string Text { get => mText; private set => mText = value; }               // The label text.
    public bool Highlighted { get => mHighlighted; private set => mHighlighted = value; }           // True if the label is highlighted.
    public SizeF TextSize { get => mTextSize; private set => mTextSize = value; }           // Glyph size needed to display the label.
}
