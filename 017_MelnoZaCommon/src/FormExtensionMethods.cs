using System.Drawing;
using System.Windows.Forms;

namespace MelnoZa.Common
{
    public static class FormExtensionMethods
    {
        /// <summary>
        /// An empty region keeps the form invisible even when it is activated, and hiding its
        /// taskbar button keeps it out of view there too.
        /// </summary>
        public static void KeepHidden(this Form form)
        {
            // To make sure form does not appear on first activate
            form.Region = new Region(Rectangle.Empty);
            form.ShowInTaskbar = false;
        }

        /// <summary>
        /// For example, a 200-wide form inside a 1000-wide form at Left 100 gets x = 400 + 100 =
        /// 500. If the inner form is larger, the offset is negative.
        /// </summary>
        public static void CenterWithin(this Form form, Form formToCenterWithin)
        {
            // Align the form to the center of formToCenterWithin
            int x = ((formToCenterWithin.Width - form.Width) / 2) + formToCenterWithin.Left;
            int y = ((formToCenterWithin.Height - form.Height) / 2) + formToCenterWithin.Top;
            form.SetBounds(x, y, form.Width, form.Height);
        }
    }
}
