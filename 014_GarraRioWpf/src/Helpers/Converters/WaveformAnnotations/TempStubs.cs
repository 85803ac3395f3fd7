#pragma warning disable // Exclude warnings in this file
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Localizer = Velbebex.MVVM.Resources.Localizer;
using LocalizerExtensions = Velbebex.MVVM.Resources.LocalizerExtensions;
using VelbebexIoC = Velbebex.MVVM.IoC.VelbebexIoC;
using OnPixelBitmap = GarraRio.Wpf.Controls.OnPixelBitmap;
using System.Windows.Markup;
using EngineeringNumber = Velbebex.Common.Types.Engineering.EngineeringNumber;
using EngineeringNumberExtension = Velbebex.Helpers.Extensions.Engineering.EngineeringNumberExtension;
using ConverterSupport;
namespace GarraRio.Wpf.Helpers.Converters.WaveformAnnotations {
    sealed class ResizeHandlesVisibilityConverter : IMultiValueConverter {
        public object Convert(object[] values, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            if (values == null || values.Length == 0) {
                throw new System.ArgumentException(StringVault.GetString(58110));
            }

            return (IsVisible(values) ? Visibility.Visible : Visibility.Hidden);
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture) {
            throw new System.NotSupportedException();
        }

        private static bool IsVisible(System.Collections.Generic.IReadOnlyList<object> values) {
            var inverseBoolean = false;
            double percentPlotted = 0;

            if ((values.Count == 3) && values[1] is double && values[0] is bool) {
                inverseBoolean = !(bool)values[0];
                percentPlotted = (double)values[1];
            }

            return !(percentPlotted < 0.25 && inverseBoolean);
        }
    }
}
namespace GarraRio.Wpf.Helpers.Converters.MeasurementGrid {
    sealed class LockedStateToIconResourceIdConverter : IValueConverter {
        public object Convert(object value, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            return ((value is bool && (bool)value == true) ? StringVault.GetString(57897) : StringVault.GetString(58050));
        }

        public object ConvertBack(object value, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            throw new System.NotSupportedException();
        }
    }
    sealed class LockVisibilityConverter : IValueConverter {
        public object Convert(object value, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            return (value != null ? Visibility.Visible : Visibility.Hidden);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            throw new System.NotSupportedException();
        }
    }
    sealed class RulerLabelConverter : IValueConverter {
        private readonly Localizer _localizer;

        public RulerLabelConverter() {
            _localizer = VelbebexIoC.Default.Resolve<Localizer>(StringVault.GetString(57970));
        }
        public RulerLabelConverter(Localizer localizer) {
            _localizer = localizer;
        }

        public object Convert(object value, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            return (value != null ? string.Empty : LocalizerExtensions.GetString(_localizer, StringVault.GetString(57966)));
        }

        public object ConvertBack(object value, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            throw new System.NotSupportedException();
        }
    }
}
namespace GarraRio.Wpf.Helpers.Converters.Actions {
    sealed class ActionCallbackToImageResourceIdConverter : IValueConverter {
        public object Convert(object value, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            string actionCallbackName = value as string;

            return actionCallbackName != null
                ? StringVault.GetString(57948) + actionCallbackName + StringVault.GetString(57790)
                : string.Empty;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            throw new System.NotSupportedException();
        }
    }
    sealed class ActionCallbackToLabelResourceIdConverter : IValueConverter {
        public object Convert(object value, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            string callback = value as string;
            if (callback == null) {
                return string.Empty;
            }

            var defaultValue = StringVault.GetString(57767);
            var parameterText = parameter as string;
            if (parameterText != null) {
                defaultValue = parameterText;
            }

            return StringVault.GetString(57769) + callback + StringVault.GetString(57818) + defaultValue;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            throw new System.NotSupportedException();
        }
    }
    sealed class ActionCallbackToSmallImageResourceIdConverter : IValueConverter {
        public object Convert(object value, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            string actionCallbackName = value as string;

            return actionCallbackName != null
                ? StringVault.GetString(57806) + actionCallbackName + StringVault.GetString(57640)
                : string.Empty;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            throw new System.NotSupportedException();
        }
    }
    sealed class ActionEventToImageResourceIdConverter : IValueConverter {
        public object Convert(object value, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            string actionCallbackName = value as string;
            return actionCallbackName != null
                ? StringVault.GetString(57682) + actionCallbackName + StringVault.GetString(57679)
                : string.Empty;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            throw new System.NotSupportedException();
        }
    }
    sealed class ActionEventToLabelResourceIdConverter : IValueConverter {
        public object Convert(object value, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            string actionCallbackName = value as string;

            return actionCallbackName != null
                ? StringVault.GetString(57524) + actionCallbackName + StringVault.GetString(57475)
                : string.Empty;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            throw new System.NotSupportedException();
        }
    }
}
namespace GarraRio.Wpf.Graph {
    sealed class FrequencyLabelConverter : IValueConverter {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            string frequencyText;

            EngineeringNumber frequency = value as EngineeringNumber;
            if (frequency != null) {
                frequencyText = EngineeringNumberExtension.ToResourceString(frequency);
            } else {
                frequencyText = StringVault.GetString(57816);
            }

            return frequencyText;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new System.InvalidOperationException();
        }
    }
}
namespace GarraRio.Wpf.Graph {
    sealed class FrequencyRulerMeasurementView : UserControl, System.Windows.Markup.IComponentConnector {
        internal TextBox FrequencyValue;
        internal TextBox RpmValue;
        private bool _contentLoaded;
        public FrequencyRulerMeasurementView() {
            InitializeComponent();
        }

        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "7.0.11.0")]
        public void InitializeComponent() {
            System.Uri resourceLocater;
            if (_contentLoaded) 
                return;
            _contentLoaded = true;
            resourceLocater = 
               new System.Uri(StringVault.GetString(57616), System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "7.0.11.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            if (connectionId == 1) {
                FrequencyValue = ((TextBox)(target));
                return;
            }
            if (connectionId == 4) {
                RpmValue = ((TextBox)(target));
                return;
            }
            this._contentLoaded = true;
        }
    }
}
namespace ConverterSupport {
    sealed class PixelBitmapWrapper {
        private readonly OnPixelBitmap _bitmap;
        public PixelBitmapWrapper(OnPixelBitmap bitmap) { _bitmap = bitmap; }
        public void SetSource(WriteableBitmap source) => _bitmap.Source = source;
        public UIElement Element => _bitmap;
        public double ActualWidth => _bitmap.ActualWidth;
        public double ActualHeight => _bitmap.ActualHeight;
    }
}
#pragma warning restore
