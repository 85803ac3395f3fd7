using Velbebex.Common.Drawing;

namespace Velbebex.Common.Controls.Skinned
{
    /// <summary>A check box in the program's standard font.</summary>
    public class CheckBox : System.Windows.Forms.CheckBox
    {
        public CheckBox()
        {
            Font = Fonts.StandardFont();
        }
    }
}
