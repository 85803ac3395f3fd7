/*
 * Picks one of several named styles for this control from the DeviceInstanceState bound to State.
 * The constructor loads the XAML, stores this instance's Resources in the static StyleDictionary
 * and styles the control for its current State. Later State changes reach the same ApplyStyle
 * through the property-changed callback. Because StyleDictionary is static, every instance looks
 * styles up in the resources of the most recently constructed instance.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Velbebex.MVVM.Extensions;
using Velbebex.GarraRio.Reactive.Enums;

namespace GarraRio.Wpf.Controls
{
    /// <summary>
    /// Interaction logic for SpinningControl.xaml
    /// </summary>
    internal sealed partial class SpinningControl
    {
        public static ResourceDictionary StyleDictionary;

         #region Properties

        /// <summary>
        /// The default is None, so a control whose State is never set gets the stand-by style.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<SpinningControl>(control => control.State), 
            typeof(DeviceInstanceState), 
            typeof(SpinningControl), 
            new PropertyMetadata(DeviceInstanceState.None, StatePropertyChangedCallback));

        #endregion Properties

        #region Bindable Properties

        public DeviceInstanceState State
        {
            get => (DeviceInstanceState)GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }

        #endregion Bindable Properties

        public SpinningControl()
        {
            InitializeComponent();
            // This must run before ApplyStyle below, because ApplyStyle reads its styles from this
            // shared dictionary.
            StyleDictionary = Resources;
            // WPF raises no change callback for a property's default value, so the style for the
            // initial State (None, giving StandByStatusStyle) has to be applied here.
            ApplyStyle(this, State);
        }

        /// <summary>
        /// Specify the property changed event handler for the state property. 
        /// It will apply coresponding change while bind value of the 'State' property changes.
        /// </summary>
        private static void StatePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // This reads the value now stored on the object, which is the same value as the
            // event's new value.
            var state = (DeviceInstanceState)d.GetValue(e.Property);

            // Objects that are not Controls are ignored, since only a Control has a Style to set.
            if (d is Control control) ApplyStyle(control, state);
        }

        /// <summary>
        /// Apply the style to the control by the specified state.
        /// </summary>
        private static void ApplyStyle(Control _instance, DeviceInstanceState _state)
        {
            // For example, Running, Sampling and Acquisition all map to CaptureStatusStyle. Any
            // state not listed takes the default branch, and the control keeps its current style.
            switch (_state)
            {
                default:
                    return;
                case DeviceInstanceState.Closed:
                case DeviceInstanceState.Powered:
                    _instance.Style = StyleDictionary["OffStatusStyle"] as Style;
                    break;
                case DeviceInstanceState.Opened:
                    _instance.Style = StyleDictionary["NotCaptureStatusStyle"] as Style;
                    break;
                case DeviceInstanceState.Running:
                case DeviceInstanceState.Sampling:
                case DeviceInstanceState.Acquisition:
                    _instance.Style = StyleDictionary["CaptureStatusStyle"] as Style;
                    break;
                case DeviceInstanceState.Queued:
                    _instance.Style = StyleDictionary["WrongConfigurationStatusStyle"] as Style;
                    break;
                case DeviceInstanceState.Error:
                case DeviceInstanceState.Cancelled:
                    _instance.Style = StyleDictionary["ProblemStatusStyle"] as Style;
                    break;
                // These states break without assigning, so whatever style the previous state set
                // stays in place.
                case DeviceInstanceState.Progressing:
                case DeviceInstanceState.Waiting:
                case DeviceInstanceState.Configuration:
                    break;
                case DeviceInstanceState.Idle:
                case DeviceInstanceState.Paused:
                case DeviceInstanceState.Stopped:
                case DeviceInstanceState.None:
                    _instance.Style = StyleDictionary["StandByStatusStyle"] as Style;
                    break;
            }
        }
    }
}
