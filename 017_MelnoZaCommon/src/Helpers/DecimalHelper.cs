/*
 * Lets the current culture's group separator stand in for its decimal separator, both for single
 * key presses and for whole strings.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Forms;

using Velbebex;
using Velbebex.Automotive;
using TorleLia;

using drawingAssembly = System.Drawing;

namespace Melnoza.Common.Helpers
{
    public static class DecimalHelper
	{
		public static void ChangeGroupSeparatorToDecimalSeparator(System.Windows.Forms.KeyPressEventArgs e)
		{
			// Only the first character of each separator is used, so under a culture with a comma
			// group separator and a period decimal separator a typed comma becomes a period.
			if (e.KeyChar.Equals(System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator[0]))
			{
					e.KeyChar = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator[0];
            }
		}
		public static string ReplaceGroupSeparatorWithDecimalSeparator(this string str)
		{
			// Every occurrence is replaced; under that culture "1,5" becomes "1.5".
			return str.Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator, System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
		}
	}
}
