/*
 * Draws a polar imbalance chart on a double-buffered WinForms control. The chart has a grey
 * gradient background, a centred title, a scale ring in degrees or circumference millimetres,
 * weight markers with labels, an arrow or fading disk per balancing vector, and a colour legend.
 * CurrentPhasePoints, WeightPlacementPoints, WeightStyle and Config may be set from any thread:
 * each setter swaps the reference under _lockObject and requests a repaint, which is marshalled to
 * the UI thread when needed. OnPaint holds the same lock for the whole drawing pass, so data can't
 * be replaced midway, and it traces exceptions instead of throwing them. Every position comes from
 * calcSubPoint around the centre (_cx, _cy), which OnResize keeps at half the client size.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Velbebex.Automotive.DSP;
using Velbebex.Common;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.WeightPlacement;

namespace PropshaftBalancing.Controls
{
    public class PolarGraphComponent : Control
    {
        /// <summary>
        /// Circumradius in pixels of the triangular arrowhead, and also its point count: three
        /// corners plus a closing point.
        /// </summary>
        private const int ARROW_RADIUS = 4;
        /// <summary>
        /// Used only to divide the legend's vertical space into row steps.
        /// </summary>
        private const int GRADUATION_RING_COUNT = 6;
        /// <summary>
        /// Fraction of the width. Half of it (2.5%) plus 10 px gives the left edge of the legend
        /// and of the current-angle text.
        /// </summary>
        private const float LEFT_SEPERATOR = 0.05f;
        /// <summary>
        /// Radius in pixels of the hexagonal weight marker. It also scales the label offset in
        /// drawWeights.
        /// </summary>
        private const int WEIGHT_RADIUS = 18;
        /// <summary>
        /// Held by the data setters and by OnPaint, so a new dictionary or list is never swapped in
        /// while a paint pass is reading the old one.
        /// </summary>
        private readonly object _lockObject = new object();
        private readonly SolidBrush _outlineBrush = new SolidBrush(Color.Black);
        private readonly Pen _penMaIndication;
        private readonly Font _robotoBoldFont;
        private readonly Font _robotoBoldFont2;
        private readonly Font _robotoBoldLarge;
        private readonly Pen _separatorPen;
        /// <summary>
        /// Chart centre, set only by setCenter from OnResize; both coordinates stay 0 until the
        /// first resize.
        /// </summary>
        private int _cx;
        private int _cy;
        private BorderStyle _myBorderStyle = BorderStyle.FixedSingle;
        /// <summary>
        /// Every entry is drawn as a vector and listed in the legend. Only the Realtime entry also
        /// produces the current-angle text.
        /// </summary>
        private Dictionary<BalancingVectorType, BalancingVector> _realPhasePoints = new Dictionary<BalancingVectorType, BalancingVector>();
        private List<WeightPlacementPoint> _weightPlacementPoints = new List<WeightPlacementPoint>();
        private WeightStyle _style;
        private IBalanceConfig _config;
        private NumberingDirection _direction;
        private bool _showDirectionOfRotation;
        private string _title;

        /// <summary>
        /// Opaque skips background erasing, because drawBackground fills the whole client. With
        /// DoubleBuffer and AllPaintingInWmPaint, each frame is composed off-screen before it
        /// appears.
        /// </summary>
        public PolarGraphComponent()
        {
            // Flackerfreies Zeichnen ist eingeschaltet
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.Opaque |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer, true);

            // Schriftarten werden einmal im Konstruktor definiert
            _robotoBoldLarge = new Font(new FontFamily("Arial"), 18, FontStyle.Bold, GraphicsUnit.Pixel);
            // Sizes are given in pixels (GraphicsUnit.Pixel): 18, 14 and 12 px.
            _robotoBoldFont = new Font(new FontFamily("Arial"), 14, FontStyle.Bold, GraphicsUnit.Pixel);
            _robotoBoldFont2 = new Font(new FontFamily("Arial"), 12, FontStyle.Bold, GraphicsUnit.Pixel);

            // One-pixel pen for the separator lines of the Nut style.
            _separatorPen = new Pen(_outlineBrush, 1);
            _penMaIndication = new Pen(_outlineBrush, 3);
        }

        /// <summary>
        /// Write-only. RecreateHandle rebuilds the window so CreateParams is read again with the
        /// new border style.
        /// </summary>
        public BorderStyle BorderStyle
        {
            set
            {
                _myBorderStyle = value;
                RecreateHandle();
                Invalidate();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public NumberingDirection DirectionOfRotation
        {
            get { return _direction; }
            set
            {
                // Read by drawDegreeCircle for the label signs and by the rotation arrows for
                // mirroring. The millimetre scale follows Config.NumberingDirection instead.
                _direction = value;
                refreshControl();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowDirectionOfRotation
        {
            get { return _showDirectionOfRotation; }
            set
            {
                _showDirectionOfRotation = value;
                refreshControl();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Dictionary<BalancingVectorType, BalancingVector> CurrentPhasePoints
        {
            get { return _realPhasePoints; }
            set
            {
                // The lock lets a paint pass in progress finish with the old dictionary. Monitor
                // locks are reentrant, so when refreshControl repaints synchronously on the UI
                // thread, OnPaint re-enters the lock this thread already holds.
                lock (_lockObject)
                {
                    // Only the reference is stored, so later edits to the caller's dictionary show
                    // up at the next repaint.
                    _realPhasePoints = value;
                    refreshControl();
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<WeightPlacementPoint> WeightPlacementPoints
        {
            get { return _weightPlacementPoints; }
            set
            {
                lock (_lockObject)
                {
                    _weightPlacementPoints = value;
                    refreshControl();
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public WeightStyle WeightStyle
        {
            get { return _style; }
            set
            {
                lock (_lockObject)
                {
                    // The style chooses the scale ring and the marker shape. A value other than
                    // Nut, Jubilee or Free makes drawWeights throw, which OnPaint catches and
                    // traces.
                    _style = value;
                    refreshControl();
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IBalanceConfig Config
        {
            get { return _config; }
            set
            {
                lock (_lockObject)
                {
                    // Must be set before painting with a Realtime vector present, because
                    // drawCurrentVector reads _config without a null check.
                    _config = value;
                    refreshControl();
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Title
        {
            get { return _title; }
            // Does not refresh, so a new title only appears at the next repaint.
            set { _title = value; }
        }

        #region create params

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // 0x800000 is the Win32 WS_BORDER style (thin line border) and 0x20000 the
                // WS_EX_CLIENTEDGE extended style (sunken 3D edge). Any other value adds no
                // border.
                switch (_myBorderStyle)
                {
                    case BorderStyle.FixedSingle:
                        cp.Style |= 0x800000;
                        break;
                    case BorderStyle.Fixed3D:
                        cp.ExStyle |= 0x20000;
                        break;
                }
                return cp;
            }
        }

        #endregion

        protected override void OnResize(EventArgs e)
        {
            // The centre is recomputed before repainting; otherwise the new frame would be drawn
            // around the old centre.
            setCenter();
            refreshControl();
            base.OnResize(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                e.Graphics.Clear(Color.Empty);
                lock (_lockObject)
                {
                    // The drawing order sets the layering: background, title, current-angle text,
                    // then scale and weights, then vector arrows over the weights, then the legend
                    // on top.
                    drawBackground(e.Graphics);
                    drawHeadline(e.Graphics);
                    BalancingVector realtime;
                    // Looks up only the Realtime key for the angle text. The Realtime vector
                    // itself is still drawn with all the others in the loop below.
                    if (CurrentPhasePoints != null && CurrentPhasePoints.TryGetValue(BalancingVectorType.Realtime, out realtime))
                    {
                        drawCurrentVector(e.Graphics, realtime);
                    }
                    drawWeights(e.Graphics);
                    if (CurrentPhasePoints != null)
                    {
                        // The values are copied once, so the arrows and the legend use the same
                        // snapshot. Legend rows follow the dictionary's enumeration order.
                        List<BalancingVector> vectors = new List<BalancingVector>(CurrentPhasePoints.Values);
                        foreach (BalancingVector v in vectors)
                        {
                            drawCircle(e.Graphics, v);
                        }
                        drawLegend(e.Graphics, vectors);
                    }
                }
                // Skipped when an earlier step throws, so Paint event handlers don't run for a
                // failed pass.
                base.OnPaint(e);
            }
            catch (Exception ex)
            {
                // The exception is traced and not rethrown, so one bad value doesn't stop the
                // control from trying again on the next refresh.
                Tracer.WriteException(TraceLevel.Error, "PolarGraph OnPaint", ex, true);
            }
        }

        /// <summary>
        /// Angle 0 points straight down, and because screen y grows downward, angles grow
        /// counter-clockwise on screen. With centre (200, 150) and radius 100, angle 0 gives (200,
        /// 250) and π/2 gives (300, 150). Every drawing method uses this convention.
        /// </summary>
        private static PointF calcSubPoint(int cx, int cy, double radius, double angle)
        {
            double x = cx + radius * Math.Sin(angle);
            double y = cy + radius * Math.Cos(angle);
            return new PointF((float)x, (float)y);
        }

        /// <summary>
        /// Fills an equilateral triangle of circumradius ARROW_RADIUS centred on pOrigin, with one
        /// corner along angle so it points outward. i runs from 0 to 3, giving +0°, +120°, +240°
        /// and +360°; the last point closes the polygon.
        /// </summary>
        private static void drawArrow(Graphics gdi, Brush arrowBrush, PointF pOrigin, double angle)
        {
            PointF[] apList = new PointF[ARROW_RADIUS]; // polygon points
            for (int i = 0; i <= ARROW_RADIUS - 1; i++)
            {
                apList[i] = new PointF((float)(pOrigin.X + ARROW_RADIUS * Math.Sin(angle + i * 2 * Math.PI / (ARROW_RADIUS - 1 ))), (float)(pOrigin.Y + ARROW_RADIUS * Math.Cos(angle + i * 2 * Math.PI / (ARROW_RADIUS - 1 ))));
            }
            gdi.FillPolygon(arrowBrush, apList);
        }

        private void drawCircle(Graphics gdi, BalancingVector vector)
        {
            PointF realMiddle = new PointF(_cx, _cy);
            // Fixed-size vectors get a quarter of the height. Otherwise the radius scales with
            // magnitude: 0.05 on a 400 px high control gives 0.05 × 5 × 400 = 100 px. Width is not
            // considered, so long vectors can reach past the control's edges.
            double radius = vector.FixedSize ? Height / 4.0 : vector.Vector.Magnitude * 5* Height;
            // A vector without phase gets no arrow and is shown as a disk of that radius.
            if (vector.Vector is PhaselessVector)
            {
                RectangleF rectangle = new RectangleF((float)(_cx - radius), (float)(_cy - radius), (float)(2 * radius), (float)(2 * radius));
                using (GraphicsPath graphicsPath = new GraphicsPath())
                {
                    graphicsPath.AddEllipse(rectangle);
                    using (PathGradientBrush pth1Brush = new PathGradientBrush(graphicsPath))
                    {
                        // For a path gradient, Blend positions run from the boundary (0) to the
                        // centre (1), and factors give the share of CenterColor. The rim therefore
                        // carries the half-transparent vector colour, fading to fully transparent
                        // within the outer 30% of the radius.
                        var blend = new Blend
                        {
                            Factors = new[] { 0, 0.8f, 1, 1 },
                            Positions = new[] { 0, 0.15f, 0.3f, 1 }
                        };
                        pth1Brush.Blend = blend;
                        pth1Brush.CenterPoint = new PointF(_cx, _cy);
                        pth1Brush.CenterColor = Color.Transparent;
                        pth1Brush.SurroundColors = new[] { Color.FromArgb(125, vector.Color) };
                        gdi.FillPath(pth1Brush, graphicsPath);
                    }
                }
                return;
            }
            // The arrow tip sits at the full radius and the label anchor halfway along the shaft,
            // both in the phase direction.
            PointF p2 = calcSubPoint(_cx, _cy, radius, (double)vector.Vector.Phase);
            PointF contourLabelRefpoint = calcSubPoint(_cx, _cy, radius*0.5, (double)vector.Vector.Phase);
            using (SolidBrush arrowBrush = new SolidBrush(vector.Color))
            {
                using (Pen arrowPen = new Pen(arrowBrush, 2))
                {
                    // The arrowhead is centred on the tip p2, with one corner 4 px beyond it.
                    drawArrow(gdi, arrowBrush, p2, vector.Vector.Phase);
                    gdi.DrawLine(arrowPen, realMiddle, p2);
                }
            }
            if (!string.IsNullOrEmpty(vector.ImbalanceDescription))
            {
                // The label's top-left corner sits at the shaft's midpoint.
                gdi.DrawString(vector.ImbalanceDescription, _robotoBoldLarge, _outlineBrush, contourLabelRefpoint);
            }
        }

        private void setCenter()
        {
            _cx = Width / 2;
            _cy = Height / 2;
        }

        /// <summary>
        /// Draws one marker centred at (cx, cy) in the given colour. The Jubilee style stamps a
        /// recoloured clamp image; other styles fill a polygon.
        /// </summary>
        private void drawWeight(Graphics gdi, Color color, int cx, int cy, int radius, double angle)
        {
            // Falls die gezeichnet werden sollen  sieht die 'abgehackt' aus, deshalb extra gezeichnet ...
            if (_style == WeightStyle.Jubilee)
            {
                // The pixels are edited on a new Bitmap built from the resource image, and that
                // bitmap is disposed after drawing.
                Image bmp = Properties.Resources.HoseClampImage;
                using (Bitmap jubileeColor = new Bitmap(bmp))
                {
                    // Bild superimposed machen
                    for (int x = 0; x < jubileeColor.Width; x++)
                    {
                        for (int y = 0; y < jubileeColor.Height; y++)
                        {
                            // Every pixel whose ARGB is not 0 (anything but fully transparent
                            // black) takes the marker colour, so only the image's silhouette
                            // remains.
                            if (jubileeColor.GetPixel(x, y).ToArgb() != 0)
                            {
                                jubileeColor.SetPixel(x, y, color);
                            }
                        }
                    }
                    gdi.TranslateTransform(cx, cy);
                    // Rotating by 180° minus the angle turns the image's top away from the centre.
                    // At angle 0 (bottom), the 180° turn makes it hang downward; at π/2 (right), a
                    // 90° clockwise turn makes it extend to the right.
                    gdi.RotateTransform(180 - (float)(angle * 180 / Math.PI));
                    gdi.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    // The image is drawn with its bottom-centre at the origin, so the clamp starts
                    // at the weight position and extends outward.
                    gdi.DrawImage(jubileeColor, -bmp.Width / 2f, -bmp.Height);
                    // ResetTransform clears the whole world transform, so later drawing starts
                    // from identity.
                    gdi.ResetTransform();
                }
                return;
            }

            // _style is not Jubilee here, so this yields a hexagon (6 sides, rotate 0) with its
            // first corner straight below the centre. p holds 7 points, the last equal to the
            // first.
            int partitions = _style == WeightStyle.Jubilee ? 4 : 6;
            float rotate = _style == WeightStyle.Jubilee ? (float)(angle + Math.PI / partitions) : 0;
            // PolyGon berechnen
            PointF[] p = new PointF[partitions + 1];
            for (int i = 0; i <= partitions; i++)
            {
                p[i] = new PointF((float)(cx + radius * Math.Sin(rotate + i * 2 * Math.PI / partitions)),
                                   (float)(cy + radius * Math.Cos(rotate + i * 2 * Math.PI / partitions)));
            }
            using (SolidBrush sb = new SolidBrush(color))
            {
                gdi.FillPolygon(sb, p);
            }
        }

        /// <summary>
        /// Draws the scale for the style, then the optional rotation arrows, then each placement
        /// point's label, marker and weight text. The label is drawn before the marker, so the
        /// marker covers any part of the label that reaches it.
        /// </summary>
        private void drawWeights(Graphics gdi)
        {
            // The scale ring and the weight markers share this radius, 30% of the height; at 400
            // px it is 120 px.
            double labelRadius = Height / 2.0 * 0.6;

            switch (_style)
            {
                case WeightStyle.Nut:
                    {
                        if (_weightPlacementPoints != null)
                        {
                            foreach (WeightPlacementPoint w in new List<WeightPlacementPoint>(_weightPlacementPoints))
                            {
                                // Each separator sits half a slot past its weight, at phase + π/n,
                                // from 40% to 80% of half the height. With six evenly spaced
                                // points this is 30° past each point, giving one sector per
                                // weight.
                                PointF p1 = calcSubPoint(_cx, _cy, Height / 2.0 * 0.4, w.Phase + Math.PI / _weightPlacementPoints.Count);
                                PointF p2 = calcSubPoint(_cx, _cy, Height / 2.0 * 0.8, w.Phase + Math.PI / _weightPlacementPoints.Count);
                                gdi.DrawLine(_separatorPen, p1, p2);
                            }
                        }

                        break;
                    }
                // Both styles draw the full scale ring, with the unit taken from Config.AngleUnit.
                case WeightStyle.Jubilee:
                case WeightStyle.Free:
                    {
                        using (SolidBrush brush = new SolidBrush(Color.FromArgb(50, 50, 50)))
                        {
                            using (Pen pen = new Pen(brush))
                            {
                                gdi.SmoothingMode = SmoothingMode.HighQuality;

                                // _config is dereferenced here without a null check, so Config
                                // must be set before painting with the Jubilee or Free style.
                                if (_config.AngleUnit == ImbalanceAngleUnit.Degrees)
                                {
                                    drawDegreeCircle(gdi, labelRadius, pen, brush);
                                }
                                else
                                {
                                    drawMmCircle(gdi, labelRadius, pen, brush);
                                }
                            }
                        }

                        break;
                    }
                // Any other style throws here. OnPaint catches the exception, so the rest of that
                // pass, including vectors and legend, is not drawn.
                default:
                    throw new ArgumentOutOfRangeException("_style");
            }

            if (ShowDirectionOfRotation)
            {
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(50, 50, 50)))
                {
                    using (Pen pen = new Pen(brush))
                    {
                        drawDirectionOfRotationArrowTrapezoid(gdi, labelRadius, pen);
                    }
                }
            }

            // A null list still lets the scale and arrows above be drawn.
            if (_weightPlacementPoints == null)
            {
                return;
            }

            foreach (WeightPlacementPoint w in _weightPlacementPoints)
            {
                // Marker centre on the scale ring at the point's phase, rounded to whole pixels.
                int cx = (int)Math.Round(_cx + labelRadius * Math.Sin(w.Phase));
                int cy = (int)Math.Round(_cy + labelRadius * Math.Cos(w.Phase));

                if (!string.IsNullOrEmpty(w.Label))
                {
                    // For the Nut style the label is pulled inward by 2 * WEIGHT_RADIUS
                    // (36 px). For the other styles it is pushed outward by 1.8 * 36 = 64.8 px,
                    // clearing the scale ring and the clamp image.
                    int weightLabelLargeCx = (int)Math.Round(_cx + (labelRadius + (_style == WeightStyle.Nut ? -1f : 1.8f) * WEIGHT_RADIUS * 2f) * Math.Sin(w.Phase)) - WEIGHT_RADIUS / 2;
                    int weightLabelLargeCy = (int)Math.Round(_cy + (labelRadius + (_style == WeightStyle.Nut ? -1f : 1.8f) * WEIGHT_RADIUS * 2f) * Math.Cos(w.Phase)) - WEIGHT_RADIUS / 2;
                    SizeF size = gdi.MeasureString(w.Label, _robotoBoldLarge);
                    // Clamps the label inside the control with a 1 px margin. On a 400 px wide
                    // control, a 50 px wide label starts no further right than 349.
                    weightLabelLargeCx = (int)Math.Max(1, Math.Min(Width - 1 - size.Width, weightLabelLargeCx));
                    weightLabelLargeCy = (int)Math.Max(1, Math.Min(Height - 1 - size.Height, weightLabelLargeCy));
                    gdi.DrawString(w.Label, _robotoBoldLarge, _outlineBrush, weightLabelLargeCx, weightLabelLargeCy);
                }
                drawWeight(gdi, w.Color, cx, cy, WEIGHT_RADIUS, w.Phase);

                if (!string.IsNullOrEmpty(w.Weight))
                {
                    SizeF size = gdi.MeasureString(w.Weight, _robotoBoldFont);
                    // The weight text is centred on the marker.
                    gdi.DrawString(w.Weight, _robotoBoldFont, _outlineBrush, cx - size.Width / 2f, cy - size.Height / 2f);
                }
            }
        }

        /// <summary>
        /// Renders one silver arrow into a 39×20 bitmap and stamps it five times on each side of
        /// the chart, at 1.5 × labelRadius from the centre. For CounterClockwise the bitmap is
        /// mirrored so every arrow points the other way.
        /// </summary>
        private void drawDirectionOfRotationArrowTrapezoid(Graphics gdi, double labelRadius, Pen pen)
        {
            int _arrowWidth = 39;
            int _arrowHeight = 20;
            using (Bitmap imgWeight = new Bitmap(_arrowWidth, _arrowHeight))
            {
                //Zeichne Pfeil
                using (Graphics gdiTmp = Graphics.FromImage(imgWeight))
                {
                    //Drehe Bild für Negativen Winkel
                    if (DirectionOfRotation == NumberingDirection.CounterClockwise)
                    {
                        // Translating by the width and scaling x by −1 mirrors the drawing inside
                        // the bitmap without moving it out of bounds.
                        gdiTmp.TranslateTransform(_arrowWidth, 0);
                        gdiTmp.ScaleTransform(-1, 1);
                    }
                    gdiTmp.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    // arrowWidth is (int)(0.7 × 39) = 27. The polygon therefore runs (0,1),
                    // (27,1), (38,10), (27,19), (0,19), (12,10) and back to (0,1): a
                    // right-pointing arrow with a notched tail.
                    int arrowWidth = (int)(0.7 * _arrowWidth);
                    List<PointF> points = new List<PointF>
                                              {
                                                  new PointF(0, 1),
                                                  new PointF(arrowWidth, 1),
                                                  new PointF(imgWeight.Width - 1, imgWeight.Height / 2),
                                                  new PointF(arrowWidth, imgWeight.Height - 1),
                                                  new PointF(0, (imgWeight.Height - 1)),
                                                  new PointF((_arrowWidth - arrowWidth), imgWeight.Height / 2),
                                                  new PointF(0, 1)
                                              };
                    gdiTmp.FillPolygon(Brushes.Silver, points.ToArray());
                    gdiTmp.DrawLines(pen, points.ToArray());
                }

                double weightRadius = 1.5;
                // i from −2 to 2 places five arrows around each of the two anchors, π/2 (right
                // side) and −π/2 (left side).
                for (int i = -2; i <= 2; i++)
                {
                    double startingAngle = Math.PI / 2;             //Links,Rechts
                    //Zeichne Png rotiert
                    drawDirectionOfRotationPng(gdi, labelRadius, startingAngle, i,_arrowWidth, weightRadius,imgWeight);
                    drawDirectionOfRotationPng(gdi, labelRadius, -startingAngle, i, _arrowWidth, weightRadius, imgWeight);
                }
            }
        }

        /// <summary>
        /// Zeichnet Bild rotiert an angegeben Punkt
        /// </summary>
        private void drawDirectionOfRotationPng(Graphics gdi, double labelRadius, double startingAngle, int i, int _arrowWidth, double weightRadius, Image imgWeight)
        {
            //Berechne Winkel richtiger zur Mitte, SIehe Berechnungsfunktion Circle
            startingAngle += i * Math.Acos(1 - Math.Pow(_arrowWidth - 6, 2) / (2 * Math.Pow(weightRadius * labelRadius, 2)));

            //Berechne Mittelpunkt des Bilder
            int cx = (int)Math.Round(_cx + weightRadius * labelRadius * Math.Sin(startingAngle));
            // The angular step above is the law of cosines for a chord of 39 − 6 = 33 px on a
            // circle of radius R = 1.5 × labelRadius. Neighbouring centres are therefore 33 px
            // apart and the images overlap by 6 px; at 400 px height, R is 180 and the step is
            // about 0.183 rad (10.5°).
            int cy = (int)Math.Round(_cy + weightRadius * labelRadius * Math.Cos(startingAngle));
            //Zeichne rotiertes Bild
            gdi.TranslateTransform(cx, cy);
            // After this rotation the bitmap's right-pointing arrow faces down at π/2 and up at
            // −π/2. Unmirrored arrows thus show clockwise motion on screen.
            gdi.RotateTransform(180 - (float)(startingAngle * 180 / Math.PI));
            gdi.InterpolationMode = InterpolationMode.HighQualityBicubic;
            gdi.DrawImage(imgWeight, -imgWeight.Width / 2f, -imgWeight.Height);
            gdi.ResetTransform();
        }

        /// <summary>
        /// Ticks every 2° from 180 down to −178, 180 ticks covering the circle once. Multiples of
        /// 30 are checked first (long, labelled), then multiples of 10 (medium), then the rest
        /// (short); each branch continues, so every position gets exactly one tick.
        /// </summary>
        private void drawDegreeCircle(Graphics gdi, double labelRadius, Pen brush, SolidBrush solidBrush)
        {
            for (int angle = 180; angle > -180; angle -= 2)
            {
                double rad = angle * Math.PI / 180;
                if (angle % 30 == 0)
                {
                    PointF p1 = calcSubPoint(_cx, _cy, labelRadius * 0.6, rad);
                    PointF p2 = calcSubPoint(_cx, _cy, labelRadius * 1.08, rad);
                    gdi.DrawLine(brush, p1, p2);
                    p2 = calcSubPoint(_cx, _cy, labelRadius * 1.1, rad);
                    // For Clockwise numbering the sign is flipped, so values grow clockwise from
                    // 0° at the bottom: the left side reads 90° and the right side −90°.
                    string s = string.Format("{0}°", _direction == NumberingDirection.Clockwise ? -angle : angle);
                    SizeF stringSize = gdi.MeasureString(s, _robotoBoldFont2);
                    // The text box is centred on p2, then pushed outward by its own size times the
                    // point's offset from the centre divided by _cx or _cy. With _cx at 200 and a
                    // point 132 px right of centre, the box moves a further 0.66 of its width to
                    // the right, keeping labels clear of the ticks.
                    gdi.DrawString(s, _robotoBoldFont2, solidBrush, p2.X - (stringSize.Width * (_cx - p2.X) / _cx + stringSize.Width / 2), p2.Y - (stringSize.Height * (_cy - p2.Y) / _cy + stringSize.Height / 2));

                    continue;
                }
                if (angle % 10 == 0)
                {
                    PointF p1 = calcSubPoint(_cx, _cy, labelRadius * 0.8, rad);
                    PointF p2 = calcSubPoint(_cx, _cy, labelRadius * 1, rad);
                    gdi.DrawLine(brush, p1, p2);
                    continue;
                }

                {
                    PointF p1 = calcSubPoint(_cx, _cy, labelRadius * 0.9, rad);
                    PointF p2 = calcSubPoint(_cx, _cy, labelRadius * 1, rad);
                    gdi.DrawLine(brush, p1, p2);
                }
            }
            gdi.DrawEllipse(brush, (int)(_cx - labelRadius), (int)(_cy - labelRadius), (int)(labelRadius) * 2, (int)(labelRadius) * 2);
        }

        /// <summary>
        /// Millimetre scale with one position per unit of Config.Circumference, the full turn
        /// divided evenly. Its direction comes from Config.NumberingDirection, not from
        /// DirectionOfRotation.
        /// </summary>
        private void drawMmCircle(Graphics gdi, double labelRadius, Pen brush, SolidBrush solidBrush)
        {
            GraticuleSteps gratSteps = new GraticuleSteps((int)_config.Circumference);
            RectangleF rectanglePrev = RectangleF.Empty; //Enthällt den letzten hinzugefügten Text, falls es zu Überlappungen kommt, wird nicht gezeichnet.
            for (int sMalus = 0; sMalus < _config.Circumference; sMalus++)
            {
                // With a circumference of 600, position 150 lands at π/2 (right side), or at −π/2
                // (left side) for Clockwise numbering.
                double angle = sMalus * 2 * Math.PI / _config.Circumference;
                if (_config.NumberingDirection == NumberingDirection.Clockwise)
                {
                    angle *= -1;
                }
                // Priority order is large tick (possibly labelled), then medium, then small. A
                // position matching none of the steps gets no tick.
                if (sMalus % gratSteps.LargeStep == 0)
                {
                    PointF p1 = calcSubPoint(_cx, _cy, labelRadius * 0.85f, angle);
                    PointF p2 = calcSubPoint(_cx, _cy, labelRadius * 1.0f, angle);
                    gdi.DrawLine(brush, p1, p2);
                    if (sMalus == 0)
                    {
                        // Zero gets three extra lines from 70% to 108% of the radius, shifted −1,
                        // 0 and +1 px in x, forming a heavier start mark.
                        for (int i = -1; i <= 1; i++)
                        {
                            p1 = calcSubPoint(_cx + i, _cy, labelRadius * 0.7f, angle);
                            p2 = calcSubPoint(_cx + i, _cy, labelRadius * 1.08f, angle);
                            gdi.DrawLine(brush, p1, p2);
                        }
                    }
                    if (sMalus % gratSteps.LabelStep == 0)
                    {
                        p1 = calcSubPoint(_cx, _cy, labelRadius * 0.85f, angle);
                        p2 = calcSubPoint(_cx, _cy, labelRadius * 1.05f, angle);
                        gdi.DrawLine(brush, p1, p2);
                        p2 = calcSubPoint(_cx, _cy, labelRadius * 1.1f, angle);
                        string s = string.Format("{0}{1}", sMalus, _config.AngleUnit == ImbalanceAngleUnit.Degrees
                                                 ? MelnoZa.Common.Properties.Resources.Units_Degrees_ShortName
                                                 : "mm");
                        SizeF stringSize = gdi.MeasureString(s, _robotoBoldFont2);
                        RectangleF drawRectangle = new RectangleF(new
                            PointF(p2.X - (stringSize.Width * (_cx - p2.X) / _cx + stringSize.Width / 2),
                                   p2.Y - (stringSize.Height * (_cy - p2.Y) / _cy + stringSize.Height / 2)),
                            stringSize);
                        // rectanglePrev is assigned only for the zero label. Each later label is
                        // therefore skipped only when it overlaps the label at zero, such as the
                        // last one before the circle closes.
                        if (sMalus == 0) rectanglePrev = drawRectangle;
                        if (sMalus == 0 || !rectanglePrev.IntersectsWith(drawRectangle))
                        {
                            gdi.DrawString(s, _robotoBoldFont2, solidBrush, drawRectangle);
                        }
                    }
                    continue;
                }
                if (sMalus % gratSteps.MedStep == 0)
                {
                    PointF p1 = calcSubPoint(_cx, _cy, labelRadius * 0.87f, angle);
                    PointF p2 = calcSubPoint(_cx, _cy, labelRadius, angle);
                    gdi.DrawLine(brush, p1, p2);
                    continue;
                }
                if (sMalus % gratSteps.SmallStep == 0)
                {
                    PointF p1 = calcSubPoint(_cx, _cy, labelRadius * 0.9f, angle);
                    PointF p2 = calcSubPoint(_cx, _cy, labelRadius, angle);
                    gdi.DrawLine(brush, p1, p2);
                }
            }
            gdi.DrawEllipse(brush, (int)(_cx - labelRadius), (int)(_cy - labelRadius), (int)(labelRadius) * 2, (int)(labelRadius) * 2);
        }

        /// <summary>
        /// Lists one row per vector from the top-left corner, with a colour square to the left of
        /// each caption.
        /// </summary>
        private void drawLegend(Graphics gdi, ICollection<BalancingVector> pList)
        {
            if (pList == null || pList.Count == 0)
            {
                return;
            }
            int iXStart = (int) (Width*(LEFT_SEPERATOR / 2));
            int iYStart = (int) (Height*0.05f);
            // Both operands are ints, so the division truncates. On a 400 px high control, (160 −
            // 20) / 6 gives 23, so rows start at 5% of the height plus 10 px and are 23 px apart.
            // The row count is not limited.
            float iSep = ((int) (Height*0.4f) - 20)/GRADUATION_RING_COUNT;
            int iX = iXStart + 10;
            int i = 0;
            foreach (BalancingVector vector in pList)
            {
                using (Brush color = new SolidBrush(vector.Color))
                {
                    int iIY = iYStart + 10 + (int) (i*iSep);
                    int iFontHalf = (int) (_robotoBoldFont2.Size/2);
                    int drawingSize = (int)(iFontHalf * 1.5);
                    // The 12 px font gives iFontHalf 6 and a 9 px square. The square's left edge
                    // is 12 px left of the caption and its top 3 px below the row top.
                    Rectangle drawingArea = new Rectangle((int)(iX - iFontHalf * 2), (int)(iIY + iFontHalf / 2), drawingSize, drawingSize);
                    gdi.DrawString(vector.Caption, _robotoBoldFont2, _outlineBrush, iX, iIY);
                    gdi.FillRectangle(color, drawingArea);
                }
                i++;
            }
        }

        /// <summary>
        /// Writes the Realtime vector's phase as text near the bottom-left: x at 2.5% of the width
        /// plus 10 px, y at 90% of the height. A phaseless vector gets no text.
        /// </summary>
        private void drawCurrentVector(Graphics gdi, BalancingVector pList)
        {
            if (pList.Vector is PhaselessVector)
            {
                return;
            }
            int iXStart = (int)(Width * (LEFT_SEPERATOR / 2)) + 10;
            string sAngle;
            if (_config.AngleUnit == ImbalanceAngleUnit.Degrees)
            {
                double degree = ProcessingFunctions.RadianToDegree(pList.Vector.Phase);
                sAngle = string.Format(MelnoZa.Common.Properties.Resources.MessagePart_CurrentImbalanceAngle, degree, MelnoZa.Common.Properties.Resources.Units_Degrees_ShortName);
            }
            else
            {
                // Converts the phase to a distance along the circumference: circumference 600 and
                // phase π/2 give 150.
                double degreeMm = _config.Circumference * pList.Vector.Phase / (2 * Math.PI);
                var unit = _config.AngleUnit == ImbalanceAngleUnit.Degrees ? MelnoZa.Common.Properties.Resources.Units_Degrees_ShortName : "mm";
                sAngle = string.Format(MelnoZa.Common.Properties.Resources.MessagePart_CurrentImbalanceAngle, degreeMm, unit);
            }
            using (Brush color = new SolidBrush(Color.Black))
            {
                gdi.DrawString(sAngle, _robotoBoldFont2, color, iXStart, (int)(Height * 0.9));
            }
        }

        private void drawBackground(Graphics gdi)
        {
            // Vertical gradient over the whole client, silver at the top to grey at the bottom.
            Rectangle rectangle = new Rectangle(0, 0, Width, Height);
            using (LinearGradientBrush backgroundBrush = new LinearGradientBrush(
                        rectangle,
                        Color.Silver,
                        Color.Gray,
                        LinearGradientMode.Vertical))
            {
                gdi.FillRectangle(backgroundBrush, rectangle);
            }
        }

        private void drawHeadline(Graphics gdi)
        {
            // The title is centred horizontally, with its top half its text height below the
            // control's top edge.
            float x = (Width / 2f) - (gdi.MeasureString(Title, _robotoBoldLarge).Width / 2);
            float y = gdi.MeasureString(Title, _robotoBoldLarge).Height / 2;
            Point point = new Point((int)x, (int)y);
            gdi.DrawString(Title, _robotoBoldLarge, _outlineBrush, point);
        }

        /// <summary>
        /// Called by the setters on any thread. Off the UI thread, BeginInvoke queues Refresh and
        /// returns without waiting; on the UI thread, Refresh repaints immediately.
        /// </summary>
        private void refreshControl()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(Refresh));
                return;
            }
            Refresh();
        }
    }
}
