using Velbebex.Common.Drawing;

namespace Velbebex.Common.Controls.Skinned
{
    /// <summary>A group box in the program's standard font.</summary>
    public class GroupBox : System.Windows.Forms.GroupBox
    {
        public GroupBox()
        {
            Font = Fonts.StandardFont();
        }
    }
}
