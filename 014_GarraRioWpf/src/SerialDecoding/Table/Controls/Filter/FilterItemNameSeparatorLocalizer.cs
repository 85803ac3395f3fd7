/*
 * Turns a two-word string into the first word plus the second word localized under the key "ST_"
 * plus that word. It works one way only, as ConvertBack throws.
 */
using Velbebex.MVVM.Resources;
using System;
using System.Windows.Data;
using Velbebex.MVVM.IoC;
namespace GarraRio.Wpf.SerialDecoding.Table.Controls.Filter {
    
    
    internal sealed class FilterItemNameSeparatorLocalizer : IValueConverter {
        
        protected static readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>("localizer");
        
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            var valueString = value as string;
            if ((valueString == null)) {
                return string.Empty;
            };
            string[] valueblock = valueString.Split(new char[] {
                        ' '}
                    );
            // Split keeps empty entries, so "Name  Equals" with two spaces gives three parts and
            // passes through unchanged.
            if ((valueblock.Length != 2)) {
                return valueString;
            };
            // "Name Equals" looks up "ST_Equals". A non-string result becomes null, which Join
            // treats as empty, giving "Name ".
            valueblock[1] = (localizer.GetObject(("ST_" + valueblock[1])) as string);
            return string.Join(" ", valueblock);
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
