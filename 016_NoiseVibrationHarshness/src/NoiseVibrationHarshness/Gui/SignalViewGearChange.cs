using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Velbebex.Common;
using BrivaVik;
using BrivaVik.Controls;
using BrivaVik.Signals;

namespace NoiseVibrationHarshness.Gui
{
    /// <summary>
    /// Signal view that overlays gear labels in circles on channel 2's trace, at each X of the
    /// gear-change signal.
    /// </summary>
    public class SignalViewGearChange : SignalView, IPrintable
    {
        private readonly Font _labelFont =
            new Font(new FontFamily("Arial"), 14, FontStyle.Bold, GraphicsUnit.Pixel);

        private XYSignalD _gearChange;
        private int _page;
        private int _printHeight;

        public int Page
        {
            get { return _page; }
            set { _page = value; }
        }

        public int PrintHeight
        {
            get { return _printHeight; }
            set { _printHeight = value; }
        }


        /// <summary>
        /// Gear 0 is labelled "N"; any other gear shows its number, e.g. 3 gives "3".
        /// </summary>
        public static string GetName(int currentGear)
        {
            return currentGear == 0 ? "N" : currentGear.ToString();
        }



        /// <summary>
        /// Only stores the signal; the markers appear on the next paint.
        /// </summary>
        public void UpdateGearChange(XYSignalD gearChange)
        {
            _gearChange = gearChange;
        }



        /// <summary>
        /// X maps linearly across graphArea: with width 500 and rangeX 0..10, x = 4 lands at 200
        /// px. Y maps likewise over channel 2's Y axis range, so its low bound sits on the bottom edge.
        /// </summary>
        public void PaintSignalViewGearChange(Graphics g, Rectangle graphArea)
        {
            if (_gearChange == null) return;


            XYSignalD XYSignalD = (XYSignalD) Channel[2].Signal;

            //check signal has the length
            if (XYSignalD == null || XYSignalD.DataLength == 0) return;

            // Only the first DataLength points of the buffer are valid.
            foreach (var xy in _gearChange.Data.Take(_gearChange.DataLength))
            {
                // Points outside channel 2's X range, or whose Y there is NaN, get no marker.
                if (!XYSignalD.RangeX.Excludes(xy.X))
                {
                    double y = XYSignalD.GetY(xy.X);
                    if (!double.IsNaN(y))
                    {
                        float x =
                            (float) (graphArea.Width*(xy.X - rangeX.Low)/
                                     rangeX.Length);
                        float yPos = (float) (graphArea.Height*(1 - (y - AxesY[2].RangeY.Low)/AxesY[2].RangeY.Length));
                        PaintGearChange(g,new PointF(x + graphArea.Left, yPos + graphArea.Top),
                                        (int) xy.Y);
                    }
                }
            }
        }

        private void PaintGearChange(System.Drawing.Graphics g, PointF pt, int currentGear)
        {
            // The transform is cloned and restored afterwards so the translation below does not
            // leak into later painting.
            Matrix contentTransform = g.Transform.Clone();
            var sizeF = g.MeasureString(GetName(currentGear), _labelFont);
            float w = Math.Max(sizeF.Width, sizeF.Height);
            // A square of side w + 4 ending just right of and below the point. The translation
            // below moves its centre to about one pixel right of and below the point.
            RectangleF r = new RectangleF(pt.X - w - 2, pt.Y - w - 2, w + 4, w + 4);
            g.TranslateTransform(r.Width / 2 - 1, r.Height / 2 - 1);
            g.FillEllipse(System.Drawing.Brushes.CornflowerBlue, r);
            g.DrawEllipse(System.Drawing.Pens.Black, r);
            g.DrawString(GetName(currentGear), _labelFont, System.Drawing.Brushes.Black, (r.X + (r.Width - sizeF.Width) / 2),
                         (r.Y + 1 + (r.Height - sizeF.Height) / 2));
            //restore the transform
            g.Transform = contentTransform;
        }

        /// <summary>
        /// Lays out in the print area, paints, then restores and lays out again so the on-screen
        /// layout is unchanged.
        /// </summary>
        public void Print(Graphics g, Rectangle area)
        {
            //we must override the rectangle using our own and instruct the paint methods to paint using this rectangle

            var calculatedRect = contentRectangle;
            contentRectangle = area;
            DoLayout();

            //we must now paint on our graphics device base on the area
            PaintSignalView(g, area);
            // channelRectangle here is the one DoLayout just computed for the print area.
            PaintSignalViewGearChange(g, channelRectangle);
            //restore the previous rect
            contentRectangle = calculatedRect;
            DoLayout();
        }

        protected override void OnPaint(PaintEventArgs args)
        {
            base.OnPaint(args);
            // Drawn after the base paint so the markers sit on top of the trace.
            PaintSignalViewGearChange(args.Graphics, channelRectangle);
        }
    }
}
