/*
 * A TableLayoutPanel that turns on user painting and optimized double buffering, so its painting
 * goes through an off-screen buffer.
 */
using System.Windows.Forms;

namespace MelnoZa.Common.Controls
{ 
    public class DBTableLayoutPanelControl : TableLayoutPanel
    {       
        public DBTableLayoutPanelControl()
        {
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer,
                true);
            DoubleBuffered = true;           
        }
    }
}
