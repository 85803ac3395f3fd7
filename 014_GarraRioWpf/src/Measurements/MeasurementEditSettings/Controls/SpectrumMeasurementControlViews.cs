using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using GarraRio.Wpf.Controls;

namespace GarraRio.Wpf.Measurements.MeasurementEditSettings.Controls
{
	internal sealed class SpectrumHarmonicNoiseFloorView : System.Windows.Controls.UserControl, IComponentConnector
	{
		internal CalculatorTextBox Calculator;

		private bool _contentLoaded;

		public SpectrumHarmonicNoiseFloorView()
		{
			InitializeComponent();
		}

		[GeneratedCode("PresentationBuildTasks", "7.0.11.0")]
		public void InitializeComponent()
		{
			if (_contentLoaded)
			{
				return;
			}
			_contentLoaded = true;
			Uri resourceLocator = new Uri("/GarraRio;component/Measurements/MeasurementEditSettings/Controls/SpectrumHarmonicNoiseFloorView.xaml", UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}

		[GeneratedCode("PresentationBuildTasks", "7.0.11.0")]
		internal Delegate CreateDelegate(Type delegateType, string handler)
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
				((System.Windows.Controls.UserControl)target).MouseLeftButtonDown += Control_MouseLeftButtonDown;
				break;
			case 2:
				Calculator = (CalculatorTextBox)target;
				break;
			default:
				_contentLoaded = true;
				break;
			}
		}

		private void Control_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			e.Handled = Calculator.ShowPopup();
		}
	}
	internal sealed class SpectrumHarmonicSearchRangeView : System.Windows.Controls.UserControl, IComponentConnector
	{
		internal CalculatorTextBox Calculator;

		private bool _contentLoaded;

		public SpectrumHarmonicSearchRangeView()
		{
			InitializeComponent();
		}

		[GeneratedCode("PresentationBuildTasks", "7.0.11.0")]
		public void InitializeComponent()
		{
			if (_contentLoaded)
			{
				return;
			}
			_contentLoaded = true;
			Uri resourceLocator = new Uri("/GarraRio;component/Measurements/MeasurementEditSettings/Controls/SpectrumHarmonicSearchRangeView.xaml", UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}

		[GeneratedCode("PresentationBuildTasks", "7.0.11.0")]
		internal Delegate CreateDelegate(Type delegateType, string handler)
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
				((System.Windows.Controls.UserControl)target).MouseLeftButtonDown += Control_MouseLeftButtonDown;
				break;
			case 2:
				Calculator = (CalculatorTextBox)target;
				break;
			default:
				_contentLoaded = true;
				break;
			}
		}

		private void Control_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			e.Handled = Calculator.ShowPopup();
		}
	}
	internal sealed class SpectrumHighestHarmonicView : System.Windows.Controls.UserControl, IComponentConnector
	{
		internal UpDownGroup HighestHarmonicUpDownControl;

		internal CalculatorTextBox Calculator;

		private bool _contentLoaded;

		public SpectrumHighestHarmonicView()
		{
			InitializeComponent();
		}

		[GeneratedCode("PresentationBuildTasks", "7.0.11.0")]
		public void InitializeComponent()
		{
			if (_contentLoaded)
			{
				return;
			}
			_contentLoaded = true;
			Uri resourceLocator = new Uri("/GarraRio;component/Measurements/MeasurementEditSettings/Controls/SpectrumHighestHarmonicView.xaml", UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}

		[GeneratedCode("PresentationBuildTasks", "7.0.11.0")]
		internal Delegate CreateDelegate(Type delegateType, string handler)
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
				HighestHarmonicUpDownControl = (UpDownGroup)target;
				break;
			case 2:
				((System.Windows.Controls.UserControl)target).MouseLeftButtonDown += Control_MouseLeftButtonDown;
				break;
			case 3:
				Calculator = (CalculatorTextBox)target;
				break;
			default:
				_contentLoaded = true;
				break;
			}
		}

		private void Control_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			e.Handled = Calculator.ShowPopup();
		}
	}
	internal sealed class SpectrumPeakSpanView : System.Windows.Controls.UserControl, IComponentConnector
	{
		internal CalculatorTextBox Calculator;

		private bool _contentLoaded;

		public SpectrumPeakSpanView()
		{
			InitializeComponent();
		}

		[GeneratedCode("PresentationBuildTasks", "7.0.11.0")]
		public void InitializeComponent()
		{
			if (_contentLoaded)
			{
				return;
			}
			_contentLoaded = true;
			Uri resourceLocator = new Uri("/GarraRio;component/Measurements/MeasurementEditSettings/Controls/SpectrumPeakSpanView.xaml", UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}

		[GeneratedCode("PresentationBuildTasks", "7.0.11.0")]
		internal Delegate CreateDelegate(Type delegateType, string handler)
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
				((System.Windows.Controls.UserControl)target).MouseLeftButtonDown += Control_MouseLeftButtonDown;
				break;
			case 2:
				Calculator = (CalculatorTextBox)target;
				break;
			default:
				_contentLoaded = true;
				break;
			}
		}

		private void Control_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			e.Handled = Calculator.ShowPopup();
		}
	}
}
