using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Button that can be highlighted to show that it is the active one
/// </summary>
internal class ActiveButton : Button
{
    /// <summary>
    /// Gets or sets whether the button is highlighted as active. Activating the button also gives it the focus.
    /// </summary>
    public bool Active
    {
        get
        {
            // Active is derived from the colour. Setting BackColor to DarkSeaGreen elsewhere
            // therefore also reads as active.
            return this.BackColor == Color.DarkSeaGreen;
        }
        set
        {
            this.BackColor = value ? Color.DarkSeaGreen : SystemColors.Control;
            if (value)
            {
                // Activation takes focus; deactivation leaves focus where it is.
                this.Focus();
            }
        }
    }
}
