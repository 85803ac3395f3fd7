using Velbebex.Common.Drawing;

namespace Velbebex.Common.Controls.Skinned
{
    /// <summary>A button in the program's standard font.</summary>
    public class Button : System.Windows.Forms.Button
    {
        public Button()
        {
            Font = Fonts.StandardFont();
        }
    }
}
