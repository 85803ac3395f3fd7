using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace GarraRio.Wpf.VehicleDetails
{
	internal sealed class CommonDetailsView : UserControl, IComponentConnector
	{
		public static readonly DependencyProperty ValidationProperty;

		internal CommonDetailsView CommonDetailsControl;

		internal Grid LeftGrid;

		internal Label Mileage;

		internal Label Hours;

		internal Label TestConditions;

		internal Grid RightGrid;

		internal Label VehicleId;

		internal Label Vrm;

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

		public CommonDetailsView()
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
				Uri resourceLocator = new Uri("/GarraRio;component/VehicleDetails/CommonDetailsView.xaml", UriKind.Relative);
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
				CommonDetailsControl = (CommonDetailsView)target;
				break;
			case 2:
				LeftGrid = (Grid)target;
				break;
			case 3:
				Mileage = (Label)target;
				break;
			case 4:
				Hours = (Label)target;
				break;
			case 5:
				TestConditions = (Label)target;
				break;
			case 6:
				RightGrid = (Grid)target;
				break;
			case 7:
				VehicleId = (Label)target;
				break;
			case 8:
				Vrm = (Label)target;
				break;
			default:
				_contentLoaded = true;
				break;
			}
		}

		static CommonDetailsView()
		{
			ValidationProperty = DependencyProperty.Register("IsValidationRequired", typeof(bool), typeof(CommonDetailsView), new PropertyMetadata(true));
		}
	}
}
