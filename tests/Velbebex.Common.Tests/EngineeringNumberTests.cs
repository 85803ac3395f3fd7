/*
 * Formats values with a unit and a number of decimals through EngineeringNumber and checks the
 * scaled text under the invariant culture.
 */
using System.Globalization;
using System.Threading;
using Xunit;

namespace Velbebex.Common.Tests
{
    public class EngineeringNumberTests
    {
        /// <summary>
        /// 0.0052 Ω is scaled by 1000 to 5.20 with the m prefix, and 0.05 V becomes 50 mV. At no
        /// decimals 0.9997 V is shown as 1 V, not as 1000 mV. The last case builds a unit of its
        /// own.
        /// </summary>
        public static readonly TheoryData<float, EngineeringUnit, int, string> Cases = new TheoryData<float, EngineeringUnit, int, string>
        {
            { 0.0052f, EngineeringUnit.Ohms, 2, "5.20 m\u03A9" },
            { 0.05f, EngineeringUnit.Volts, 0, "50 mV" },
            { 12.6f, EngineeringUnit.Volts, 2, "12.60 V" },
            { 0.9997f, EngineeringUnit.Volts, 0, "1 V" },
            { 80f, new EngineeringUnit("%", "%", false), 1, "80.0 %" },
        };

        [Theory]
        [MemberData(nameof(Cases))]
        public void NumbersAreScaledToAPrefixAndShownWithTheGivenDecimals(float value, EngineeringUnit unit, int decimals, string expected)
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // The invariant culture makes '.' the decimal point. The finally restores the thread's
            // culture so that later tests are unaffected.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.Equal(expected, new EngineeringNumber(value, unit).ToString(decimals));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
