/*
 * Lays out and paints lightweight, windowless controls that draw themselves onto a Graphics from a
 * WinForms Control or a caller-supplied Graphics. RootControl sits at the top of the tree and
 * hands a translated, clipped Graphics to its children. SimpleContainer children paint theirs with
 * their own Location as an offset. DividingLayout splits its length along one axis into fixed,
 * auto-sized and proportional divisions, one rule per child, parsed from a layout string. Changes
 * to size, visibility, auto-size flags, margin or padding flow upward through InvalidateLayout and
 * Invalidate. Containers record them in needLayout and run Layout lazily at the start of their
 * next paint.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Converters;

namespace SimpleControls {
    /// <summary>
    /// Stacks its children side by side (Horizontal) or top to bottom (Vertical) and gives each one
    /// the length named by the division rule at the same index. Fixed and Auto rules are measured
    /// first. Proportional rules then share whatever length remains.
    /// </summary>
    public class DividingLayout : SimpleContainer {
        enum DivisionKind {
            Auto,
            Fixed,
            Proportional,
        }

        /// <summary>
        /// One parsed layout token. Value holds the fixed length for Fixed, the share weight for
        /// Proportional, and is unused for Auto.
        /// </summary>
        struct DivisionRule {
            public DivisionKind Kind;
            public float Value;

            public DivisionRule( DivisionKind kind, float value) {
                Kind = kind;
                Value = value;
            }
        }

        /// <summary>
        /// Length given to each child along the layout axis in the last Layout pass. It is indexed
        /// like controls and sized from the constructor's control array.
        /// </summary>
        protected int[] divisionLength;
        Pen separatorPen;
        /// <summary>
        /// Offsets along the layout axis where a separator line is drawn between neighbouring
        /// divisions. Layout rebuilds it, and OnPaint reads it.
        /// </summary>
        int[] separatorPositions;
        /// <summary>
        /// Default rules used only until a constructor replaces them with the result of
        /// ParseLayout.
        /// </summary>
        DivisionRule[] divisions = { new DivisionRule( DivisionKind.Auto, ArrayCache.GetSingle(0)), new DivisionRule( DivisionKind.Proportional, ArrayCache.GetSingle(1)) };
        protected Orientation orientation;

        /// <summary>
        /// Setting a different orientation flags the layout for recomputation on the next paint.
        /// Setting the same value does nothing.
        /// </summary>
        public Orientation Orientation {
            get { return orientation; }
            set {
                if (orientation != value) {
                    orientation = value;
                    OnOrientationChanged( null);
                }
            }
        }

        /// <summary>
        /// Width wanted for the client area. Horizontally it sums the Fixed lengths and the widths
        /// of Auto children, and Proportional divisions add nothing. Vertically it is the widest
        /// child, using PreferredWidth for auto-sizing children and the current width otherwise.
        /// Null children are skipped.
        /// </summary>
        protected override int PreferredClientWidth {
            get {
                int width = ArrayCache.GetInt32(1);
                if (orientation == Orientation.Horizontal) {
                    // Walks by index so each control can be paired with divisions[i]; the layout
                    // string must supply at least as many rules as there are controls, or the
                    // indexing throws.
                    for ( int i = ArrayCache.GetInt32(1); i < controls.Count; i += ArrayCache.GetInt32(0)) {
                        SimpleControl control = controls[i];
                        if (divisions[i].Kind == DivisionKind.Fixed) {
                            width += (int) divisions[i].Value;
                        } else if (divisions[i].Kind == DivisionKind.Auto) {
                            if (control != null) {
                                if (control.AutoSizeWidth) {
                                    width += control.PreferredWidth;
                                } else {
                                    width += control.Size.Width;
                                }
                            }
                        }
                    }
                } else if (orientation == Orientation.Vertical) {
                    // In the cross direction the container must fit its widest child, so this
                    // takes a maximum rather than a sum.
                    foreach (SimpleControl control in controls) {
                        if (control != null) {
                            if (control.AutoSizeWidth) {
                                if (control.PreferredWidth > width) {
                                    width = control.PreferredWidth;
                                }
                            } else if (control.Size.Width > width) {
                                width = control.Size.Width;
                            }
                        }
                    }
                }
                return width;
            }
        }

        /// <summary>
        /// Mirror of PreferredClientWidth with the axes swapped. Vertically it sums the Fixed
        /// lengths and Auto heights, and horizontally it takes the tallest child.
        /// </summary>
        protected override int PreferredClientHeight {
            get {
                int height = ArrayCache.GetInt32(1);
                if (orientation == Orientation.Horizontal) {
                    foreach (SimpleControl control in controls) {
                        if (control != null) {
                            if (control.AutoSizeHeight) {
                                if (control.PreferredHeight > height) {
                                    height = control.PreferredHeight;
                                }
                            } else if (control.Size.Height > height) {
                                height = control.Size.Height;
                            }
                        }
                    }
                } else if (orientation == Orientation.Vertical) {
                    for ( int i = ArrayCache.GetInt32(1); i < controls.Count; i += ArrayCache.GetInt32(0)) {
                        SimpleControl control = controls[i];
                        if (divisions[i].Kind == DivisionKind.Fixed) {
                            height += (int) divisions[i].Value;
                        } else if (divisions[i].Kind == DivisionKind.Auto) {
                            if (control != null) {
                                if (control.AutoSizeHeight) {
                                    height += control.PreferredHeight;
                                } else {
                                    height += control.Size.Height;
                                }
                            }
                        }
                    }
                }
                return height;
            }
        }

        /// <summary>
        /// Adopts each child by setting its Parent to this layout. Null entries are still added to
        /// controls, which keeps control positions aligned with the layout string's rules. Every
        /// loop in this class tolerates null entries.
        /// </summary>
        public DividingLayout( Orientation orientation, string layoutString, params SimpleControl[] controls) {
            this.orientation = orientation;
            foreach (SimpleControl control in controls) {
                if (control != null) {
                    control.Parent = this;
                }
                this.controls.Add( control);
            }
            // Sized from the argument array, which at this point holds the same count as
            // this.controls for a newly created layout.
            divisionLength = new int[ controls.Length];
            // A null layoutString makes Split throw here. A token that is not recognised raises
            // the ArgumentException from ParseLayout.
            divisions = ParseLayout( layoutString);
            needLayout = ArrayCache.GetInt32(0) != 0;
        }

        /// <summary>
        /// Same as the parameterless-parent constructor, but base(parent) also registers this
        /// layout in the parent's Controls collection.
        /// </summary>
        public DividingLayout( ISimpleContainer parent, Orientation orientation, string layoutString, params SimpleControl[] controls) : base( parent) {
            this.orientation = orientation;
            foreach (SimpleControl control in controls) {
                if (control != null) {
                    control.Parent = this;
                }
                this.controls.Add( control);
            }
            divisionLength = new int[ controls.Length];
            divisions = ParseLayout( layoutString);
            needLayout = ArrayCache.GetInt32(0) != 0;
        }

        /// <summary>
        /// Computes every division length, then sizes, positions and lays out each child along the
        /// axis, and records separator offsets. It runs in two passes because Proportional shares
        /// depend on what Fixed and Auto divisions leave over.
        /// </summary>
        public override void Layout() {
            // One separator sits between each pair of neighbouring divisions, so the array is
            // shorter than the control count.
            separatorPositions = new int[ controls.Count - ArrayCache.GetInt32(0)];
            if (orientation == Orientation.Horizontal) {
                // First pass: starts from the full Size.Width, not the client width, and subtracts
                // each Fixed length and each Auto child's width to leave the amount that
                // Proportional divisions share.
                int width = Size.Width;
                for ( int i = ArrayCache.GetInt32(1); i < controls.Count; i += ArrayCache.GetInt32(0)) {
                    SimpleControl control = controls[i];
                    if (divisions[i].Kind == DivisionKind.Fixed) {
                        width -= (int) divisions[i].Value;
                    } else if (divisions[i].Kind == DivisionKind.Auto) {
                        if (control != null) {
                            if (control.AutoSizeWidth) {
                                width -= control.PreferredWidth;
                            } else {
                                width -= control.Size.Width;
                            }
                        }
                    }
                }
                // Clamps the remainder so proportional shares never come from a negative length
                // when fixed and auto parts overflow the container.
                if (width < ArrayCache.GetInt32(1)) {
                    width = ArrayCache.GetInt32(1);
                }
                int position = ArrayCache.GetInt32(1);
                for ( int i = ArrayCache.GetInt32(1); i < controls.Count; i += ArrayCache.GetInt32(0)) {
                    SimpleControl control = controls[i];
                    // Second pass: an Auto division with a null control still gets the floor
                    // length from ArrayCache, so later positions stay consistent.
                    if (divisions[i].Kind == DivisionKind.Fixed) {
                        divisionLength[i] = (int) divisions[i].Value;
                    } else if (divisions[i].Kind == DivisionKind.Auto) {
                        if (control != null) {
                            if (control.AutoSizeWidth) {
                                divisionLength[i] = control.PreferredWidth;
                            } else {
                                divisionLength[i] = control.Size.Width;
                            }
                        } else {
                            divisionLength[i] = ArrayCache.GetInt32(1);
                        }
                    } else if (divisions[i].Kind == DivisionKind.Proportional) {
                        // The share is the rule's weight times the remaining width, scaled by a
                        // constant from ArrayCache and truncated to int. A zero remainder or a
                        // non-positive weight falls back to the floor length.
                        if (width > ArrayCache.GetInt32(1) && divisions[i].Value > ArrayCache.GetSingle(0)) {
                            divisionLength[i] = (int) (( divisions[i].Value * width) / ArrayCache.GetSingle(1));
                        } else {
                            divisionLength[i] = ArrayCache.GetInt32(1);
                        }
                    }
                    // Only auto-sizing children are resized. Height is stretched to the client
                    // height and width to the division length. A child with neither flag keeps its
                    // own size but is still moved to its slot.
                    if (control != null) {
                        if (control.AutoSizeWidth || control.AutoSizeHeight) {
                            Size size = control.Size;
                            if (control.AutoSizeHeight) {
                                size.Height = ClientRectangle.Height;
                            }
                            if (control.AutoSizeWidth) {
                                size.Width = divisionLength[i];
                            }
                            control.Size = size;
                        }
                        // Children are placed at a running offset along x. Each child's own Layout
                        // runs after its size is final so that nested layouts see the new bounds.
                        control.Location = new Point( position, ArrayCache.GetInt32(1));
                        control.Layout();
                    }
                    position += divisionLength[i];
                    // The offset after each division, except the last, becomes a separator
                    // position.
                    if (i < controls.Count - ArrayCache.GetInt32(0)) {
                        separatorPositions[i] = position;
                    }
                }
            } else if (orientation == Orientation.Vertical) {
                // Vertical counterpart of the pass above, subtracting Fixed lengths and Auto
                // heights from Size.Height to get the proportional remainder.
                int height = Size.Height;
                for ( int i = ArrayCache.GetInt32(1); i < controls.Count; i += ArrayCache.GetInt32(0)) {
                    SimpleControl control = controls[i];
                    if (divisions[i].Kind == DivisionKind.Fixed) {
                        height -= (int) divisions[i].Value;
                    } else if (divisions[i].Kind == DivisionKind.Auto) {
                        if (control != null) {
                            if (control.AutoSizeHeight) {
                                height -= control.PreferredHeight;
                            } else {
                                height -= control.Size.Height;
                            }
                        }
                    }
                }
                if (height < ArrayCache.GetInt32(1)) {
                    height = ArrayCache.GetInt32(1);
                }
                int position = ArrayCache.GetInt32(1);
                for ( int i = ArrayCache.GetInt32(1); i < controls.Count; i += ArrayCache.GetInt32(0)) {
                    SimpleControl control = controls[i];
                    if (divisions[i].Kind == DivisionKind.Fixed) {
                        divisionLength[i] = (int) divisions[i].Value;
                    } else if (divisions[i].Kind == DivisionKind.Auto) {
                        if (control != null) {
                            if (control.AutoSizeHeight) {
                                divisionLength[i] = control.PreferredHeight;
                            } else {
                                divisionLength[i] = control.Size.Height;
                            }
                        } else {
                            divisionLength[i] = ArrayCache.GetInt32(1);
                        }
                    } else if (divisions[i].Kind == DivisionKind.Proportional) {
                        if (height > ArrayCache.GetInt32(1) && divisions[i].Value > ArrayCache.GetSingle(0)) {
                            divisionLength[i] = (int) (( divisions[i].Value * height) / ArrayCache.GetSingle(1));
                        } else {
                            divisionLength[i] = ArrayCache.GetInt32(1);
                        }
                    }
                    if (control != null) {
                        // Unlike the horizontal branch, every non-null child is resized here,
                        // whatever its auto-size flags: it gets the full client width and its
                        // division length as height.
                        control.Size = new Size( ClientRectangle.Width, divisionLength[i]);
                        control.Location = new Point( ArrayCache.GetInt32(1), position);
                        control.Layout();
                    }
                    position += divisionLength[i];
                    if (i < controls.Count - ArrayCache.GetInt32(0)) {
                        separatorPositions[i] = position;
                    }
                }
            }
            // Clears the pending-layout state that SimpleContainer.OnPaint tests before drawing
            // children.
            needLayout = ArrayCache.GetInt32(1) != 0;
        }

        /// <summary>
        /// For Fill-docked children it only matches the cross-axis size to this layout's Size,
        /// leaving the layout-axis length to the next Layout. It then flags relayout.
        /// </summary>
        protected override void OnResize(EventArgs args) {
            if (orientation == Orientation.Horizontal) {
                foreach (SimpleControl control in controls) {
                    if (control != null) {
                        if (control.Dock == DockStyle.Fill) {
                            control.Size = new Size( control.Size.Width, Size.Height);
                        }
                    }
                }
            } else if (orientation == Orientation.Vertical) {
                foreach (SimpleControl control in controls) {
                    if (control != null) {
                        if (control.Dock == DockStyle.Fill) {
                            control.Size = new Size( Size.Width, control.Size.Height);
                        }
                    }
                }
            }
            needLayout = ArrayCache.GetInt32(0) != 0;
        }

        /// <summary>
        /// The base paint runs any pending Layout and draws the children first, so separators are
        /// drawn over them using the positions that Layout just recorded.
        /// </summary>
        protected override void OnPaint(PaintEventArgs args) {
            base.OnPaint( args);
            // Separators are drawn only when a pen is set. Horizontal layouts draw vertical lines
            // across the client height, and vertical layouts draw horizontal lines across the
            // client width.
            if (separatorPen != null) {
                if (orientation == Orientation.Horizontal) {
                    for ( int i = ArrayCache.GetInt32(1); i < separatorPositions.Length; i += ArrayCache.GetInt32(0)) {
                        args.Graphics.DrawLine( separatorPen, separatorPositions[i], ClientRectangle.Top, separatorPositions[i], ClientRectangle.Bottom);
                    }
                } else {
                    for ( int i = ArrayCache.GetInt32(1); i < separatorPositions.Length; i += ArrayCache.GetInt32(0)) {
                        args.Graphics.DrawLine( separatorPen, ClientRectangle.Left, separatorPositions[i], ClientRectangle.Right, separatorPositions[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Flags the layout the same way InvalidateLayout does, so the new orientation takes effect
        /// at the next paint.
        /// </summary>
        protected void OnOrientationChanged( EventArgs args) {
            needLayout = ArrayCache.GetInt32(0) != 0;
        }

        /// <summary>
        /// Turns a delimited layout string into one rule per token, in order. A token equal to one
        /// resource string becomes Auto, a token ending with another becomes Proportional, and any
        /// other token must parse as a float and becomes Fixed.
        /// </summary>
        DivisionRule[] ParseLayout( string layoutString) {
            // The delimiter character comes from ArrayCache. Empty tokens produced by adjacent
            // delimiters fall through to the Fixed branch and throw.
            string[] layoutStrings = layoutString.Split( (char) ArrayCache.GetInt32(4));
            DivisionRule[] division = new DivisionRule[layoutStrings.Length];
            for ( int i = ArrayCache.GetInt32(1); i < layoutStrings.Length; i += ArrayCache.GetInt32(0)) {
                // The Auto value is unused by layout and is stored only to fill the struct.
                if ( layoutStrings[i] == ResourceTable.GetValue(12186)) {
                    division[i] = new DivisionRule( DivisionKind.Auto, ArrayCache.GetSingle(0));
                } else if ( layoutStrings[i].EndsWith( ResourceTable.GetValue(12182))) {
                    float floatValue;
                    // The weight is parsed from a substring whose bounds come from ArrayCache
                    // offsets applied to the token. float.TryParse uses the current culture's
                    // number format.
                    if ( float.TryParse( layoutStrings[i].Substring( ArrayCache.GetInt32(1), layoutStrings[i].Length - ArrayCache.GetInt32(0)), out floatValue)) {
                        division[i] = new DivisionRule( DivisionKind.Proportional, floatValue);
                    } else {
                        // Rejects the whole layout on the first malformed token, so no partial
                        // rule array is returned.
                        throw new ArgumentException( ResourceTable.GetValue(12176));
                    }
                } else {
                    float floatValue;
                    // A plain number is a fixed length. Fractional values are accepted here and
                    // truncated to int whenever a length is computed.
                    if ( float.TryParse( layoutStrings[i], out floatValue)) {
                        division[i] = new DivisionRule( DivisionKind.Fixed, floatValue);
                    } else {
                        throw new ArgumentException( ResourceTable.GetValue(12176));
                    }
                }
            }
            return division;
        }
    }

    /// <summary>
    /// Top of a control tree, bridging the lightweight controls to WinForms. It draws either into a
    /// Graphics given at construction or into one obtained from a host Control, within its own
    /// rectangle. Its invalidate and layout-invalidation hooks are empty virtuals for subclasses to
    /// fill.
    /// </summary>
    public class RootControl : ISimpleContainer {
        /// <summary>
        /// Exactly one of parent and graphics is set, depending on the constructor used, and Paint
        /// and CreateGraphics choose between them in that order.
        /// </summary>
        Control parent;
        Graphics graphics;
        Rectangle rectangle;
        bool opaque;
        Padding padding;
        public string Name;

        public bool Opaque {
            get { return opaque; }
            set { opaque = value; }
        }

        Color foreColor = SystemColors.ControlText;
        Color backColor = SystemColors.ButtonFace;
        /// <summary>
        /// Children added through Controls, for example by SimpleControl's parent-taking
        /// constructor.
        /// </summary>
        List<SimpleControl> m_controls = new List<SimpleControl>();

        public ICollection<SimpleControl> Controls {
            get { return m_controls; }
        }

        /// <summary>
        /// Moving the root calls Invalidate, which does nothing here unless a subclass overrides
        /// it.
        /// </summary>
        public Point Location {
            get { return rectangle.Location; }
            set {
                if (rectangle.Location != value) {
                    rectangle.Location = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// A size change calls OnResize, an empty hook in this class.
        /// </summary>
        public Size Size {
            get { return rectangle.Size; }
            set {
                if (rectangle.Size != value) {
                    rectangle.Size = value;
                    OnResize( null);
                }
            }
        }

        public Padding Padding {
            get { return padding; }
            set { padding = value; }
        }

        /// <summary>
        /// Widest extent of any child measured from the root's origin. For example, a child at X 10
        /// with width 30 gives 40, and the result is the maximum of such values.
        /// </summary>
        public int PreferredWidth {
            get {
                int width = ArrayCache.GetInt32(1);
                foreach (SimpleControl control in m_controls) {
                    int controlWidth = control.Location.X;
                    if (control.AutoSizeWidth) {
                        controlWidth += control.PreferredWidth;
                    } else {
                        controlWidth += control.Size.Width;
                    }
                    if (controlWidth > width) {
                        width = controlWidth;
                    }
                }
                return width;
            }
        }

        public int PreferredHeight {
            get {
                int height = ArrayCache.GetInt32(1);
                foreach (SimpleControl control in m_controls) {
                    int controlHeight = control.Location.Y;
                    if (control.AutoSizeHeight) {
                        controlHeight += control.PreferredHeight;
                    } else {
                        controlHeight += control.Size.Height;
                    }
                    if (controlHeight > height) {
                        height = controlHeight;
                    }
                }
                return height;
            }
        }

        /// <summary>
        /// Hosts the tree on a WinForms control, whose CreateGraphics is used for drawing. The
        /// rectangle defaults to empty until set.
        /// </summary>
        public RootControl( Control parent) {
            this.parent = parent;
        }

        public RootControl( Control parent, Rectangle rectangle) : this( parent) {
            this.rectangle = rectangle;
        }

        public RootControl( Graphics graphics) {
            this.graphics = graphics;
        }

        public RootControl( Graphics graphics, Rectangle rectangle) : this( graphics) {
            this.rectangle = rectangle;
        }

        /// <summary>
        /// Fills only the invalidated clip area with the back colour, and only when Opaque is set.
        /// </summary>
        public void PaintBackground( PaintEventArgs args) {
            if (Opaque) {
                args.Graphics.FillRectangle(new SolidBrush( backColor), args.ClipRectangle);
            }
        }

        /// <summary>
        /// Paints the whole tree on demand, outside a WinForms paint event.
        /// </summary>
        public void Paint() {
            Graphics graphics = null;
            if (this.graphics != null) {
                graphics = this.graphics;
            } else if (parent != null) {
                // A Graphics created here belongs to this method and is disposed at the end. A
                // Graphics passed to the constructor is left open for its owner.
                graphics = parent.CreateGraphics();
            }
            if (graphics != null) {
                GraphicsState state = graphics.Save();
                // Shifts the origin to the root rectangle's corner, so children's Locations are
                // relative to the root and the clip is a local rectangle of the root's size.
                graphics.TranslateTransform((float) rectangle.X, (float) rectangle.Y);
                Rectangle rect = new Rectangle( new Point(ArrayCache.GetInt32(1), ArrayCache.GetInt32(1)), rectangle.Size);
                graphics.SetClip( rect);
                Paint( new PaintEventArgs( graphics, rect));
                graphics.Restore( state);
                if (graphics != this.graphics) {
                    graphics.Dispose();
                }
            }
        }

        /// <summary>
        /// Paints each child whose bounds overlap the clip. The clip is narrowed to the overlap,
        /// and the graphics state is saved and restored so that one child's clip or transform
        /// cannot leak into the next.
        /// </summary>
        public void Paint(PaintEventArgs args) {
            Graphics graphics = args.Graphics;
            foreach (SimpleControl control in m_controls) {
                Rectangle clipRect = new Rectangle( control.Location, control.Size);
                if (clipRect.IntersectsWith( args.ClipRectangle)) {
                    clipRect.Intersect( args.ClipRectangle);
                    GraphicsState state = graphics.Save();
                    graphics.SetClip( clipRect);
                    control.Paint( new PaintEventArgs( args.Graphics, clipRect));
                    graphics.Restore( state);
                }
            }
        }

        /// <summary>
        /// Both InvalidateLayout overloads are no-ops at the root. Layout here runs only when
        /// Layout is called directly.
        /// </summary>
        public virtual void InvalidateLayout() {
        }

        public virtual void InvalidateLayout( SimpleControl control) {
        }

        /// <summary>
        /// Passes layout straight down to each direct child. The root itself has no sizing rules.
        /// </summary>
        public virtual void Layout() {
            foreach (SimpleControl control in m_controls) {
                control.Layout();
            }
        }

        public virtual void Invalidate() {
        }

        public virtual void Invalidate( Rectangle rectangle) {
        }

        /// <summary>
        /// Children reach this through SimpleControl.CreateGraphics. If the root has neither a
        /// Graphics nor a host control, it throws instead of returning null.
        /// </summary>
        public virtual Graphics CreateGraphics() {
            if (this.graphics != null) {
                return this.graphics;
            } else if (parent != null) {
                return parent.CreateGraphics();
            }
            throw new Exception( ResourceTable.GetValue(12233));
        }

        /// <summary>
        /// The root's coordinate space is the reference frame, so points pass through unchanged and
        /// the upward walk in SimpleControl.PointToRoot ends here.
        /// </summary>
        public virtual Point PointToRoot( Point p) {
            return p;
        }

        protected virtual void OnResize( EventArgs args) {
        }
    }

    /// <summary>
    /// Base class for controls that hold children. It defers layout with the needLayout flag and
    /// paints children offset by its own Location.
    /// </summary>
    public class SimpleContainer : SimpleControl, ISimpleContainer {
        /// <summary>
        /// Set by the constructors, InvalidateLayout and padding changes, and reset by Layout.
        /// OnPaint checks it so that layout happens at most once per batch of changes.
        /// </summary>
        protected bool needLayout;
        protected List<SimpleControl> controls;

        public ICollection<SimpleControl> Controls {
            get { return controls; }
        }

        /// <summary>
        /// Used by subclasses that set Parent later. The container starts with pending layout and
        /// an empty child list.
        /// </summary>
        protected SimpleContainer() {
            needLayout = ArrayCache.GetInt32(0) != 0;
            controls = new List<SimpleControl>();
        }

        /// <summary>
        /// Registers this container with the parent through SimpleControl's constructor before the
        /// child list exists, so the parent must not touch this container's Controls during that
        /// call.
        /// </summary>
        public SimpleContainer( ISimpleContainer parent) : base( parent) {
            needLayout = ArrayCache.GetInt32(0) != 0;
            controls = new List<SimpleControl>();
        }

        /// <summary>
        /// Both overloads only flag the container. The child that changed is ignored, and the whole
        /// container is laid out again at the next paint.
        /// </summary>
        public virtual void InvalidateLayout() {
            needLayout = ArrayCache.GetInt32(0) != 0;
        }

        public virtual void InvalidateLayout(SimpleControl control) {
            needLayout = ArrayCache.GetInt32(0) != 0;
        }

        /// <summary>
        /// Base layout only clears the flag. Subclasses such as DividingLayout override it to
        /// position children.
        /// </summary>
        public override void Layout() {
            needLayout = ArrayCache.GetInt32(1) != 0;
        }

        /// <summary>
        /// Runs any pending Layout before drawing, so children paint with up-to-date bounds. Null
        /// children are skipped.
        /// </summary>
        protected override void OnPaint(PaintEventArgs args) {
            if (needLayout) {
                Layout();
                Layout();
            }
            Graphics graphics = args.Graphics;
            foreach (SimpleControl control in controls) {
                if (control != null) {
                    // Child locations are relative to this container, so the clip is shifted by
                    // the container's Location. For example, a container at (5,5) with a child at
                    // (2,3) sized 10x10 clips to (7,8,10,10) before intersecting with the incoming
                    // clip.
                    Rectangle clipRect = new Rectangle( new Point( Location.X + control.Location.X, Location.Y + control.Location.Y), control.Size);
                    if (clipRect.IntersectsWith( args.ClipRectangle)) {
                        clipRect.Intersect( args.ClipRectangle);
                        GraphicsState state = graphics.Save();
                        graphics.SetClip( clipRect);
                        // The translation matches the offset above, so the child can draw at its
                        // own Location. The Graphics state is restored afterwards, undoing both
                        // the clip and the transform.
                        graphics.TranslateTransform((float) Location.X, (float) Location.Y);
                        control.Paint( new PaintEventArgs( args.Graphics, new Rectangle( control.Location, control.Size)));
                        graphics.Restore( state);
                    }
                }
            }
        }

        /// <summary>
        /// Setting each child's Parent to null and back forces a real change, so every child's
        /// OnParentChanged fires and the notice spreads down through nested containers.
        /// </summary>
        protected override void OnParentChanged(EventArgs args) {
            foreach (SimpleControl control in controls) {
                if (control != null) {
                    control.Parent = null;
                    control.Parent = this;
                }
            }
            base.OnParentChanged( args);
        }

        /// <summary>
        /// Padding changes the client area that children are laid out in, so the container is
        /// marked for relayout.
        /// </summary>
        protected override void OnPaddingChanged( EventArgs args) {
            needLayout = ArrayCache.GetInt32(0) != 0;
        }
    }

    /// <summary>
    /// Base for every lightweight control. It holds bounds, margin, padding, border, colours and
    /// auto-size flags, and turns property changes into virtual On... hooks and upward invalidation
    /// calls to its parent container.
    /// </summary>
    public abstract class SimpleControl {
        ISimpleContainer m_parent;
        bool opaque;
        bool m_visible;
        Rectangle m_rectangle;
        Padding m_margin;
        Padding m_padding;
        Padding m_border;
        Color m_foreColor;
        Color m_backColor;
        BorderStyle m_style;
        DockStyle m_dock;
        bool autoSizeWidth;
        bool autoSizeHeight;
        public string Name;
        event EventHandler visibleChange;

        /// <summary>
        /// The border thickness on all sides follows the style, with values from ArrayCache.
        /// OnResize is raised because the client rectangle shrinks or grows with the border.
        /// </summary>
        public BorderStyle BorderStyle {
            get { return m_style; }
            set {
                if (m_style != value) {
                    m_style = value;
                    if (m_style == BorderStyle.None) {
                        m_border.All = ArrayCache.GetInt32(1);
                    } else if (m_style == BorderStyle.FixedSingle) {
                        m_border.All = ArrayCache.GetInt32(0);
                    } else if (m_style == BorderStyle.Fixed3D) {
                        m_border.All = ArrayCache.GetInt32(2);
                    }
                    OnResize( null);
                }
            }
        }

        /// <summary>
        /// A change invalidates the parent's layout, repaints and raises VisibleChange. Paint draws
        /// nothing while the control is hidden.
        /// </summary>
        public bool Visible {
            get { return m_visible; }
            set {
                if (m_visible != value) {
                    m_visible = value;
                    OnVisibleChanged( null);
                }
            }
        }

        public bool Opaque {
            get { return opaque; }
            set { opaque = value; }
        }

        /// <summary>
        /// Only a different value fires OnParentChanged. Setting Parent does not add the control to
        /// the parent's Controls collection.
        /// </summary>
        public ISimpleContainer Parent {
            get { return m_parent; }
            set {
                if (m_parent != value) {
                    m_parent = value;
                    OnParentChanged( null);
                }
            }
        }

        public int Left {
            get { return m_rectangle.Left; }
        }

        public int Right {
            get { return m_rectangle.Right; }
        }

        public int Top {
            get { return m_rectangle.Top; }
        }

        public int Bottom {
            get { return m_rectangle.Bottom; }
        }

        /// <summary>
        /// The location is relative to the parent container's coordinate space, and a change raises
        /// OnLocationChanged.
        /// </summary>
        public Point Location {
            get { return m_rectangle.Location; }
            set {
                if (m_rectangle.Location != value) {
                    m_rectangle.Location = value;
                    OnLocationChanged( null);
                }
            }
        }

        public Size Size {
            get { return m_rectangle.Size; }
            set {
                if (m_rectangle.Size != value) {
                    m_rectangle.Size = value;
                    OnResize( null);
                }
            }
        }

        /// <summary>
        /// Bounds inset by border and padding. For example, bounds (10,20,100,50) with a 1-pixel
        /// border and 5-pixel padding on every side give (16,26,88,38).
        /// </summary>
        public Rectangle ClientRectangle {
            get {
                return new Rectangle( m_rectangle.X + m_border.Left + m_padding.Left, m_rectangle.Y + m_border.Top + m_padding.Top, m_rectangle.Width - m_border.Horizontal - m_padding.Horizontal, m_rectangle.Height - m_border.Vertical - m_padding.Vertical);
            }
        }

        protected Size ClientSize {
            get { return ClientRectangle.Size; }
        }

        public Color ForeColor {
            get { return m_foreColor; }
            set {
                if (m_foreColor != value) {
                    m_foreColor = value;
                    OnForeColorChanged( null);
                }
            }
        }

        public Color BackColor {
            get { return m_backColor; }
            set {
                if (m_backColor != value) {
                    m_backColor = value;
                    OnBackColorChanged( null);
                }
            }
        }

        public Padding Margin {
            get { return m_margin; }
            set {
                if (m_margin != value) {
                    m_margin = value;
                    OnMarginChanged( null);
                }
            }
        }

        public Padding Padding {
            get { return m_padding; }
            set {
                if (m_padding != value) {
                    m_padding = value;
                    OnPaddingChanged( null);
                }
            }
        }

        /// <summary>
        /// Write-only shortcut that sets both axes, each of which notifies the parent separately.
        /// </summary>
        public bool AutoSize {
            set {
                AutoSizeWidth = value;
                AutoSizeHeight = value;
            }
        }

        /// <summary>
        /// A change asks the parent to redo layout. Containers such as DividingLayout use the flag
        /// to choose between PreferredWidth and the current width.
        /// </summary>
        public bool AutoSizeWidth {
            get { return autoSizeWidth; }
            set {
                if (autoSizeWidth != value) {
                    autoSizeWidth = value;
                    if (m_parent != null) {
                        m_parent.InvalidateLayout( this);
                    }
                }
            }
        }

        /// <summary>
        /// Overridable content width. By default it is the current client width, so a plain control
        /// prefers to stay at its present size.
        /// </summary>
        protected virtual int PreferredClientWidth {
            get { return ClientRectangle.Width; }
        }

        /// <summary>
        /// Adds border and padding back onto the content width to give an outer width comparable
        /// with Size.Width.
        /// </summary>
        public int PreferredWidth {
            get { return PreferredClientWidth + m_border.Horizontal + m_padding.Horizontal; }
        }

        public bool AutoSizeHeight {
            get { return autoSizeHeight; }
            set {
                if (autoSizeHeight != value) {
                    autoSizeHeight = value;
                    if (m_parent != null) {
                        m_parent.InvalidateLayout( this);
                    }
                }
            }
        }

        protected virtual int PreferredClientHeight {
            get { return ClientRectangle.Height; }
        }

        public int PreferredHeight {
            get { return PreferredClientHeight + m_border.Vertical + m_padding.Vertical; }
        }

        protected Padding Border {
            get { return m_border; }
        }

        /// <summary>
        /// Stores the dock style only. DividingLayout.OnResize reads it for Fill.
        /// </summary>
        public DockStyle Dock {
            get { return m_dock; }
            set {
                if (m_dock != value) {
                    m_dock = value;
                }
            }
        }

        /// <summary>
        /// Used when the parent is assigned later through Parent. Defaults come from ArrayCache,
        /// and the control is not added to any collection.
        /// </summary>
        protected SimpleControl() {
            m_visible = ArrayCache.GetInt32(0) != 0;
            m_margin = new Padding( ArrayCache.GetInt32(5));
            m_padding = new Padding( ArrayCache.GetInt32(5));
            m_border = new Padding( ArrayCache.GetInt32(1));
            m_foreColor = SystemColors.ControlText;
            m_backColor = SystemColors.ButtonFace;
        }

        /// <summary>
        /// Requires a non-null parent, since it adds itself to parent.Controls at once. Unlike the
        /// Parent setter, it does not raise OnParentChanged.
        /// </summary>
        public SimpleControl( ISimpleContainer parent) {
            m_visible = ArrayCache.GetInt32(0) != 0;
            m_margin = new Padding( ArrayCache.GetInt32(5));
            m_padding = new Padding( ArrayCache.GetInt32(5));
            m_border = new Padding( ArrayCache.GetInt32(1));
            m_foreColor = SystemColors.ControlText;
            m_backColor = SystemColors.ButtonFace;
            m_parent = parent;
            parent.Controls.Add( this);
        }

        public SimpleControl( ISimpleContainer parent, Rectangle rectangle) : this( parent) {
            m_rectangle = rectangle;
        }

        /// <summary>
        /// Draws background, content and border inside the control's own bounds. Hidden controls
        /// draw nothing.
        /// </summary>
        public void Paint( PaintEventArgs args) {
            if (m_visible) {
                GraphicsState state = args.Graphics.Save();
                // Intersecting with the incoming clip keeps drawing within both the control's
                // rectangle and the area being repainted. The saved state is restored at the end
                // so the caller's clip survives.
                args.Graphics.SetClip( m_rectangle, CombineMode.Intersect);
                if (opaque) {
                    OnPaintBackground( args);
                }
                OnPaint( args);
                OnPaintBorder( args);
                args.Graphics.Restore( state);
            }
        }

        public virtual void Layout() {
        }

        /// <summary>
        /// Runs the local hook, then asks the parent to repaint this control's rectangle, expressed
        /// in the parent's coordinates.
        /// </summary>
        public virtual void Invalidate() {
            OnInvalidate( null);
            if (m_parent != null) {
                m_parent.Invalidate( m_rectangle);
            }
        }

        public virtual void Invalidate( Rectangle rectangle) {
            if (m_parent != null) {
                m_parent.Invalidate( rectangle);
            }
        }

        /// <summary>
        /// Delegates up the tree to the root. A control with no parent returns null rather than
        /// throwing.
        /// </summary>
        public Graphics CreateGraphics() {
            if (m_parent != null) {
                return m_parent.CreateGraphics();
            }
            return null;
        }

        /// <summary>
        /// Converts a point in this control's space to root space by adding, at each level, the
        /// parent's root offset of this control's Location. For example, a child at (5,5) inside a
        /// container at (10,10) under the root maps p (1,2) to (16,17).
        /// </summary>
        public Point PointToRoot( Point p) {
            if (m_parent != null) {
                Point parentRoot = m_parent.PointToRoot( Location);
                return new Point( parentRoot.X + p.X, parentRoot.Y + p.Y);
            }
            return p;
        }

        public override string ToString() {
            return GetType().ToString() + ResourceTable.GetValue(12256) + Name + ResourceTable.GetValue(12180);
        }

        /// <summary>
        /// The parent's layout is invalidated first, because hidden controls still occupy division
        /// slots yet may change their preferred sizes. The repaint request and event follow.
        /// </summary>
        protected virtual void OnVisibleChanged( EventArgs args) {
            if (m_parent != null) {
                m_parent.InvalidateLayout();
            }
            Invalidate();
            if (visibleChange != null) {
                visibleChange( this, null);
            }
        }

        protected virtual void OnLocationChanged( EventArgs args) {
        }

        protected virtual void OnInvalidate( EventArgs args) {
        }

        protected virtual void OnParentChanged( EventArgs args) {
        }

        /// <summary>
        /// The opaque check repeats the one in Paint, so overrides called from elsewhere still
        /// respect Opaque.
        /// </summary>
        protected virtual void OnPaintBackground(PaintEventArgs args) {
            if (opaque) {
                args.Graphics.FillRectangle(new SolidBrush( m_backColor), args.ClipRectangle);
            }
        }

        /// <summary>
        /// Only FixedSingle draws a line here, one pixel inside the right and bottom edges. Fixed3D
        /// only changes the border thickness.
        /// </summary>
        protected virtual void OnPaintBorder(PaintEventArgs args) {
            if (m_style == BorderStyle.FixedSingle) {
                args.Graphics.DrawRectangle( new Pen( ForeColor), m_rectangle.X, m_rectangle.Y, m_rectangle.Width - ArrayCache.GetInt32(0), m_rectangle.Height - ArrayCache.GetInt32(0));
            }
        }

        protected virtual void OnPaint(PaintEventArgs args) {
        }

        protected virtual void OnResize( EventArgs args) {
        }

        protected virtual void OnBackColorChanged( EventArgs args) {
        }

        protected virtual void OnForeColorChanged( EventArgs args) {
        }

        /// <summary>
        /// Margin belongs to the parent's layout of this control, so only the parent is told.
        /// Nothing is repainted here.
        /// </summary>
        protected virtual void OnMarginChanged( EventArgs args) {
            if (m_parent != null) {
                m_parent.InvalidateLayout();
            }
        }

        protected virtual void OnPaddingChanged( EventArgs args) {
        }

        /// <summary>
        /// Raised by OnVisibleChanged with a null EventArgs after the parent has been notified.
        /// </summary>
        public event EventHandler VisibleChange {
            add { visibleChange += value; }
            remove { visibleChange -= value; }
        }
    }

    /// <summary>
    /// Control that draws a single horizontal line with a configurable pen across its inset width.
    /// </summary>
    public class SimpleHorzLine : SimpleControl {
        protected Pen pen = Pens.Black;

        /// <summary>
        /// A new pen may change the preferred height, so the parent re-lays out this control before
        /// a repaint is requested.
        /// </summary>
        public Pen Pen {
            get { return pen; }
            set {
                pen = value;
                if (Parent != null) {
                    Parent.InvalidateLayout( this);
                }
                Invalidate();
            }
        }

        /// <summary>
        /// Height needed is the rounded pen width plus vertical padding. For example, a 2.4-wide
        /// pen with 10 vertical padding gives 12, and PreferredHeight then adds border and padding
        /// on top.
        /// </summary>
        protected override int PreferredClientHeight {
            get { return (( int) Math.Round( (double) pen.Width)) + Padding.Vertical; }
        }

        protected override int PreferredClientWidth {
            get { return Padding.Horizontal; }
        }

        public SimpleHorzLine() {
        }

        public SimpleHorzLine( Pen pen) : this() {
            this.pen = pen;
        }

        /// <summary>
        /// Insets the line by Padding again on top of the padding that ClientRectangle already
        /// excludes, at both ends.
        /// </summary>
        protected override void OnPaint(PaintEventArgs args) {
            int left = ClientRectangle.Left + Padding.Left;
            int right = ClientRectangle.Right - Padding.Right;
            // The y position is the padded top plus the remaining inset height divided by an
            // ArrayCache value.
            int line = ClientRectangle.Top + Padding.Top + ( (ClientRectangle.Height - Padding.Vertical) / ArrayCache.GetInt32(2));
            args.Graphics.DrawLine( pen, left, line, right, line);
        }
    }
}
