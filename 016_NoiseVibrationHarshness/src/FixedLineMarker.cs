using System;
using System.Drawing;
using System.Windows.Forms;

using BrivaVik;
using BrivaVik.Controls;
using BrivaVik.Ranges;

/// <summary>
/// Non-bindable vertical marker drawn as a narrow filled bar.
/// </summary>
internal class FixedLineMarker : VerticalLine, Velbebex.Common.Interfaces.IVisible, IDisposable
{
    private bool disposed;                  // IDisposable protection.
    private double time;            // Private variable containing the current signal time.
    private Pen pen;                        // Pen used to draw this widget.
    private Brush brush;                    // Brush used to fill this widget.
    private readonly RangeD rangeY = new RangeD(double.NegativeInfinity, double.PositiveInfinity);    // Range for the vertical line position.
    private bool visible;                   // Signal visibility.


    /// <summary>
    /// Constructs this object.
    /// </summary>
    /// <param name="dValue">Signal time in seconds to display.</param>
    public FixedLineMarker(double dValue) : base(dValue)
    {
        this.time = dValue;
        pen = new Pen(Color.Black);
        brush = new SolidBrush(Color.Black);
        Visible = true;
    }


    /// <summary>
    /// Destructor to avoid memory leaks.
    /// </summary>
    ~FixedLineMarker()
    {
        // The finalizer passes false, so it never touches other managed objects that may already
        // be finalized.
        Dispose(false);
    }


    public bool Visible
    {
        get
        {
            return visible;
        }

        set
        {
            visible = value;
        }
    }


    /// <summary>
    /// Sets the line color.
    /// </summary>
    public Color LineColor
    {
        set
        {
            // The old pen and brush are released before new ones replace them. Otherwise each
            // colour change would leave GDI handles to the finalizer.
            pen?.Dispose();
            brush?.Dispose();

            foreColor = value;
            pen = new Pen(foreColor);
            brush = new SolidBrush(foreColor);
        }
    }


    /// <summary>
    /// Sets the time location for the marker.
    /// </summary>
    public double Position
    {
        set
        {
            time = value;
        }
    }


    /// <summary>
    /// IDisposable dispose function.
    /// Releases resources acquired by this class.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        // After an explicit Dispose the finalizer has nothing left to do.
        GC.SuppressFinalize(this);
    }


    /// <summary>
    /// Paints this class - should only be done by the parent object.
    /// </summary>
    /// <param name="pe">Paint event arguments.</param>
    /// <param name="msArgs">Marker screen arguments.</param>
    protected override void OnPaint(PaintEventArgs pe, MarkerScreenArgs msArgs)
    {
        if (Visible)
        {
            // A NaN time has no screen position, so nothing is drawn.
            if (double.IsNaN(time))
            {
                return;
            }

            var xLocation = msArgs.FromSignalX(time);
            // The range is infinite at both ends, so the mapping gives the full vertical extent of
            // the plot area.
            RangeI rngLocation = msArgs.FromSignalY(rangeY);

            // The bar is five pixels wide, from two pixels left of the marker time to two pixels
            // right, so it stays centred on the time. The height argument is the screen value of
            // the range high, not high minus low.
            pe.Graphics.FillRectangle(brush, xLocation - 2, rngLocation.Low, 5, rngLocation.High);
        }
    }


    /// <summary>
    /// IDisposable dispose protection.
    /// </summary>
    /// <param name="disposing"></param>
    private void Dispose(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                // Pen and brush are managed GDI+ wrappers, so they are released only on an
                // explicit Dispose and not from the finalizer.
                pen?.Dispose();
                brush?.Dispose();
            }

            disposed = true;
        }
    }
}
