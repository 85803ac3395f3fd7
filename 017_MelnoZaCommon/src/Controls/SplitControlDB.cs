/*
 * A SplitContainer that turns on user painting and double buffering for its drawing.
 */
using System.Windows.Forms;

namespace MelnoZa.Common.Controls
{
    public class SplitControlDB : SplitContainer
    {
        public SplitControlDB()
        {
            SetStyle(ControlStyles.UserPaint |
                     ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.DoubleBuffer, true);
        }
    }
}
