using Velbebex.Services.Themes;
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Measurements {
    /// <summary>
    /// Value converters that combines a value bound to <see cref="System.Windows.UIElement.IsMouseOver" />
    /// and a value bound to the enabled state of a selectable control,
    /// into a value that can be used to set a <see cref="ThemedIconState" /> on a themed icon.
    /// </summary>
    internal sealed class IsSelectedAndIsMouseOverToThemedImageStateConverter : IMultiValueConverter {
        #region IMultiValueConverter Members

        /// <summary>
        /// Converts the source values into a value of a target type.
        /// </summary>
        /// <param name="values">The array of binding values whose length and item order corresponds to the
        /// <see cref="System.Windows.Data.MultiBinding.Bindings" /> property values. </param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.-or- A
        /// <see cref="System.Windows.DependencyProperty.UnsetValue" />, in which case the binding engine uses
        /// the <see cref="System.Windows.Data.BindingBase.FallbackValue" />.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            // A binding that supplies fewer than two values cannot report the enabled state, so
            // the icon falls back to Normal rather than indexing past the array.
            if (values.Length < 2) {
                return ThemedIconState.Normal;
            }
            // The first value is the mouse-over flag and the second the enabled state; swapping
            // the binding order in XAML would swap their meaning.
            bool isMouseOver = this.ConvertBooleanObjectToBoolean(values[0]);
            // Disabled wins over mouse-over, so a disabled control never shows the highlighted
            // icon even while hovered.
            if (!this.ConvertBooleanObjectToBoolean(values[1])) {
                return ThemedIconState.Disabled;
            }

            return isMouseOver ? ThemedIconState.Highlighted : ThemedIconState.Normal;
        }

        /// <summary>
        /// Null, DependencyProperty.UnsetValue or any non-bool value counts as false, so an
        /// unresolved enabled binding yields Disabled.
        /// </summary>
        private bool ConvertBooleanObjectToBoolean(object value) {
            return value is bool ? (bool)value : false;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetTypes">The array of types to convert to.
        /// The array length indicates the number and types of values that are suggested for the method to return.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// An array of values that have been converted from the target value back to the source values.
        /// </returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            // The icon state is display-only; nothing maps it back to the source flags.
            throw new NotSupportedException();
        }

        #endregion
    }
}
