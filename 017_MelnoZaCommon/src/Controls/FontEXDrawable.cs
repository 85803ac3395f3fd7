/*
 * Wraps a single Arial font in pixel units and lets callers measure and draw black text with it.
 * The integer constructor uses Regular style; the other takes any size and style. Both store the
 * settings and build the font once through InitFont. Measuring and drawing go through the Graphics
 * passed in, so results match the surface the caller paints on.
 */
using System.Drawing;

namespace MelnoZa.Common.Controls
{
    /// <summary>
    /// A simple font class that provides a clean interface for
    /// writing text onto a control / image
    /// </summary>
    public class FontEXDrawable
    {
        #region Private Declarations

        private Font _font;
        private const string FontName = "Arial";
        private const FontStyle StyleInit = FontStyle.Regular;
        /// <summary>
        /// Pixel units make the size an absolute pixel height, independent of the surface's DPI.
        /// </summary>
        private const GraphicsUnit Unit = GraphicsUnit.Pixel;

        private readonly string _name;
        private readonly float _size;
        private readonly FontStyle _style;
        private readonly GraphicsUnit _graphicsUnit;

        #endregion

        #region Constructor

        public FontEXDrawable(int size) : this(size, StyleInit) { }

        public FontEXDrawable(float size, FontStyle style)
        {
            _name = FontName;
            _size = size;
            _style = style;
            _graphicsUnit = Unit;
            InitFont();
        }
        #endregion

        #region Public Methods

        public float StringWidth(Graphics g, string str)
        {
            // Width and height come from separate MeasureString calls on the same string; a caller
            // needing both measures twice.
            return g.MeasureString(str, _font).Width;
        }

        public float StringHeight(Graphics g, string str)
        {
            return g.MeasureString(str, _font).Height;
        }

        public void Draw(Graphics g, Point p, string str)
        {
            // The point is the top-left corner of the text's layout box, not its baseline.
            g.DrawString(str, _font,Brushes.Black, p);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Creates the font used for drawing.
        /// </summary>
        private void InitFont()
        {
            _font = new Font(new FontFamily(_name), _size, _style, _graphicsUnit);
        }
        #endregion
    }
}
