/*
 * Shows a level bar that leaves a short fading trail. Each value assigned to Value becomes a
 * timestamped record. A record draws its own gradient bar bitmap, sized from the value's share of
 * the Max − Min range. AddValue drops records more than one second old, and RenderFinalImage then
 * composites the rest into one image: oldest first, the newest drawn opaque and older ones faint.
 * OnPaint only copies that image to the screen. Changes to size, direction or range discard every
 * cached bar bitmap so each is drawn again at the new geometry. A single lock covers the record
 * list and the image, and invalidation is marshalled to the UI thread when needed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace MelnoZa.Common.Controls
{
    public class EqualiserControl : UserControl
    {
        #region Global Declarations

        private const float drawAlpha = 1f;

        private double min;
        /// <summary>
        /// The composite image that OnPaint draws; RenderFinalImage disposes it and replaces it on
        /// each redraw.
        /// </summary>
        private Image img;
        private double max = 100;
        private bool horizontal;

        /// <summary>
        /// One sample together with its creation time, which later decides its age-based removal
        /// and its transparency.
        /// </summary>
        [DebuggerDisplay("{_value}, {CreateTime}")]
        private class ValueRecord : IDisposable
        {
            private readonly EqualiserControl _parent;
            private readonly double _value;

            public ValueRecord(EqualiserControl parent, double value)
            {
                this._parent = parent;
                this._value = value;
            }

            private readonly DateTime _createTime = DateTime.Now;
            public DateTime CreateTime
            {
                get { return _createTime; }
            }

            private Bitmap _img = null;
            public Bitmap Image
            {
                get
                {
                    // The bar bitmap is built on first use at the parent's current size and then
                    // cached until Render clears it.
                    return _img ?? (_img = GetBitmap());
                }
            }

            /// <summary>
            /// Disposing releases the cached bar bitmap, which is all the record owns.
            /// </summary>
            public void Dispose()
            {
                this.Render();
            }

            public void Render()
            {
                this._img.Dispose();
                this._img = null;
            }


            private Bitmap GetBitmap()
            {
                // A bitmap the size of the whole control, so it can be drawn straight onto the
                // composite with the same source and destination rectangle.
                var bitmap = new Bitmap(_parent.Width, _parent.Height);
                // The bar's length is |value / (Max − Min)| of the control's height, and at least
                // 1 pixel. With Max 100, Min 0, value 50 and height 232, the bar is 116 pixels
                // tall, measured up from the bottom.
                var h =
                    (float)
                        Math.Max(1, _parent.Horizontal ? _parent.Height : (Math.Abs(this._value/(_parent.Max - _parent.Min))*_parent.Height));
                // When Horizontal, the same fraction is applied to the width and the bar fills the
                // full height; otherwise it spans the full width.
                var w =
                    (float)
                        Math.Max(1, _parent.Horizontal ? (Math.Abs(this._value/(_parent.Max - _parent.Min))*_parent.Width) : _parent.Width);
                // The gradient runs from light green at the origin toward dark green along the
                // bar's long axis, ending at w across or h down.
                using (var g = Graphics.FromImage(bitmap))
                using (var br = new System.Drawing.Drawing2D.LinearGradientBrush(new Point(0, 0),
                        new PointF(_parent.Horizontal ? 0f : w, _parent.Horizontal ? h: 0),
                        Color.FromArgb(177, 240, 97), Color.FromArgb(0, 138, 0)))
                {
                    g.FillRectangle(Brushes.Transparent, 0, 0, bitmap.Width, bitmap.Height);
                    g.FillRectangle(br, 0f, bitmap.Height - h, w, h);
                }
                return bitmap;
            }
        }


        /// <summary>
        /// Kept in creation order after the sort in RenderFinalImage; AddValue adds new records at
        /// the end.
        /// </summary>
        private readonly List<ValueRecord> values = new List<ValueRecord>();
        /// <summary>
        /// Monitor locks are re-entrant, so ResetHistory → AddValue → RenderFinalImage can take
        /// this lock again on the same thread.
        /// </summary>
        private readonly object _valueLock = new object();


        #endregion

        #region Constructor

        /// <summary>
        /// The Constructor
        /// </summary>
        public EqualiserControl()
        {
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.Opaque |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer
                , true);
            InitializeComponent();
            // Leaves one zero-valued record and a built composite image, so OnPaint has an image
            // to draw from the start.
            this.ResetHistory();
        }

        #endregion

        #region Public Properties

        [Category("Appearance"), Browsable(true), Description("The direction the control drawn in"), DefaultValue(false)]
        public bool Horizontal
        {
            get
            {
                return horizontal;
            }
            set
            {
                // Switching direction changes every bar's shape, so all cached bars are rebuilt.
                if (horizontal != value)
                {
                    horizontal = value;
                    Render();
                }
            }
        }

        [Category("Appearance"), Browsable(true), Description("The max value of Value"), DefaultValue(100.0)]
        public double Max
        {
            get
            {
                return max;
            }
            set
            {
                if (this.max != value)
                {
                    this.max = value;
                    Render();
                }
            }
        }
        [Category("Appearance"), Browsable(true), Description("The min value of Value"), DefaultValue(0.0)]
        public double Min
        {
            get
            {
                return min;
            }
            set
            {
                if (this.min != value)
                {
                    this.min = value;
                    Render();
                }
            }
        }
        [Category("Appearance"), Browsable(true), Description("Value"), DefaultValue(0.0)]
        public double Value
        {
            set
            {
                // There is no getter; every assignment adds a new sample to the history rather
                // than replacing a stored value.
                this.AddValue(value);
            }
        }
        #endregion

        #region Public Methods

        public void ResetHistory()
        {
            lock (_valueLock)
            {
                // Clearing only drops the records; their cached bitmaps are not disposed here.
                values.Clear();
                // Adds one zero sample and re-composites, so the control shows an empty bar
                // straight away.
                this.Value = 0;
            }
        }

        #endregion

        #region Private Methods

        protected override void OnBackColorChanged(EventArgs e)
        {
            // The bars do not depend on BackColor, so only the composite is redrawn and the cached
            // bars are reused.
            this.RenderFinalImage();
            base.OnBackColorChanged(e);
        }
        protected override void OnForeColorChanged(EventArgs e)
        {
            this.Render();
            base.OnForeColorChanged(e);
        }
        /// <summary>
        /// Cached bars are the old control size, so all of them are discarded before the composite
        /// is rebuilt.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            this.Render();
            base.OnResize(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            lock (_valueLock)
            {
                // The lock stops RenderFinalImage from disposing and replacing img while it is
                // being drawn.
                e.Graphics.DrawImage(img, 0, 0); // Draws the image to the screen
            }
        }

        /// <summary>
        /// Only the alpha diagonal entry varies. Exactly 1 keeps full opacity; any other input
        /// scales alpha to a tenth of that input, so a record 0.5 s older than the newest draws at
        /// 0.05 alpha.
        /// </summary>
        private static ImageAttributes GetImageAttributes(float alpha)
        {
            // Create an ImageAttributes object.
            var imageAttributes = new ImageAttributes();

            // Create a color matrix object.
            var matrix = new ColorMatrix(
                new[]
                {
                    new[] {1.0f, 0.0f, 0.0f, 0.0f, 0.0f},
                    new[] {0.0f, 1.0f, 0.0f, 0.0f, 0.0f}, // green scaling factor of 1
                    new[] {0.0f, 0.0f, 1.0f, 0.0f, 0.0f}, // blue scaling factor of 1
                    new[] {0.0f, 0.0f, 0.0f, ((alpha == 1f) ? 1.0f: 0.1f * alpha), 0.0f},
                    new[] {0.0f, 0.0f, 0.0f, 0.0f, 1.0f}
                });

            // Set the color matrix attribute.
            imageAttributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            return imageAttributes;
        }

        /// <summary>
        /// Clears every record's cached bar so the next composite draws each one again with the
        /// current size, direction and range.
        /// </summary>
        private void Render()
        {
            lock (_valueLock)
            {
                foreach (var r in this.values)
                {
                    r.Render();                    
                }
                this.RenderFinalImage();
            }
        }
        /// <summary>
        /// The removal list is built separately because records cannot be removed from values while
        /// it is being enumerated.
        /// </summary>
        private void AddValue(double value)
        {
            List<ValueRecord> dels = new List<ValueRecord>();
            lock (_valueLock)
            {
                var now = DateTime.Now;
                this.values.Add(new ValueRecord(this, value));
                // Queue removal of records older than one second but leave the current one (i.e. at the end)
                // i.e the older records are at the front of the queue, new records are added at the back
                foreach (var r in this.values)
                {
                    // Age is measured against a single timestamp taken before the new record is
                    // created, so the record just added is never more than one second old and
                    // always survives.
                    if ((now - r.CreateTime).TotalSeconds > 1)
                        dels.Add(r); // This is an older record, dispose and remove.
                }

                foreach (var r in dels)
                {
                    // Releases the record's cached bitmap before the record is dropped from the
                    // list.
                    r.Dispose();
                    values.Remove(r);
                }

                this.RenderFinalImage();
            }
        }
        private void RenderFinalImage()
        {
            lock (_valueLock)
            {
                // Sorting by creation time puts the newest record last. It is then painted on top
                // and serves as the reference for every other record's age.
                this.values.Sort((a, b) => a.CreateTime.CompareTo(b.CreateTime));
                this.img?.Dispose();
                // A fresh bitmap at the current client size; after a resize, every cached bar has
                // already been discarded, so sizes match.
                this.img = new Bitmap(this.Width, this.Height);
                using (var g = Graphics.FromImage(img))
                {
                    g.FillRectangle(SystemBrushes.Control, 0, 0, this.Width, this.Height);
                    foreach (var r in values)
                    {
                        // Records are drawn oldest to newest, so the newest bar covers older ones
                        // where they overlap.
                        g.DrawImage(r.Image, // the image to be drawn
                            new Rectangle(0, 0, this.Width, this.Height),   // destination rectangle 
                            0, 0,           // upper-left corner of source rectangle 
                            this.Width, this.Height,       // size of source rectangle
                            GraphicsUnit.Pixel, // tells Windows that units of our bitmaps are pixels
                            GetImageAttributes(1-(float)((values[values.Count-1].CreateTime - r.CreateTime).TotalSeconds /1))
                            );

                    }
                    // Width - 1 and Height - 1 keep the right and bottom border lines inside the
                    // image.
                    g.DrawRectangle(SystemPens.ActiveBorder, 0, 0, this.Width - 1, this.Height - 1);
                }
            }
            // Called off the UI thread once a handle exists, the repaint is queued on the UI
            // thread and this call returns without waiting.
            if (this.IsHandleCreated && this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(Invalidate)); // A thread safe Invalidation of the control
                return;
            }
            // On the UI thread the invalidation happens directly; off the UI thread with no
            // handle, no repaint is requested.
            if (!this.InvokeRequired)
            {
                this.Invalidate(); // The control is currently running on the UI Thread, so invalidation does not require marshalling 
            }
        }
        #endregion

        #region Auto Generated Code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // EqualiserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "EqualiserControl";
            this.Size = new System.Drawing.Size(75, 232);
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
