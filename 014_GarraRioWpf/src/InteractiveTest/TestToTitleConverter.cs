/*
 * Maps a bound test type to a title resource key of the form bundle::test::title, with the test
 * type's enum name in the middle.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Common.Types.SetupWizard;
using Velbebex.Resources;
using NorleFen.Resources;

namespace GarraRio.Wpf.InteractiveTest
{
    /// <summary>
    /// Test to title converter.
    /// </summary>
    internal sealed class TestToTitleConverter
        : IValueConverter
    {
        #region Methods

        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // Input that is not a TestType, including null, yields an empty string, so no key is
            // built.
            if (!(value is TestType val))
            {
                return string.Empty;
            }

            var ctxStr = Enum.GetName(typeof(ResourceBundles), ResourceBundles.RBInteractiveTestView);
            // For a numeric TestType with no named member, GetName returns null and the middle
            // segment comes out empty, giving bundle::::title.
            var testTypeStr = Enum.GetName(typeof(TestType), val);
            var titleStr = Enum.GetName(typeof(TestItemType), TestItemType.Title);
            return $"{ctxStr}::{testTypeStr}::{titleStr}";
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion Methods
    }
}
