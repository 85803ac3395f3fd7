using System;
using System.Drawing;
using System.Windows.Forms;

namespace SimpleControls
{
	/// <summary>
	/// Summary description for SimpleLabel.
	/// </summary>
	public class SimpleLabel:SimpleControl
	{
		/// <summary>
		/// Property - Text
		/// </summary>
		/// <value>The text associated with this control.</value>
		public string Text
		{
			get{return text;}
			set{
				// Text is measured and repainted only when the value actually changes, so
				// assigning the same string is cheap.
				if(text!=value)
				{
					text=value;
					OnTextChanged(null);
				}
			}
		}
		/// <summary>
		/// Property - Font
		/// </summary>
		/// <value>The font used in this control.</value>
		public Font Font
		{
			get{return font;}
			set{
				// Font comparison is by reference equality of the Font objects, so a new but
				// identical font still triggers remeasuring.
				if(font!=value)
				{
					font=value;
					OnFontChanged(null);
				}
			}
		}
		/// <summary>
		/// Property - WordWrap
		/// </summary>
		/// <value>Determines if words are wrap to next line.</value>
		public bool WordWrap{
			get{return wordWrap;}
			set{
				wordWrap = value;
			}
		}

		#region	Protected Members
			///<summary>
			/// Holds value for <see cref="Font" />
			///</summary>
			protected Font font;
			///<summary>
			/// Holds value for <see cref="Text" />
			///</summary>
			protected string text;
			///<summary>
			/// Holds value for <see cref="TextAlign" />
			///</summary>
			protected ContentAlignment textAlign;
			///<summary>
			/// Holds value for <see cref="WordWrap" />
			///</summary>
			protected bool wordWrap;
			///<summary>
			/// Default brush for backround
			///</summary>
			protected Brush backBrush;
			///<summary>
			/// Default brush for text
			///</summary>
			protected Brush foreBrush;
			///<summary>
			/// Text location
			///</summary>
			protected Point textLocation;
			///<summary>
			/// Text size
			///</summary>
			protected SizeF textSize;
			///<summary>
			/// Text rows
			///</summary>
			protected int rows;
		#endregion

		#region Length Properties
			/// <summary>
			/// Property - PreferredClientWidth
			/// </summary>
			/// <value>Distance in pixels, that determines width of control's client rectangle</value>
			protected override int PreferredClientWidth
			{
				// Adds 2 pixels of slack plus border and padding to the rounded single-line text
				// width, e.g. 57.6 wide text with no border or padding asks for 60.
				get{return (int)Math.Round(textSize.Width)+2+Border.Horizontal+Padding.Horizontal;}
			}
			/// <summary>
			/// Property - PreferredClientHeight
			/// </summary>
			/// <value>Distance in pixels, that determines height of control's client rectangle</value>
			protected override int PreferredClientHeight
			{
				get{
					// Starts from the font line height so a label with no measured text still gets
					// one line of room.
					float height=font.Height;
					if(wordWrap)
					{
						Graphics g = CreateGraphics();
						if(g!=null)
						{
							// With word wrap on, the text is remeasured against the current
							// control size, which also overwrites the cached single-line size used
							// for the width.
							textSize = g.MeasureString(text,font,new SizeF(Size.Width,Size.Height));
								height=textSize.Height;
						}
					} else
					{
						// Without word wrap the height comes from the size cached by calcTextSize;
						// it is zero until text has been measured, hence the fallback to the font
						// height.
						height=textSize.Height;
						if(height==0&&font!=null)height=font.Height;
					}
						// The float height is truncated, not rounded, before the 2 pixels of
						// slack, padding and border are added.
						return 2+(int)height+Padding.Vertical+Border.Vertical;
				}
			}
		#endregion
		/// <summary>
		/// Property - TextAlign
		/// </summary>
		/// <value>Alliegment of text inside its container.</value>
		/// <remarks>You may specify one of these things:
		/// <para>
		/// <see cref="ContentAlignment.TopLeft"/>,
		/// <see cref="ContentAlignment.MiddleLeft"/>,
		/// <see cref="ContentAlignment.BottomLeft"/>,
		/// <see cref="ContentAlignment.TopCenter"/>,
		/// <see cref="ContentAlignment.MiddleCenter"/>,
		/// <see cref="ContentAlignment.BottomCenter"/>,
		/// <see cref="ContentAlignment.TopRight"/>,
		/// <see cref="ContentAlignment.MiddleRight"/>,
		/// <see cref="ContentAlignment.BottomRight"/>
		/// </para>
		/// </remarks>
		public ContentAlignment TextAlign{
			get{return textAlign;}
			set{
				if(textAlign!=value)
				{
					textAlign=value;
					OnTextAlignChanged(null);
				}
			}
		}

		#region Constructors
			/// <summary>
			/// Constructor
			/// </summary>
			/// <remarks><see cref="SimpleLabel" /></remarks>
			protected SimpleLabel()
			{
				// The parameterless constructor sets defaults without a parent; measuring waits
				// until text or font is assigned or a parent is set.
				font = new Font("Arial",8.0f);
				textAlign=ContentAlignment.MiddleLeft;
				rows = 0;
				// These calls create the initial background and text brushes from the current
				// colours, which painting needs before any colour change happens.
				OnBackColorChanged(null);
				OnForeColorChanged(null);
				AutoSize = false;
			}

			/// <summary>
			/// Constructor
			/// </summary>
			/// <remarks><see cref="SimpleLabel" /></remarks>
			/// <param name="parent">Parent container to recieve this control.</param>
			public SimpleLabel(ISimpleContainer parent)
				:base(parent)
			{
				// Each constructor path picks its own default font, so labels differ in appearance
				// depending on which constructor built them.
				font = new Font("Segoe UI", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
				textAlign=ContentAlignment.MiddleLeft;
				rows = 0;
				OnBackColorChanged(null);
				OnForeColorChanged(null);
				AutoSize = false;
		}
			/// <summary>
			/// Constructor
			/// </summary>
			/// <remarks><see cref="SimpleLabel" /></remarks>
			/// <param name="parent">Parent container to recieve this control.</param>
			/// <param name="text">Text to be displayed on this control.</param>
			public SimpleLabel(ISimpleContainer parent,string text)
				:this(parent)
			{
				Text = text;
			}
			/// <summary>
			/// Constructor
			/// </summary>
			/// <remarks><see cref="SimpleLabel" /></remarks>
			/// <param name="text">Text to be displayed on this control.</param>
			/// <remarks>Use this constructor if you want to add this control on platform.</remarks>
			public SimpleLabel(string text)
				:this()
			{
				Text = text;
			}
			/// <summary>
			/// Constructor
			/// </summary>
			/// <remarks><see cref="SimpleLabel" /></remarks>
			/// <param name="parent">Parent container to recieve this control.</param>
			/// <param name="text">Text to be displayed on this control.</param>
			/// <param name="font">Font to be use for text.</param>
			public SimpleLabel(ISimpleContainer parent,string text,Font font)
				:this(parent)
			{
				// Font is set before Text so the text is measured with the chosen font rather than
				// the default.
				Font = font;
				Text = text;
			}
			/// <summary>
			/// Constructor
			/// </summary>
			/// <remarks><see cref="SimpleLabel" /></remarks>
			/// <param name="text">Text to be displayed on this control.</param>
			/// <param name="font">Font to be use for text.</param>
			/// <remarks>Use this constructor if you want to add this control on platform.</remarks>
			public SimpleLabel(string text,Font font)
				:this()
			{
				Font = font;
				Text = text;
			}
			/// <summary>
			/// Constructor
			/// </summary>
			/// <remarks><see cref="SimpleLabel" /></remarks>
			/// <param name="parent">Parent container to recieve this control.</param>
			/// <param name="text">Text to be displayed on this control.</param>
			/// <param name="rectangle">Rectangle coordinates and size for this control.</param>
			public SimpleLabel(ISimpleContainer parent,string text,Rectangle rectangle)
				:base(parent,rectangle)
			{
				font = new Font("Tahoma",8.0f);
				textAlign=ContentAlignment.MiddleLeft;
				rows = 0;
				OnBackColorChanged(null);
				OnForeColorChanged(null);
				AutoSize = false;
				this.Text = text;
			}
			/// <summary>
			/// Constructor
			/// </summary>
			/// <remarks><see cref="SimpleLabel" /></remarks>
			/// <param name="parent">Parent container to recieve this control.</param>
			/// <param name="text">Text to be displayed on this control.</param>
			/// <param name="font">Font to be use for text.</param>
			/// <param name="rectangle">Rectangle coordinates and size for this control.</param>
			public SimpleLabel(ISimpleContainer parent,string text,Font font ,Rectangle rectangle)
				:base(parent,rectangle)
			{
				// This default font is replaced by the font argument two steps below; it stays
				// only if the argument is the same reference.
				this.font = new Font("Times New Roman",8.0f);
				textAlign=ContentAlignment.MiddleLeft;
				rows = 0;
				OnBackColorChanged(null);
				OnForeColorChanged(null);
				AutoSize = false;
				// Assigning through the property triggers remeasuring, unlike writing the field
				// directly.
				this.Font = font;
				this.Text = text;
			}
		#endregion

		/// <summary>
		/// override - ToString()
		/// </summary>
		/// <returns>String representing this control;</returns>
		public override string ToString()
		{
			return this.GetType().Name + "[" + text + "]";
		}

		#region Events
			/// <summary>
			/// Method - OnParentChanged
			/// </summary>
			/// <param name="args"><see cref="EventArgs"/></param>
			/// <remarks>In case new <see cref="SimpleControl.Parent"/> is assigned, 
			/// <see cref="SimpleLabel.calcTextSize"/> and <see cref="Control.Invalidate()"/>
			/// methods are called.
			/// </remarks>
			protected override void OnParentChanged(EventArgs args)
			{
				// Measuring needs a Graphics, which may only be available once a parent exists, so
				// text is remeasured on reparenting.
				calcTextSize();
				Invalidate();
			}
			/// <summary>
			/// Method - OnTextChanged
			/// </summary>
			/// <param name="args"><see cref="EventArgs"/></param>
			/// <remarks>In case new <see cref="Text"/> is assigned, 
			/// <see cref="SimpleLabel.calcTextSize"/> and <see cref="Control.Invalidate()"/>
			/// methods are called.
			/// </remarks>
			protected virtual void OnTextChanged(EventArgs args)
			{
				calcTextSize();
				Invalidate();
			}
			/// <summary>
			/// Method - OnFontChanged
			/// </summary>
			/// <param name="args"><see cref="EventArgs"/></param>
			/// <remarks>In case new <see cref="Font"/> is assigned, 
			/// <see cref="SimpleLabel.calcTextSize"/> and <see cref="Control.Invalidate()"/>
			/// methods are called.
			/// </remarks>
			protected virtual void OnFontChanged(EventArgs args)
			{
				calcTextSize();
				Invalidate();
			}
			/// <summary>
			/// Method - OnTextAlignChanged
			/// </summary>
			/// <param name="args"><see cref="EventArgs"/></param>
			/// <remarks>In case new text alignment is assigned, 
			/// <see cref="Control.Invalidate()"/> methods are called.
			/// </remarks>
			protected virtual void OnTextAlignChanged(EventArgs args)
			{
				Invalidate();
			}
			/// <summary>
			/// override - OnResize
			/// </summary>
			/// <param name="args"></param>
			/// <remarks>In case this control has been resized, <see cref="Control.Invalidate()"/> method are called.</remarks>
			protected override void OnResize(EventArgs args)
			{
				Invalidate();
			}
			/// <summary>
			/// Method - OnBackColorChanged
			/// </summary>
			/// <param name="args"></param>
			/// <remarks>This method is called in case <see cref="SimpleControl.BackColor" /> is changed. After assignment of new <see cref="SimpleControl.BackColor" />, new <see cref="SolidBrush" /> is created</remarks>
			protected override void OnBackColorChanged(EventArgs args)
			{
				// A new brush is created on every colour change; the old one is not disposed here.
				backBrush = new SolidBrush(BackColor);
			}
			/// <summary>
			/// Method - OnForeColorChanged
			/// </summary>
			/// <param name="args"><see cref="EventArgs"/></param>
			/// <remarks>This method is called in case <see cref="SimpleControl.ForeColor" />
			/// is changed. After assignment of new <see cref="SimpleControl.ForeColor" />,
			/// new <see cref="SolidBrush" /> is created.</remarks>
			protected override void OnForeColorChanged(EventArgs args)
			{
				foreBrush = new SolidBrush(ForeColor);
			}
		#endregion

		/// <summary>
		/// Method - calcTextSize
		/// </summary>
		/// <remarks><see cref="SimpleLabel" /></remarks>
		protected void calcTextSize()
		{
			if(text!=null)
			{
				if(font!=null)
				{
					// If no Graphics can be created, the previous textSize is kept, and null text
					// or font also leaves it unchanged.
					Graphics g = CreateGraphics();
					if(g!=null)
					{
							// Measures without a width limit, so this is the single-line size used
							// by the preferred width.
							textSize = g.MeasureString(text,font);
					}
				}
			}
		}
		/// <summary>
		/// override - OnPaintBackground
		/// </summary>
		/// <param name="args"></param>
		/// <remarks>This methos is called whenever <see cref="SimpleLabel"/> need to be repainted its background.
		/// Painting is done with <see cref="SimpleControl.BackColor" />.</remarks>
		protected override void OnPaintBackground(PaintEventArgs args)
		{
			// Only the invalidated clip area is filled, not the whole control.
			args.Graphics.FillRectangle(backBrush,args.ClipRectangle);
		}
		/// <summary>
		/// override - OnPaint
		/// </summary>
		/// <param name="args"><see cref="EventArgs"/></param>
		/// <remarks>This methos is called whenever <see cref="SimpleLabel"/> need to be repainted.</remarks>
		protected override void OnPaint(PaintEventArgs args)
		{
			if(text!=null)
			{
				if(font!=null)
				{
					StringFormat format = new StringFormat();
					// The horizontal part of the content alignment maps Left, Center and Right to
					// Near, Center and Far.
					switch(TextAlign)
					{
						case ContentAlignment.MiddleLeft:
						case ContentAlignment.BottomLeft:
						case ContentAlignment.TopLeft:
							format.Alignment=StringAlignment.Near;
							break;
						case ContentAlignment.MiddleRight:
						case ContentAlignment.BottomRight:
						case ContentAlignment.TopRight:
							format.Alignment=StringAlignment.Far;
							break;
						case ContentAlignment.MiddleCenter:
						case ContentAlignment.BottomCenter:
						case ContentAlignment.TopCenter:
							format.Alignment=StringAlignment.Center;
							break;
						default:
							break;
					}
					// The vertical part maps Top, Middle and Bottom to Near, Center and Far for
					// the line alignment.
					switch(TextAlign)
					{
						case ContentAlignment.MiddleLeft:
						case ContentAlignment.MiddleRight:
						case ContentAlignment.MiddleCenter:
							format.LineAlignment=StringAlignment.Center;
							break;
						case ContentAlignment.BottomLeft:
						case ContentAlignment.BottomRight:
						case ContentAlignment.BottomCenter:
							format.LineAlignment=StringAlignment.Far;
							break;
						case ContentAlignment.TopLeft:
						case ContentAlignment.TopRight:
						case ContentAlignment.TopCenter:
							format.LineAlignment=StringAlignment.Near;
							break;
						default:
							break;
					}
					// Text is laid out inside the client rectangle shrunk by padding on all sides,
					// so the alignment is relative to the padded area.
					args.Graphics.DrawString(text,font,foreBrush,new Rectangle(ClientRectangle.Left+Padding.Left,ClientRectangle.Top+Padding.Top,ClientRectangle.Width-Padding.Horizontal,ClientRectangle.Height-Padding.Vertical),format);
				}
			}
		}
	}
}
