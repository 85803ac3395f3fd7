/*
 * A skinned label that paints itself and, in word-wrap mode, sets its height to fit its wrapped
 * text at the current width. Changes to text, font or size all recompute the height, and a
 * re-entrancy flag stops the height change from recursing. Extra paint and word-wrap-changed
 * callbacks are kept in delegate fields updated by a lock-free compare-and-swap loop; paint
 * callbacks draw after the label's own background and text. Font and back colour default to the
 * shared Fonts and Palette values.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using Velbebex.Common.Drawing;

namespace Velbebex.Common.Controls.Skinned;

public class Label : System.Windows.Forms.Label, ITextControl, IEnableableControl, IVisibleControl
{
	public Label()
	{
		// The background is filled in OnPaint and OnPaintBackground does nothing, so all drawing
		// happens in one double-buffered pass.
		SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		SetStyle(ControlStyles.StandardDoubleClick, false);
		// Base auto-size stays off, so only AutoSizeHeight changes the size, and only the height.
		AutoSize = false;
		Padding = Margin = Padding.Empty;
		Font = Fonts.StandardFont();
		BackColor = Palette.PanelBackground;
	}

	protected override Padding DefaultMargin {
		get { return Padding.Empty; }
	}

	/// <summary>
	/// Word-wrap mode, on by default: it drives AutoSizeHeight and adds the wrapping flags in
	/// GetTextFlags.
	/// </summary>
	private bool _extendedSizing = true;

	public bool GetWordWrap()
	{
		return _extendedSizing;
	}

	public void SetWordWrap(bool value)
	{
		// Callbacks run only on an actual change. Switching wrap off leaves the height as it was,
		// because AutoSizeHeight then returns at once.
		if (_extendedSizing == value)
			return;

		_extendedSizing = value;

		if (_autoSizeAction != null)
			_autoSizeAction();

		AutoSizeHeight();
	}

	private Action _autoSizeAction;

	public void AddWordWrapChanged(Action act)
	{
		Action original, newValue;
		// Retries until no other thread has replaced the delegate between the read and the swap;
		// Delegate.Combine accepts a null original.
		do {
			original = _autoSizeAction;
			newValue = (Action)Delegate.Combine(original, act);
		} while (original != Interlocked.CompareExchange(ref _autoSizeAction, newValue, original));
	}

	public void RemoveWordWrapChanged(Action act)
	{
		Action original, newValue;
		do {
			original = _autoSizeAction;
			// Removing a handler that was never added leaves the list unchanged.
			newValue = (Action)Delegate.Remove(original, act);
		} while (original != Interlocked.CompareExchange(ref _autoSizeAction, newValue, original));
	}

	bool _resizing = false;

	void AutoSizeHeight()
	{
		if (_resizing || !_extendedSizing)
			return;

		try {
			// Setting Height raises OnSizeChanged, which calls back here; the flag makes that
			// nested call return at once.
			_resizing = true;
			// The int.MaxValue height leaves only the width to limit wrapping. The flags match the
			// ones GetTextFlags adds in wrap mode, so the measured text and the drawn text agree.
			Size sz = new Size(Width, int.MaxValue);
			sz = TextRenderer.MeasureText(Text, Font, sz, TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak);
			Height = sz.Height;
		} finally {
			_resizing = false;
		}
	}

	protected override void OnTextChanged(EventArgs e)
	{
		base.OnTextChanged(e);
		AutoSizeHeight();
	}

	protected override void OnFontChanged(EventArgs e)
	{
		base.OnFontChanged(e);
		AutoSizeHeight();
	}

	protected override void OnSizeChanged(EventArgs e)
	{
		base.OnSizeChanged(e);
		AutoSizeHeight();
	}

	protected override void OnPaintBackground(PaintEventArgs pevent)
	{
	}

	PaintEventHandler _painted;

	public void AddPaintHandler(PaintEventHandler act)
	{
		PaintEventHandler original, newValue;
		do {
			original = _painted;
			newValue = (PaintEventHandler)Delegate.Combine(original, act);
		} while (original != Interlocked.CompareExchange(ref _painted, newValue, original));
	}

	public void RemovePaintHandler(PaintEventHandler act)
	{
		PaintEventHandler original, newValue;
		do {
			original = _painted;
			newValue = (PaintEventHandler)Delegate.Remove(original, act);
		} while (original != Interlocked.CompareExchange(ref _painted, newValue, original));
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		Color BC = BackColor;
		// A disabled label takes its parent's background, or the panel colour when it has no
		// parent.
		if (!Enabled)
			BC = (Parent == null ? Palette.PanelBackground : Parent.BackColor);

		using (System.Drawing.Brush brsh = new System.Drawing.SolidBrush(BC)) {
			e.Graphics.FillRectangle(brsh, DisplayRectangle);
		}
		Color foreC = ForeColor;
		// Each channel is blended toward light grey as c * 0.25 + 192. Black gives 192, and white
		// gives 255.75, truncated to 255, so every result stays in range.
		if (!Enabled)
			foreC = Color.FromArgb((int)(foreC.R * .25d + 0xC0), (int)(foreC.G * .25d + 0xC0), (int)(foreC.B * .25d + 0xC0));

		// The text rectangle is the display rectangle shrunk by the padding on each side.
		Point loc = new Point(DisplayRectangle.Left + Padding.Left, DisplayRectangle.Top + Padding.Top);
		Size size = new Size(DisplayRectangle.Width - Padding.Horizontal, DisplayRectangle.Height - Padding.Vertical);
		Rectangle textRegion = new Rectangle(loc, size);
		TextRenderer.DrawText(e.Graphics, Text, Font, textRegion, foreC, GetTextFlags());

		// Handlers added through AddPaintHandler draw on top of the text with the same Graphics.
		if (_painted != null)
			_painted(this, e);
	}

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public override Font Font {
		get { return base.Font; }
		// Assigning null restores the standard font.
		set { base.Font = value ?? Fonts.StandardFont(); }
	}

	/// <summary>
	/// The designer finds this method and the ShouldSerialize and Reset pairs below by name. It
	/// uses them to decide whether to write a property and how to reset it.
	/// </summary>
	private bool ShouldSerializeFont()
	{
		return (Font != Fonts.StandardFont());
	}

	private void ResetFont()
	{
		Font = Fonts.StandardFont();
	}

	public override Color BackColor {
		get { return base.BackColor; }
		set {
			base.BackColor = value;
		}
	}

	private bool ShouldSerializeBackColor()
	{
		return (BackColor != Palette.PanelBackground);
	}

	private void ResetBackColor()
	{
		BackColor = Palette.PanelBackground;
	}

	[Localizable(true)]
	public override string Text {
		get { return base.Text; }
		set { base.Text = value; }
	}

	private bool ShouldSerializeText()
	{
		// Null or empty text is not written.
		return (!string.IsNullOrEmpty(Text));
	}

	private void ResetText()
	{
		Text = string.Empty;
	}

	private TextFormatFlags GetTextFlags()
	{
		TextFormatFlags flags;
		// Left and Top are the zero flags, so TopLeft and any alignment not listed map to Default.
		switch (TextAlign) {
			case ContentAlignment.MiddleCenter:
				flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
				break;
			case ContentAlignment.MiddleLeft:
				flags = TextFormatFlags.VerticalCenter;
				break;
			case ContentAlignment.MiddleRight:
				flags = TextFormatFlags.Right | TextFormatFlags.VerticalCenter;
				break;
			case ContentAlignment.BottomCenter:
				flags = TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter;
				break;
			case ContentAlignment.BottomLeft:
				flags = TextFormatFlags.Bottom;
				break;
			case ContentAlignment.BottomRight:
				flags = TextFormatFlags.Bottom | TextFormatFlags.Right;
				break;
			case ContentAlignment.TopCenter:
				flags = TextFormatFlags.HorizontalCenter;
				break;
			case ContentAlignment.TopLeft:
				flags = TextFormatFlags.Default;
				break;
			case ContentAlignment.TopRight:
				flags = TextFormatFlags.Right;
				break;
			default:
				flags = TextFormatFlags.Default;
				break;
		}
		// These are the same flags AutoSizeHeight measures with.
		if (_extendedSizing)
			flags |= TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak;

		return flags;
	}

	/// <summary>
	/// The explicit interface members forward to the control's own Enabled and Visible.
	/// </summary>
	bool IEnableableControl.Enabled {
		get { return Enabled; }
		set { Enabled = value; }
	}

	bool IVisibleControl.Visible {
		get { return Visible; }
		set { Visible = value; }
	}

}
