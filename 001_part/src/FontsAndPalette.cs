/*
 * Supplies the font and colour defaults the skinned controls draw with. Every font uses one
 * family, chosen once at start-up. Each font factory falls back to the system default font when
 * building the font throws ArgumentException, and only the first such fallback in the whole
 * process is logged.
 */
using System;
using System.Drawing;
using Velbebex.Common.Platform;

namespace Velbebex.Common.Drawing;

public static class Fonts
{
	/// <summary>
	/// Logs at most once per process: after the first call the static flag stays set, so later
	/// fallbacks from any factory are silent.
	/// </summary>
	private static void InvalidFont(string id)
	{
		if (_hasReported)
			return;
		Logger.Log(System.Diagnostics.TraceLevel.Info, "Font fallback to default in " + id);
		_hasReported = true;
	}

	/// <summary>
	/// Read once at type initialisation, so HostOS must already have worked out the platform by
	/// then.
	/// </summary>
	public static readonly string FontFamilyName = HostOS.HostOperatingSystem == HostOS.HostEnviroment.MacOSX ? "Lucida Grande" : System.Drawing.SystemFonts.MessageBoxFont.FontFamily.Name;
	private static bool _hasReported = false;

	public static System.Drawing.Font StandardFont(float emSize)
	{
		try {
			// A new Font is built on every call, so each caller gets its own instance.
			return new System.Drawing.Font(FontFamilyName, emSize);
		} catch (ArgumentException) {
			InvalidFont("Standard(float)");
			return System.Drawing.SystemFonts.DefaultFont;
		}
	}
	public static System.Drawing.Font StandardFont()
	{
		// Every no-argument factory here uses 8.25 points; TitleFont raises the size to 9.5 and
		// makes it bold.
		return StandardFont(8.25f);
	}

	public static System.Drawing.Font CreateStyledFont(System.Drawing.FontStyle style)
	{
		return StandardFont(8.25f, style);
	}

	public static System.Drawing.Font StandardFont(float emSize, System.Drawing.FontStyle style)
	{
		try {
			return new System.Drawing.Font(FontFamilyName, emSize, style);
		} catch (ArgumentException) {
			InvalidFont("Standard(float,style)");
			return System.Drawing.SystemFonts.DefaultFont;
		}
	}

	public static System.Drawing.Font TitleFont()
	{
		return StandardFont(9.5f, System.Drawing.FontStyle.Bold);
	}

	public static System.Drawing.Font CreateMenuFont()
	{
		try {
			return System.Drawing.SystemFonts.MenuFont;
		} catch (ArgumentException) {
			InvalidFont("Menu()");
			return System.Drawing.SystemFonts.DefaultFont;
		}
	}

}

public static class Palette
{
	/// <summary>
	/// These colours are fully opaque: Color.FromArgb with three components sets alpha to 255.
	/// </summary>
	public static readonly Color PanelBackground = Color.FromArgb(0xF7, 0xF5, 0xF1);

	public static readonly Color BorderShade = Color.FromArgb(0xC2, 0xBA, 0xB4);

	public static readonly Color AccentBrown = Color.FromArgb(0x8C, 0x74, 0x64);

	public static readonly Color TextInk = Color.Black;

	public static readonly Color DisabledGray = Color.LightGray;

	public static readonly Color PureWhite = Color.White;

	public static readonly Color HighlightWhite = Color.FromArgb(0xFB, 0xFA, 0xF8);

	public static readonly Color NavyBlue = Color.FromArgb(0x44, 0x58, 0x7C);

}
