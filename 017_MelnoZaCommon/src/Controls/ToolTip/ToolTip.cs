using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace MelnoZa.Common.Controls.ToolTip
{
    /// <summary>
    /// The tool tip
    /// </summary>
    [ToolboxItemFilter("System.Windows.Forms"), ToolboxBitmap(typeof(System.Windows.Forms.ToolTip)),
    ProvideProperty("Tooltip", typeof(Component)),
    ProvideProperty("TooltipHeading", typeof(Component))]
    public class ToolTip : Component, IExtenderProvider
    {
        /// <summary>
        /// tooltip information per component
        /// </summary>
        private readonly Dictionary<Component, TooltipInfo> _buttons;
        /// <summary>
        /// initial delay for spawning the tooltip
        /// </summary>
        private const int InitialDelayDefault = 1000;
        /// <summary>
        /// drop dow nto contain teh tooltip
        /// </summary>
        private readonly ToolStripDropDown _tooltipDropDown;
        /// <summary>
        /// the control that displays the tooltip
        /// </summary>
        private readonly TooltipControl _tooltipControl;
        /// <summary>
        /// Timer used to check that the mouse is still over the control.
        /// </summary>
        private readonly Timer _mimicTimer;
        /// <summary>
        /// Timer used to spawn the tooltip.
        /// </summary>
        private readonly Timer _showTimer;
        /// <summary>
        /// Last component that we showed a tooltip for.
        /// </summary>
        private Component _lastComponent;
        /// <summary>
        /// Time tooltip was last displayed.
        /// </summary>
        private DateTime _lastShown;
        /// <summary>
        /// the information to display
        /// </summary>
        private TooltipInfo _info;
        /// <summary>
        /// location to show the tooltip at
        /// </summary>
        private Point _location;
        /// <summary>
        /// custom control the tooltip is shown for
        /// </summary>
        private Control _customControl;
        /// <summary>
        /// Initial amount of time that we wait before showing a tooltip.
        /// </summary>
        private int _initialDelay = InitialDelayDefault;
        /// <summary>
        /// Reshow amount used for subsequent shows.
        /// </summary>
        private int _reshowDelay = ReshowDelayDefault;
        /// <summary>
        /// reshow amount default
        /// </summary>
        private const int ReshowDelayDefault = 200;
        private bool _active;

        /// <summary>
        /// Create a new ToolTip.
        /// </summary>
        public ToolTip()
        {
            // An entry here means hover and leave handlers are attached to that component.
            // SetValues adds both together and removes both together.
            _buttons = new Dictionary<Component, TooltipInfo>();
            
            _tooltipControl = new TooltipControl();
            _tooltipDropDown = new ToolStripDropDown();

            // Zero margin and padding make the drop-down fit tightly around the hosted control.
            // AutoSize is off on the host so the size from CalculateSize is kept.
            var host = new ToolStripControlHost(_tooltipControl)
            {
                Margin = _tooltipDropDown.Margin = _tooltipDropDown.Padding = Padding.Empty,
                Padding = Padding.Empty,
                AutoSize = false,
                Name = "windowHost"
            };
            _tooltipDropDown.AutoSize = true;
            _tooltipControl.AutoSize = false;
            
            _tooltipDropDown.Items.Add(host);
            // Closing stops both timers and records the close time. ComponentMouseHover uses that
            // time to choose between the initial and reshow delays.
            _tooltipDropDown.Closed += ToolTipDropDown_Closed;
            // MinValue makes the first hover always wait the full InitialDelay, because the time
            // since the last close is far above 1000 ms.
            _lastShown = DateTime.MinValue;
            // The timer polls every 100 ms to check that the cursor is still inside the control.
            // Show starts it only for Control-based targets.
            _mimicTimer = new Timer
            {
                Interval = 100
            };
            _mimicTimer.Tick += mimicTimer_Tick;
            // This reads InitialDelay when the object is constructed. A later change to the
            // property takes effect on the next hover that comes more than 1000 ms after a close.
            _showTimer = new Timer
            {
                Interval = InitialDelay
            };
            _showTimer.Tick += showTimer_Tick;
            
        }

        #region Properties

        /// <summary>
        /// Gets/sets the initial delay of the tooltip.
        /// </summary>
        [DefaultValue(2000)]
        public int InitialDelay
        {
            get { return _initialDelay; }
            set { _initialDelay = value; }
        }

        /// <summary>
        /// Gets/sets the delay used for subsequent shows.
        /// </summary>
        [DefaultValue(ReshowDelayDefault)]
        public int ReshowDelay
        {
            get { return _reshowDelay; }
            set { _reshowDelay = value; }
        }

        /// <summary>
        /// Gets/sets the active flag.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        #endregion

        #region IExtenderProvider implementation

        /// <summary>
        /// Determines which objects can use the tool tips.
        /// </summary>
        /// <param name="extendee">object that is asking for the tooltip.</param>
        /// <returns>True if this tool tip can service the extendee.</returns>
        public bool CanExtend(object extendee)
        {
            // The designer offers the Tooltip and TooltipHeading properties only on ToolStripItem.
            // Controls can still be registered through SetValues or SetTooltip in code.
            return extendee is ToolStripItem;
        }

        /// <summary>
        /// Gets the tooltip text for the specified control.
        /// </summary>
        /// <param name="control">control to get tooltip for.</param>
        /// <returns>Tooltip for control.</returns>
        [Category("Behavior"), Localizable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        DisplayName("Tooltip Text")]
        public string GetTooltip(Component control)
        {
            // Returns null for a component with no entry. The same applies to GetTooltipHeading.
            return _buttons.TryGetValue(control, out var info) ? info.Description : null;
        }

        /// <summary>
        /// Sets the tooltip text for the specified control.
        /// </summary>
        /// <param name="component">control to set tooltip for.</param>
        /// <param name="tooltip">text of tooltip.</param>
        public void SetTooltip(Component component, string tooltip)
        {
            // Keeps the existing heading, so setting only the text does not clear it.
            var head = string.Empty;

            if (_buttons.TryGetValue(component, out var info))
            {
                head = info.Heading;
            }
            SetValues(component, head, tooltip);
        }

        /// <summary>
        /// Gets the tooltip heading for the specified control.
        /// </summary>
        /// <param name="control">control to get tooltip heading for.</param>
        /// <returns>Tooltip heading for control.</returns>
        [Category("Behavior"), Localizable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        DisplayName("Tooltip Heading")]
        public string GetTooltipHeading(Component control)
        {
            return _buttons.TryGetValue(control, out var info) ? info.Heading : null;
        }

        /// <summary>
        /// Sets the tooltip heading for the specified control.
        /// </summary>
        /// <param name="component">control to set tooltip heading for.</param>
        /// <param name="head">heading for tooltip.</param>
        public void SetTooltipHeading(Component component, string head)
        {
            // Keeps the existing description, so setting only the heading does not clear it.
            var descrip = string.Empty;

            if (_buttons.TryGetValue(component, out var info))
            {
                descrip = info.Description;
            }
            SetValues(component, head, descrip);
        }

        /// <summary>
        /// Sets the values of the tooltip.
        /// </summary>
        /// <param name="component">control to set values for.</param>
        /// <param name="head">tooltip heading.</param>
        /// <param name="tooltip">tool tip</param>
        public void SetValues(Component component, string head, string tooltip)
        {
            // The tooltip is removed only when heading and text are both null or empty. Clearing
            // one while the other has content keeps the entry.
            if (string.IsNullOrEmpty(head) && string.IsNullOrEmpty(tooltip))
            {
                _buttons.Remove(component);

                if (component is ToolStripItem toolComponent)
                {
                    toolComponent.MouseHover -= ComponentMouseHover;
                    toolComponent.MouseLeave -= ComponentMouseLeave;
                }
                else if (component is Control control)
                {
                    control.MouseHover -= ComponentMouseHover;
                    control.MouseLeave -= ComponentMouseLeave;
                }
            }
            else
            {
                // Handlers are attached only on first registration. Repeated calls replace the
                // text without subscribing twice.
                if (!_buttons.ContainsKey(component))
                {
                    if (component is ToolStripItem item)
                    {
                        // The item's built-in tooltip is turned off so it does not appear
                        // alongside this one.
                        item.AutoToolTip = false;
                        item.ToolTipText = string.Empty;
                        item.MouseHover += ComponentMouseHover;
                        item.MouseLeave += ComponentMouseLeave;
                    }
                    else if (component is Control control)
                    {
                        control.MouseHover += ComponentMouseHover;
                        control.MouseLeave += ComponentMouseLeave;
                    }
                }
                // TooltipInfo is immutable, so an update always replaces the whole entry.
                _buttons[component] = new TooltipInfo(head, tooltip);
            }
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// hides the tooltipo 
        /// </summary>
        public void Hide()
        {
            // Closing the drop-down raises Closed, which stops both timers and stamps _lastShown.
            // A custom control set by Show is unsubscribed only here.
            _lastComponent = null;
            _info = null;
            _location = Point.Empty;
            _tooltipDropDown.Close();
            if (_customControl != null)
            {
                _customControl.MouseHover -= ComponentMouseHover;
                _customControl.MouseLeave -= ComponentMouseLeave;
                _customControl = null;
            }
        }

        /// <summary>
        /// shows the tooltip from the custom control
        /// </summary>
        /// <param name="head"></param>
        /// <param name="text"></param>
        /// <param name="control"></param>
        /// <param name="location"></param>
        public void Show(string head, string text, Control control, Point location)
        {
            // Switching to another control first calls Hide, which unsubscribes the previous one.
            // Showing again for the same control does not subscribe twice.
            if (control != _customControl)
            {
                Hide();
                _customControl = control;
                _customControl.MouseHover += ComponentMouseHover;
                _customControl.MouseLeave += ComponentMouseLeave;
            }
            // This must run before _info and _location are assigned, because ComponentMouseHover
            // resets both. The tooltip appears when the show timer fires, and the passed text
            // takes precedence over any registered entry.
            ComponentMouseHover(control, EventArgs.Empty);

            _info = new TooltipInfo(head, text);
            _location = location;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Closes the tool tip drop down when its closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolTipDropDown_Closed(object sender, ToolStripDropDownClosedEventArgs e)
    {
        _lastComponent = null;
        _lastShown = DateTime.Now;
        _showTimer.Stop();
        _mimicTimer.Stop();
    }


        /// <summary>
        /// Occurs when the tooltip timer has ticked.  Used to
        /// spawn a tooltip.
        /// </summary>
        /// <param name="sender"><see cref="Timer"/> that raised the event.</param>
        /// <param name="e"></param>
        private void showTimer_Tick(object sender, EventArgs e)
        {
            // The show timer is one-shot and is stopped before anything else.
            _showTimer.Stop();

            if (_lastComponent is null)
            {
                return;
            }

            var firstShow = true;

            // A ToolStripControlHost is checked through its hosted control. A plain ToolStripItem
            // has no control here, so it skips the cursor check.
            var ctrl = _lastComponent as Control;
            var toolStrip = _lastComponent as ToolStripControlHost;
            if (toolStrip != null)
            {
                ctrl = toolStrip.Control;
            }

            if (ctrl != null)
            {
                var localMousePosition = ctrl.PointToClient(Cursor.Position);
                // If the cursor has left the client area during the delay, nothing is shown.
                firstShow &= ctrl.ClientRectangle.Contains(localMousePosition);
            }

            if (_tooltipDropDown.Visible == false && firstShow)
            {
                Show();
            }
        }

        /// <summary>
        /// Checks if we're still in position.  If not we kill the tooltip.
        /// </summary>
        /// <param name="sender"><see cref="Timer"/> that raised the event.</param>
        /// <param name="e"></param>
        private void mimicTimer_Tick(object sender, EventArgs e)
        {
            // Uses the same mapping as showTimer_Tick. A plain ToolStripItem gives null here and
            // stops the timer.
            var control = _lastComponent as Control;
            var toolStrip = _lastComponent as ToolStripControlHost;
            if (toolStrip != null)
            {
                control = toolStrip.Control;
            }

            //Control may have been disposed, or we're no longer monitoring tooltips.
            if (control == null)
            {
                _mimicTimer.Stop();
                return;
            }

            //Get local position of mouse.
            var localMousePosition = control.PointToClient(Cursor.Position);

            //If mouse position is within this control.
            if (control.ClientRectangle.Contains(localMousePosition)) { return; }

            //Kill Tooltip since we're gone.
            _mimicTimer.Stop();
            // Leaving the client area closes the tooltip, even if MouseLeave was never raised.
            Hide();
        }

        /// <summary>
        /// Occurs when the mouse leaves the component.
        /// </summary>
        /// <param name="sender"><see cref="Control"/> that raised the event.</param>
        /// <param name="e"></param>
        private void ComponentMouseLeave(object sender, EventArgs e)
        {
            Hide();
        }

        /// <summary>
        /// Occurs when the mouse hovers over a component.
        /// </summary>
        /// <param name="sender"><see cref="Control"/> that raised the event.</param>
        /// <param name="e"></param>
        private void ComponentMouseHover(object sender, EventArgs e)
        {
            // These are cleared on every hover. A caller of Show(head, text, control, location)
            // sets them again afterwards.
            _info = null;
            _location = Point.Empty;
            //Check if we have a tooltip up and showing and we are the object that spawned it
            if (_tooltipDropDown.Visible && _lastComponent == sender)
            {
                return;
            }

            //Stop the show timer
            _lastComponent = null;
            _showTimer.Stop();

            _lastComponent = (Component)sender;

            // This compares against the 1000 ms constant, not InitialDelay. After a close less
            // than 1000 ms ago, the interval keeps the ReshowDelay set by the last Show. For
            // example, moving to the next item 300 ms after a close shows its tooltip after 200
            // ms.
            if (DateTime.Now - _lastShown > TimeSpan.FromMilliseconds(InitialDelayDefault)) {
                _showTimer.Interval = InitialDelay;
            }

            _showTimer.Start();
        }

        #endregion

        #region Helper Functions

        /// <summary>
        /// Shows this tooltip.
        /// </summary>
        private void Show()
        {
            //Kill the show timer since its only purpose was to make this tooltip spawn.
            _showTimer.Stop();

            //Make sure we have something to spawn.
            var info = _info;
            // info takes the registered entry only when _info is null. Text passed to Show
            // therefore overrides the registered entry.
            if (_lastComponent == null || (_info == null && !_buttons.TryGetValue(_lastComponent, out info)))
            {
                return;
            }
            
            var ctrl = _lastComponent as Control;
            var toolItem = _lastComponent as ToolStripItem;
            var toolStrip = toolItem as ToolStripControlHost;
            if (toolStrip != null)
            {
                ctrl = toolStrip.Control;
            }

            _tooltipControl.HeadText = info.Heading;
            _tooltipControl.DescriptionText = info.Description;
            // The size is computed after both texts are set, because it depends on the label
            // sizes.
            _tooltipControl.Size = _tooltipControl.CalculateSize();

            if (ctrl != null)
            {
                // With no explicit location, the tooltip goes below the cursor, offset by the
                // control's height. It is flipped above the control if it would pass the bottom of
                // the working area. It is pulled left to stay 3 px inside the right edge. For
                // example, a 20 px control with the cursor at y=5 gives posY=25.
                if (_location.IsEmpty)
                {
                    var mp = Control.MousePosition;
                    var relativePoint = ctrl.PointToClient(mp);
                    var workingArea = Screen.FromPoint(mp).WorkingArea;

                    var posY = ctrl.Height + relativePoint.Y;
                    var posX = relativePoint.X;

                    var ctrlOrigin = ctrl.PointToScreen(Point.Empty);

                    if (posY + _tooltipDropDown.Height + ctrlOrigin.Y + 1 > workingArea.Bottom)
                    {
                        posY = -_tooltipDropDown.Height - 1;
                    }
                    if (posX + _tooltipDropDown.Width + ctrlOrigin.X + 3 > workingArea.Right)
                    {
                        posX = workingArea.Right - _tooltipDropDown.Width - ctrlOrigin.X - 3;
                    }
                    _tooltipDropDown.Show(ctrl, posX, posY);
                }
                else
                {
                    // An explicit location is taken as client coordinates of ctrl.
                    _tooltipDropDown.Show(ctrl, _location);
                }
                // Only Control-based targets are polled. Tool strip items rely on MouseLeave
                // alone.
                _mimicTimer.Start();
            }
            else if (toolItem != null)
            {
                // The cursor offset within the item is added to the item's screen origin and
                // shifted down by the item's height. For example, an item at (100,0) with height
                // 22 and the cursor at (110,5) in the owner gives the screen point of (100,0) plus
                // (10,27).
                var toolCtrl = toolItem.Owner;
                var toolStripPoint = toolCtrl.PointToClient(Cursor.Position);
                toolStripPoint.X -= toolItem.Bounds.Left;
                toolStripPoint.Y -= toolItem.Bounds.Top;
                var screenPoint = toolCtrl.PointToScreen(toolItem.Bounds.Location);                
                _tooltipDropDown.Show(screenPoint.X + toolStripPoint.X, screenPoint.Y + toolItem.Bounds.Height + toolStripPoint.Y);
            }
            // Later hovers wait ReshowDelay until a hover comes more than 1000 ms after a close.
            _showTimer.Interval = ReshowDelay;
        }

        /// <summary>
        /// Holds information about a tooltip.
        /// </summary>
        private class TooltipInfo
        {
            /// <summary>
            /// Construct a tooltip.
            /// </summary>
            /// <param name="heading">header for the tooltip.</param>
            /// <param name="description">tooltip.</param>
            public TooltipInfo(string heading, string description)
            {
                this.Heading = heading;
                this.Description = description;
            }

            public string Heading { get; }

            public string Description { get; }
        }

        private class TooltipControl : UserControl
        {
            /// <summary>
            /// The image is shared by all instances and loaded once.
            /// </summary>
            private static Image _image;
            private System.ComponentModel.IContainer components = null;
            private Label head;
            private Label description;

            public TooltipControl()
            {
                AutoScaleDimensions = new SizeF(96F, 96F);
                AutoScaleMode = AutoScaleMode.Dpi;

                SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                if (_image == null)
                {
                    _image = MelnoZa.Common.Properties.Resources.tooltip;
                }
                this.InitializeComponent();

                // Transparent labels let the painted image show behind the text.
                description.BackColor = head.BackColor = Color.Transparent;

                BorderStyle = BorderStyle.None;

                // This is set after InitializeComponent so it overrides the designer colour.
                head.ForeColor = Color.FromArgb(140, 116, 100);
            }

            [System.ComponentModel.Localizable(true)]
            public string HeadText
            {
                get { return this.head.Text; }
                set { this.head.Text = value; }
            }

            [System.ComponentModel.Localizable(true)]
            public string DescriptionText
            {
                get { return description.Text; }
                set { description.Text = value; }
            }

            /// <summary>
            /// Tiles the specified image.
            /// </summary>
            /// <param name="graphics">The graphics context (<see cref="Graphics"/>) to draw on.</param>
            /// <param name="bounds">The area in that context to fill.</param>
            /// <param name="partSourceBounds">The source from the source image - this is tiled accross the 
            /// destination - using the clipping rectangle to limit the actual drawing.</param>
            /// <param name="sourceImage">The source image.</param>
            /// <param name="iLeft">The distance in pixels from the left that is the left part of the middle.</param>
            /// <param name="iTop">The distance in pixels from the top that is the top part of the middle.</param>
            /// <param name="iRight">The distance in pixels from the right that is the right part of the middle.</param>
            /// <param name="iBottom">The distance in pixels from the bottom that is the bottom part of the middle.</param>
            /// <example>
            /// graphics.TileImage(ClientRectangle, new Rectangle(0,0,background.Width, background.Height)
            ///    background, 10, 10, 10, 10);
            /// </example>
            public static void TileImage(Graphics graphics, Rectangle bounds, Rectangle partSourceBounds, Image sourceImage, int iLeft, int iTop, int iRight, int iBottom)
            {
                // Dst - the final destination points (handles trancparent - don't want to draw these bits!)
                // Src - the bit to grab from the image
                Rectangle rcDst, rcSrc;

                // topleft
                if ((iLeft > 0) && (iTop > 0))
                {
                    // Corners are copied at their source size. The edges are stretched along one
                    // axis and the middle along both. For example, margins of 3 on a 100x40 bounds
                    // give a 94x34 middle. A zero margin skips its corners and edge. Bounds and
                    // source must be at least iLeft+iRight wide and iTop+iBottom high.
                    rcDst = new Rectangle(bounds.Left, bounds.Top, iLeft, iTop);
                    rcSrc = new Rectangle(partSourceBounds.Left, partSourceBounds.Top, iLeft, iTop);
                    graphics.DrawImage(sourceImage, rcDst, rcSrc, GraphicsUnit.Pixel);
                }

                // topright
                if ((iTop > 0) && (iRight > 0))
                {
                    rcDst = new Rectangle(bounds.Right - iRight, bounds.Top, iRight, iTop);
                    rcSrc = new Rectangle(partSourceBounds.Right - iRight, partSourceBounds.Top, iRight, iTop);
                    graphics.DrawImage(sourceImage, rcDst, rcSrc, GraphicsUnit.Pixel);
                }

                // bottomleft
                if ((iBottom > 0) && (iLeft > 0))
                {
                    rcDst = new Rectangle(bounds.Left, bounds.Bottom - iBottom, iLeft, iBottom);
                    rcSrc = new Rectangle(partSourceBounds.Left, partSourceBounds.Bottom - iBottom, iLeft, iBottom);
                    graphics.DrawImage(sourceImage, rcDst, rcSrc, GraphicsUnit.Pixel);
                }

                // bottomright
                if ((iBottom > 0) && (iRight > 0))
                {
                    rcDst = new Rectangle(bounds.Right - iRight, bounds.Bottom - iBottom, iRight, iBottom);
                    rcSrc = new Rectangle(partSourceBounds.Right - iRight, partSourceBounds.Bottom - iBottom, iRight, iBottom);
                    graphics.DrawImage(sourceImage, rcDst, rcSrc, GraphicsUnit.Pixel);
                }

                // left
                int iCenterH = iTop + iBottom;
                if (iLeft > 0) //  blit from upper left
                {
                    rcDst = new Rectangle(bounds.Left, bounds.Top + iTop, iLeft, bounds.Height - iCenterH);
                    rcSrc = new Rectangle(partSourceBounds.Left, partSourceBounds.Top + iTop, iLeft, partSourceBounds.Height - iCenterH);
                    graphics.DrawImage(sourceImage, rcDst, rcSrc, GraphicsUnit.Pixel);
                }

                // right
                if (iRight > 0) // blit from upper right
                {
                    rcDst = new Rectangle(bounds.Right - iRight, bounds.Top + iTop, iRight, bounds.Height - iCenterH);
                    rcSrc = new Rectangle(partSourceBounds.Right - iRight, partSourceBounds.Top + iTop, iRight, partSourceBounds.Height - iCenterH);
                    graphics.DrawImage(sourceImage, rcDst, rcSrc, GraphicsUnit.Pixel);
                }


                // top
                int iCenterW = iLeft + iRight;
                if (iTop > 0) // blit from upper left
                {
                    rcDst = new Rectangle(bounds.Left + iLeft, bounds.Top, bounds.Width - iCenterW, iTop);
                    rcSrc = new Rectangle(partSourceBounds.Left + iLeft, partSourceBounds.Top, partSourceBounds.Width - iCenterW, iTop);
                    graphics.DrawImage(sourceImage, rcDst, rcSrc, GraphicsUnit.Pixel);
                }

                //  bottom
                if (iBottom > 0)
                {
                    rcDst = new Rectangle(bounds.Left + iLeft, bounds.Bottom - iBottom, bounds.Width - iCenterW, iBottom);
                    rcSrc = new Rectangle(partSourceBounds.Left + iLeft, partSourceBounds.Bottom - iBottom, partSourceBounds.Width - iCenterW, iBottom);
                    graphics.DrawImage(sourceImage, rcDst, rcSrc, GraphicsUnit.Pixel);
                }

                // midle
                rcDst = new Rectangle(bounds.Left + iLeft, bounds.Top + iTop, bounds.Width - iCenterW, bounds.Height - iCenterH);
                rcSrc = new Rectangle(partSourceBounds.Left + iLeft, partSourceBounds.Top + iTop, partSourceBounds.Width - iCenterW, partSourceBounds.Height - iCenterH);
                graphics.DrawImage(sourceImage, rcDst, rcSrc, GraphicsUnit.Pixel);
            }

            /// <summary>
            /// Calculates the size of the tooltip based on its contents.
            /// </summary>
            /// <returns>Size of tooltip.</returns>
            public Size CalculateSize()
            {
                // The description is placed directly under the heading. An empty heading collapses
                // to zero size and moves the description up to y=3.
                description.Top = head.Bottom;
                if (String.IsNullOrEmpty(head.Text))
                {
                    head.Size = Size.Empty;
                    description.Top = 3;
                }

                // The width is the rightmost label edge plus 5 px. The height ends at the
                // description's bottom. The description wraps at its 310 px MaximumSize.
                var width = Math.Max(head.Right, description.Right) + 5;
                var height = description.Bottom;

                return new Size(width, height);
            }


            protected override void OnPaint(PaintEventArgs e)
            {
                // Each edge of the image keeps a 3 px border at its original size.
                TileImage(e.Graphics, Bounds, new Rectangle(Point.Empty, _image.Size), _image, 3, 3, 3, 3);
            }

            /// <summary>
            /// Clean up any resources being used.
            /// </summary>
            /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    if (components != null)
                        components.Dispose();
                }
                base.Dispose(disposing);
            }

            private void InitializeComponent()
            {
                this.head = new System.Windows.Forms.Label();
                this.description = new System.Windows.Forms.Label();
                this.SuspendLayout();
                // 
                // head
                // 
                this.head.AutoSize = true;
                this.head.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.head.Location = new System.Drawing.Point(3, 4);
                this.head.Name = "head";
                this.head.Size = new System.Drawing.Size(35, 13);
                this.head.TabIndex = 0;
                this.head.Text = "head";
                // 
                // description
                // 
                this.description.AutoSize = true;
                this.description.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.description.Location = new System.Drawing.Point(8, 22);
                this.description.Name = "text";
                this.description.Size = new System.Drawing.Size(24, 13);
                this.description.TabIndex = 1;
                this.description.MaximumSize = new System.Drawing.Size(310, 0);
                this.description.Text = "text";
                // 
                // TooltipControl
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
                this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
                this.BackColor = System.Drawing.SystemColors.Info;
                this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
                this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
                this.CausesValidation = false;
                this.Controls.Add(this.description);
                this.Controls.Add(this.head);
                this.ForeColor = System.Drawing.SystemColors.InfoText;
                this.Name = "TooltipControl";
                this.Size = new System.Drawing.Size(41, 33);
                this.ResumeLayout(false);
                this.PerformLayout();
            }
        }
        #endregion
    }
}
