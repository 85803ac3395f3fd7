/*
 * Turns four boolean flags into a ThemedIconState for an icon's CurrentState, and ConvertBack is
 * not supported. Fewer than four values, or any value that is not a bool, gives the state from
 * IntLookup.GetInt(0).
 */
using Velbebex.Services.Themes;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ConverterSupport {
    internal sealed class MultiStateButtonIconStateConverter : IMultiValueConverter {
        public object Convert(
            object[] values,
            Type targetType,
            object parameter,
            CultureInfo culture ) {
            if( values.Length < 4 ) {
                return (ThemedIconState) IntLookup.GetInt( 0 );
            }

            // A source that has not resolved yet delivers a non-bool value, which falls back to
            // the default state here.
            if( !( values[0] is bool isActive )
                || !( values[1] is bool firstState )
                || !( values[2] is bool secondState )
                || !( values[3] is bool thirdState ) ) {
                return (ThemedIconState) IntLookup.GetInt( 0 );
            }

            // A false first flag overrides everything else; for example, false, true, true, true
            // gives the state for 5.
            if( !isActive ) {
                return (ThemedIconState) IntLookup.GetInt( 5 );
            }

            // The remaining flags are checked in the order index 2, index 3, index 1. For example,
            // true, true, true, false gives the state for 3, and true with three false flags gives
            // the default state for 0.
            if( secondState ) {
                return (ThemedIconState) IntLookup.GetInt( 3 );
            }

            if( thirdState ) {
                return (ThemedIconState) IntLookup.GetInt( 17 );
            }

            if( firstState ) {
                return (ThemedIconState) IntLookup.GetInt( 11 );
            }

            return (ThemedIconState) IntLookup.GetInt( 0 );
        }

        public object[] ConvertBack(
            object value,
            Type[] targetTypes,
            object parameter,
            CultureInfo culture ) {
            throw new NotSupportedException();
        }
    }
}
