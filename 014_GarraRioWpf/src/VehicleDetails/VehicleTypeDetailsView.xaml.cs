/*
 * Code-behind for a view exposing one bindable flag, IsValidationRequired, which defaults to
 * false.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace GarraRio.Wpf.VehicleDetails
{
    /// <summary>
    /// Interaction logic for VehicleTypeDetailsView.xaml
    /// </summary>
    internal sealed partial class VehicleTypeDetailsView
    {
        /// <summary>
        /// Registered under the name IsValidationRequired, matching the CLR wrapper, so bindings
        /// use that name rather than the field name.
        /// </summary>
        public static readonly DependencyProperty ValidationProperty =
            DependencyProperty.Register("IsValidationRequired", typeof(bool), typeof(VehicleTypeDetailsView), new PropertyMetadata(default(bool)));

        public bool IsValidationRequired
        {
            get => (bool) GetValue(ValidationProperty);
            set => SetValue(ValidationProperty, value);
        }

        public VehicleTypeDetailsView()
        {
            this.InitializeComponent();
            // Sets a local value equal to the default; in WPF a local value outranks style
            // setters.
            this.SetValue(ValidationProperty, false);
        }
    }
}
