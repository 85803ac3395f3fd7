/*
 * Holds a WPF user control that only loads its XAML layout, plus a one-way value converter that
 * turns a wave shape enum value into a resource key string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Velbebex.GarraRio.Reactive.Awg.Enumerated;

namespace GarraRio.Wpf.Awg.OptionsPanel.Standard
{
    // ReSharper disable once UnusedMember.Global
    internal sealed partial class AwgWaveShapeItemView : global::System.Windows.Controls.UserControl
    {
        public AwgWaveShapeItemView()
        {
            this.InitializeComponent();
        }
    }

    internal sealed class WaveShapeToIconResourceIdConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if(value is AwgWaveShapeType awgWaveShapeType)
            {
                // The key is the fixed prefix followed by the enum's ToString text, so each shape
                // needs a resource stored under exactly that name.
                return string.Format("PathGeometry-{0}",awgWaveShapeType);
            }

            // Any other input, including null, passes through unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
