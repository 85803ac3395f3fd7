/*
 * Rounds values to a number of significant figures and formats them showing exactly that many
 * figures. Rounding results are compared to 12 decimal places. Formatting runs under the invariant
 * culture, and the thread's culture is restored afterwards.
 */
using System.Globalization;
using System.Threading;
using NorleFen.Formatting;
using Xunit;

namespace Velbebex.Common.Tests
{
    public class NumericFormattingTests
    {
        /// <summary>
        /// 0.0123456 keeps the three figures 1, 2, 3, while 123456 at two figures becomes 120000.
        /// Zero stays zero.
        /// </summary>
        [Theory]
        [InlineData(0.0123456, 3, 0.0123)]
        [InlineData(123456, 2, 120000)]
        [InlineData(-2.55, 2, -2.6)]
        [InlineData(0, 3, 0)]
        public void ValuesAreRoundedToSignificantFigures(double value, int figures, double expected)
        {
            Assert.Equal(expected, NumericFormatting.ValueToSignificantFigures(value, figures), 12);
        }

        /// <summary>
        /// Trailing zeros make up the figures, as in 1.20 and 0.00. At three figures 999.6 rounds
        /// up to 1000 and is shown with four digits and no decimal point.
        /// </summary>
        [Theory]
        [InlineData(1.2, 3, "1.20")]
        [InlineData(999.6, 3, "1000")]
        [InlineData(-0.000456789, 2, "-0.00046")]
        [InlineData(0, 3, "0.00")]
        public void FormattedValuesShowExactlyTheSignificantFigures(double value, int figures, string expected)
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.Equal(expected, NumericFormatting.FormatSignificantFigures(value, figures));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
