/*
 * Writes an IntervalD with ToString and parses it back under a comma-decimal culture, checking
 * that the bounds survive, then restores the caller's culture.
 */
using System.Globalization;
using System.Threading;
using BrivaVik.Ranges;
using Xunit;

namespace BrivaVik.Tests
{
	/// <summary> Ranges and intervals: text form. </summary>
	public class RangeTests
	{
		[Fact]
		public void Interval_ToStringParsedBack_UnderACommaDecimalCulture_GivesTheSameBounds()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			try
			{
				// de-DE uses a comma as its decimal separator.
				Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");

				var back = new IntervalD(new IntervalD('[', 1.5, 3.25, ']').ToString());

				Assert.Equal(new[] { 1.5, 3.25 }, new[] { back.Low, back.High });
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}
	}
}
