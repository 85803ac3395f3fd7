/*
 * Loads skin images from embedded resources, caching each one, and draws them into controls. A
 * button image is a vertical strip of equal-height frames, one per button state.
 * GetButtonStateIndex picks the frame row and DrawImageFrame copies that row, centred, into the
 * target area. DrawNineSlice stretches a bordered image to any size while keeping its corners
 * intact. All loaded images live in one static dictionary for the life of the process, and every
 * caller shares the same instances.
 */
using System;
using System.Collections.Generic;
using SDrawing = System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Reflection;

public static class SkinImages
{
	/// <summary>
	/// Keyed by name, then namespace, then the transparency flag as text. A null value records a
	/// resource that was not found.
	/// </summary>
	private static readonly Dictionary<string, SDrawing.Image> _dicImages = new Dictionary<string, SDrawing.Image>();

	public static SDrawing.Image LoadImage(string name)
	{
		// Uses the fixed "Skinned.Resources" namespace with transparency on.
		return LoadImageFromNamespace(name, "Skinned.Resources");
	}

	public static SDrawing.Image LoadTransparentImage(string name, bool transparent)
	{
		return LoadImageFromResource(name, "Skinned.Resources", transparent);
	}

	public static SDrawing.Image LoadImageFromNamespace(string name, string @namespace)
	{
		return LoadImageFromResource(name, @namespace, true);
	}

	public static SDrawing.Image LoadImageFromResource(string name, string @namespace, bool transparent)
	{
		string key = name + @namespace + transparent.ToString();
		if (!_dicImages.ContainsKey(key)) {
			// The first lookup uses this assembly's controls prefix followed by the given
			// namespace and file name.
			Stream velbebexControlsSkinStream = typeof(SkinImages).Assembly.GetManifestResourceStream("Velbebex.Common.Controls." + @namespace + "." + name);
			if (velbebexControlsSkinStream == null) {
				Assembly entry = Assembly.GetEntryAssembly();
				// The fallback name is built from the namespace of the entry assembly's
				// entry-point type, and it is also looked up in this class's assembly.
				// Null-conditional access skips the fallback when there is no entry assembly or
				// entry point.
				if (entry?.EntryPoint?.DeclaringType != null) {
					string entryNamespace = entry.EntryPoint.DeclaringType.Namespace;
					velbebexControlsSkinStream = typeof(SkinImages).Assembly.GetManifestResourceStream(string.Format("{0}.Resources.{1}", entryNamespace, name));
				}
			}
			if (velbebexControlsSkinStream == null) {
				// Misses are cached too, so later calls for the same key return null straight away
				// without searching again.
				_dicImages.Add(key, null);
			} else {
				SDrawing.Image img = SDrawing.Image.FromStream(velbebexControlsSkinStream);
				// Only Bitmap images get transparency applied. Other image types are cached
				// exactly as loaded.
				if (img is SDrawing.Bitmap) {
					if (transparent) {
						((SDrawing.Bitmap)img).MakeTransparent();
					}
				}
				_dicImages.Add(key, img);
			}
		}

		return _dicImages[key];
	}

	public static int GetButtonStateIndex(PushButtonState state)
	{
		// Returns the frame row for a 5-frame strip: Normal 0, Hot 1, Pressed 2, Disabled 3,
		// Default 4. Any other state falls back to row 0, so a 3-frame strip only works for
		// Normal, Hot and Pressed.
		switch (state) {
			case PushButtonState.Default:
				return 4;
			case PushButtonState.Normal:
				return 0;
			case PushButtonState.Disabled:
				return 3;
			case PushButtonState.Hot:
				return 1;
			case PushButtonState.Pressed:
				return 2;
			default:
				return 0;
		}
	}

	/// <summary>
	/// Assumes that the image has been formatted to be put into a 3x? or 5x? picture box
	/// i.e. Pressed, release, disabled, hover and default
	/// </summary>
	/// <param name="grp">A graphics object from PaintEvent</param>
	/// <param name="maxRegion">The maximum region that can be drawn into</param>
	/// <param name="button">An image matching the requirements of the detail</param>
	/// <param name="section">Index of the segemnt</param>
	/// <param name="total">The total number of segments</param>
	public static void DrawImageFrame(SDrawing.Graphics grp, SDrawing.Rectangle maxRegion,
		SDrawing.Image button, int section, int total)
	{
		// Frame height uses integer division and total must be positive, since zero throws
		// DivideByZeroException. For example, a 40x150 image with total 5 gives frames 30 pixels
		// high, and section 2 starts at source y 60.
		int thirdHeight = button.Height / total;
		int imageY = section * thirdHeight;
		// The frame is centred in the region and drawn at its own size, with no scaling. A 100x50
		// region at (10,20) puts that 40x30 frame at (40,30). An image wider than the region gets
		// a negative offset and is drawn past its left edge.
		int imageX = (maxRegion.Width - button.Width) / 2;
		int imageYY = (maxRegion.Height - thirdHeight) / 2;

		SDrawing.Rectangle dstImagePos = new SDrawing.Rectangle(imageX + maxRegion.X,
			imageYY + maxRegion.Y, button.Width, thirdHeight);
		SDrawing.Rectangle srcImagePos = new SDrawing.Rectangle(0, imageY, button.Width, thirdHeight);
		grp.DrawImage(button, dstImagePos, srcImagePos, SDrawing.GraphicsUnit.Pixel);

	}

	/// <summary>
	/// Allows for a container to be drawn around a given region. Useful for when a form element
	/// is surrounded by random dot patten.
	/// </summary>
	/// <param name="grp">The graphics object</param>
	/// <param name="actualRegion">The actual region of the surface to be drawn into</param>
	/// <param name="sourceRegion">The region within the image that should be copied</param>
	/// <param name="container">Image to be drawn into container</param>
	/// <param name="left">Pixels from the left of the actual region to be kept</param>
	/// <param name="top">Pixels from the top......</param>
	/// <param name="right">right</param>
	/// <param name="bottom">bottom</param>
	public static void DrawNineSlice(SDrawing.Graphics grp, SDrawing.Rectangle actualRegion,
		SDrawing.Rectangle sourceRegion, SDrawing.Image container,
		int left, int top, int right, int bottom)
	{
		SDrawing.Rectangle to;
		SDrawing.Rectangle from;

		// Corners are copied at their exact source size, and each is drawn only when both of its
		// margins are positive.
		if (left > 0 && top > 0) {
			to = new SDrawing.Rectangle(actualRegion.Left, actualRegion.Top, left, top);
			from = new SDrawing.Rectangle(sourceRegion.Left, sourceRegion.Top, left, top);
			grp.DrawImage(container, to, from, SDrawing.GraphicsUnit.Pixel);
		}
		if (top > 0 && right > 0) {
			to = new SDrawing.Rectangle(actualRegion.Right - right, actualRegion.Top, right, top);
			from = new SDrawing.Rectangle(sourceRegion.Right - right, sourceRegion.Top, right, top);
			grp.DrawImage(container, to, from, SDrawing.GraphicsUnit.Pixel);
		}
		if (bottom > 0 && left > 0) {
			to = new SDrawing.Rectangle(actualRegion.Left, actualRegion.Bottom - bottom, left, bottom);
			from = new SDrawing.Rectangle(sourceRegion.Left, sourceRegion.Bottom - bottom, left, bottom);
			grp.DrawImage(container, to, from, SDrawing.GraphicsUnit.Pixel);
		}
		if (bottom > 0 && right > 0) {
			to = new SDrawing.Rectangle(actualRegion.Right - right, actualRegion.Bottom - bottom, right, bottom);
			from = new SDrawing.Rectangle(sourceRegion.Right - right, sourceRegion.Bottom - bottom, right, bottom);
			grp.DrawImage(container, to, from, SDrawing.GraphicsUnit.Pixel);
		}

		// The side edges stretch only vertically, over the height left after the top and bottom
		// margins. For a 200x100 target, a 30x30 source and margins of 10, the left edge maps a
		// 10x10 source area onto 10x80.
		int vOffset = top + bottom;
		if (left > 0) {
			to = new SDrawing.Rectangle(actualRegion.Left, actualRegion.Top + top, left, actualRegion.Height - vOffset);
			from = new SDrawing.Rectangle(sourceRegion.Left, sourceRegion.Top + top, left, sourceRegion.Height - vOffset);
			grp.DrawImage(container, to, from, SDrawing.GraphicsUnit.Pixel);
		}
		if (right > 0) {
			to = new SDrawing.Rectangle(actualRegion.Right - right, actualRegion.Top + top, right, actualRegion.Height - vOffset);
			from = new SDrawing.Rectangle(sourceRegion.Right - right, sourceRegion.Top + top, right, sourceRegion.Height - vOffset);
			grp.DrawImage(container, to, from, SDrawing.GraphicsUnit.Pixel);
		}

		// The top and bottom edges stretch only horizontally, over the width left after the left
		// and right margins.
		int hOffset = left + right;
		if (top > 0) {
			to = new SDrawing.Rectangle(actualRegion.Left + left, actualRegion.Top, actualRegion.Width - hOffset, top);
			from = new SDrawing.Rectangle(sourceRegion.Left + left, sourceRegion.Top, sourceRegion.Width - hOffset, top);
			grp.DrawImage(container, to, from, SDrawing.GraphicsUnit.Pixel);
		}
		if (bottom > 0) {
			to = new SDrawing.Rectangle(actualRegion.Left + left, actualRegion.Bottom - bottom, actualRegion.Width - hOffset, bottom);
			from = new SDrawing.Rectangle(sourceRegion.Left + left, sourceRegion.Bottom - bottom, sourceRegion.Width - hOffset, bottom);
			grp.DrawImage(container, to, from, SDrawing.GraphicsUnit.Pixel);
		}

		// The centre is always drawn and stretches both ways; in the example above it maps 10x10
		// onto 180x80. With all margins at zero, this one call stretches the whole source area
		// over the whole target.
		to = new SDrawing.Rectangle(actualRegion.Left + left, actualRegion.Top+top, actualRegion.Width-hOffset, actualRegion.Height-vOffset);
		from = new SDrawing.Rectangle(sourceRegion.Left + left, sourceRegion.Top + top, sourceRegion.Width - hOffset, sourceRegion.Height - vOffset);
		grp.DrawImage(container, to, from, SDrawing.GraphicsUnit.Pixel);
	}

}
