using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace GarraRio.Wpf.VehicleDetails
{
	internal sealed class BatteryVoltageView : UserControl, IComponentConnector
	{
		private bool _contentLoaded;

		public BatteryVoltageView()
		{
			InitializeComponent();
		}

		[GeneratedCode("PresentationBuildTasks", "7.0.11.0")]
		public void InitializeComponent()
		{
			if (!_contentLoaded)
			{
				_contentLoaded = true;
				Uri resourceLocator = new Uri("/GarraRio;component/VehicleDetails/BatteryVoltageView.xaml", UriKind.Relative);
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
			_contentLoaded = true;
		}
	}
}
