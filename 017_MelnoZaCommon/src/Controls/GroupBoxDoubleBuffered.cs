/*
 * A GroupBox that turns on user painting and optimized double buffering, so its painting goes
 * through an off-screen buffer.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace MelnoZa.Common.Controls
{
    public class GroupBoxDoubleBuffered : GroupBox
    {
        public GroupBoxDoubleBuffered()
        {
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer,
                true);
        }

        public GroupBoxDoubleBuffered(IContainer container)
        {
            // Adding the box to the container means disposing that container also disposes this
            // box.
            container.Add(this);
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer,
                true);
        }
    }
}
