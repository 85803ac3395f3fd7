/*
 * Chart marker drawn as a vertical band with two captions beside it: the Rpm value in blue, and
 * Value with its Unit in red underneath. The captions sit 10 pixels right of the band and flip to
 * its left when they would pass the plot's right edge. When the receivingValidRpm callback returns
 * false, an edit icon is drawn next to the text, and its rectangle is kept so HitTest can tell
 * whether a mouse point lands on it.
 */
using System.Drawing;
using System.Windows.Forms;
using Velbebex.Common.Interfaces;
using BrivaVik.Controls;
using BrivaVik.Ranges;
using BrivaVik.Units;

internal class PlaybackMarker : VerticalBand, IVisible, System.IDisposable
{
    /// <summary>
    /// Asked on every paint; its answer alone decides whether the icon is drawn.
    /// </summary>
    private readonly System.Func<bool> _receivingValidRpm;
    /// <summary>
    /// Stays empty unless the icon was drawn on the last paint; an empty rectangle contains no
    /// point, so HitTest then returns false.
    /// </summary>
    private RectangleF _crossRectangle = RectangleF.Empty;
    private UnitBase _unit;
    private uint _rpmUnitValue;
    private uint _rpmDivisor;
    private bool _showXAxisLocation;

    public PlaybackMarker(System.Func<bool> receivingValidRpm)
    {
        _receivingValidRpm = receivingValidRpm;
        Visible = true;
    }

    public RangeD ValueRange
    {
        set { rangeX = value; }
    }

    public UnitBase Unit
    {
        get { return _unit; }
        set { _unit = value; }
    }

    public uint Value
    {
        get { return _rpmUnitValue; }
        set { _rpmUnitValue = value; }
    }

    public uint Rpm
    {
        get { return _rpmDivisor; }
        set { _rpmDivisor = value; }
    }

    public bool Visible
    {
        get { return _showXAxisLocation; }
        set
        {
            _showXAxisLocation = value;
        }
    }

    public bool HitTest(MouseEventArgs e)
    {
        return this._crossRectangle.Contains(e.Location);
    }

    public void Dispose()
    {
    }

    protected override void OnPaint(PaintEventArgs e, MarkerScreenArgs ma)
    {
        if (Visible)
        {
            base.OnPaint(e, ma);

            var screenX = ma.FromSignalX(RangeX);
            var screenY = ma.FromSignalY(RangeY);

            using (var baseFont = new Font(new FontFamily("Arial"), 10, FontStyle.Bold, GraphicsUnit.Pixel))
            {
                var graphics = e.Graphics;
                var captionRPM = string.Format(MelnoZa.Common.Properties.Resources.Caption_RPM, Rpm);
                const string DisplayXAxis = "{0} {1}";
                var displayXAxis = string.Format(DisplayXAxis, Value, Unit);
                var captionRPMSize = graphics.MeasureString(captionRPM, baseFont);
                var displayXAxisSize = graphics.MeasureString(displayXAxis, baseFont);

                var markerX = screenX.Low;
                var strLocationX = markerX + 10;
                var rightEdge = ma.RealScreenX.High;
                var totalWidth = (int)System.Math.Ceiling(System.Math.Max(captionRPMSize.Width, displayXAxisSize.Width));
                // Example: band at 700, right edge 800, captions 120 wide: 710 + 120 = 830 passes
                // 800, so the text starts at 700 - 120 - 10 = 570.
                if (strLocationX + totalWidth > rightEdge)
                {
                    strLocationX = markerX - totalWidth - 10;
                }

                var strLocationY = screenY.Low + 10;
                var strDisplayXAxisLocationY = strLocationY + captionRPMSize.Height;
                graphics.DrawString(captionRPM, baseFont, Brushes.Blue, strLocationX, strLocationY);
                graphics.DrawString(displayXAxis, baseFont, Brushes.Red, strLocationX, strDisplayXAxisLocationY);
                if (!_receivingValidRpm())
                {
                    // Left of the band, the 12-pixel icon ends 5 pixels before the text; on the
                    // right it starts 5 pixels after the wider caption.
                    _crossRectangle = new RectangleF(strLocationX < markerX ? strLocationX - 17 : strLocationX + 5 + System.Math.Max(captionRPMSize.Width, displayXAxisSize.Width), screenY.Low + 16, 12, 12);
                    graphics.DrawImage(NoiseVibrationHarshness.Properties.Resources.EditIcon, _crossRectangle);
                    return;
                }

                _crossRectangle = RectangleF.Empty;
            }
        }
    }
}
