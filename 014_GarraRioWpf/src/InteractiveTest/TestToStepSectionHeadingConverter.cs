/*
 * Converts a bound test type into a three-part resource key joined by "::", made of a resource
 * bundle name, an item type name and a section name.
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
    /// Test to step section heading converter.
    /// </summary>
    internal sealed class TestToStepSectionHeadingConverter
        : IValueConverter
    {
        #region Methods

        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // Anything that is not a TestType, null included, gives an empty string instead of a
            // key.
            if (!(value is TestType))
            {
                return string.Empty;
            }

            // All three parts come from fixed enum members, so every TestType value maps to the
            // same key. The input only decides whether a key is produced, and each part is the
            // name Enum.GetName returns for its member.
            var ctxStr = Enum.GetName(typeof(ResourceBundles), ResourceBundles.RBInteractiveTestView);
            var itemTypeStr = Enum.GetName(typeof(TestItemType), TestItemType.Steps);
            var titleStr = Enum.GetName(typeof(StepSectionType), StepSectionType.Heading);
            return $"{ctxStr}::{itemTypeStr}::{titleStr}";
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
