using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace GarraRio.Wpf.VehicleDetails
{
	internal sealed class ExtendedVehicleDetailsPropertiesView : UserControl, IComponentConnector
	{
		public static readonly DependencyProperty ValidationProperty;

		internal ExtendedVehicleDetailsPropertiesView ExtendedVehicleDetailsPropertiesControl;

		internal Grid VehicleDetailsControl;

		private bool _contentLoaded;

		public bool IsValidationRequired
		{
			get
			{
				return (bool)GetValue(ValidationProperty);
			}
			set
			{
				SetValue(ValidationProperty, value);
			}
		}

		public ExtendedVehicleDetailsPropertiesView()
		{
			InitializeComponent();
			SetValue(ValidationProperty, true);
		}

		[GeneratedCode("PresentationBuildTasks", "7.0.11.0")]
		public void InitializeComponent()
		{
			if (!_contentLoaded)
			{
				_contentLoaded = true;
				Uri resourceLocator = new Uri("/GarraRio;component/VehicleDetails/ExtendedVehicleDetailsPropertiesView.xaml", UriKind.Relative);
				Application.LoadComponent(this, resourceLocator);
			}
		}

		[GeneratedCode("PresentationBuildTasks", "7.0.11.0")]
		internal Delegate CreateHandler(Type delegateType, string handler)
		{
			return Delegate.CreateDelegate(delegateType, this, handler);
		}

		[GeneratedCode("PresentationBuildTasks", "7.0.11.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				ExtendedVehicleDetailsPropertiesControl = (ExtendedVehicleDetailsPropertiesView)target;
				break;
			case 2:
				VehicleDetailsControl = (Grid)target;
				break;
			default:
				_contentLoaded = true;
				break;
			}
		}

		static ExtendedVehicleDetailsPropertiesView()
		{
			ValidationProperty = DependencyProperty.Register("IsValidationRequired", typeof(bool), typeof(ExtendedVehicleDetailsPropertiesView), new PropertyMetadata(true));
		}
	}
}
