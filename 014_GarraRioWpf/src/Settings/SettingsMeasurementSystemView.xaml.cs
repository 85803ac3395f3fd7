using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using GarraRio.Wpf.Controls.MultiState;

namespace GarraRio.Wpf.Settings
{
	internal sealed class SettingsMeasurementSystemView : UserControl, IComponentConnector
	{
		private static readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>("SettingsMeasurementSystemView");

		internal MultiStateRowItem MeasurementSystemDefault;

		private bool _contentLoaded;

		public SettingsMeasurementSystemView()
		{
			InitializeComponent();
			MeasurementSystemDefault.Content = _localizer.GetString("SetupUnit_Default");
		}

		[GeneratedCode("PresentationBuildTasks", "7.0.11.0")]
		public void InitializeComponent()
		{
			bool contentLoaded = _contentLoaded;
			if (contentLoaded)
			{
				return;
			}
			_contentLoaded = true;
			Uri resourceLocator = new("/GarraRio;component/Settings/SettingsMeasurementSystemView.xaml", UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}

		[GeneratedCode("PresentationBuildTasks", "7.0.11.0")]
		internal Delegate CreateHandler(Type delegateType, string handler)
		{
			return Delegate.CreateDelegate(delegateType, this, handler);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[GeneratedCode("PresentationBuildTasks", "7.0.11.0")]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			if (connectionId == 1)
			{
				MeasurementSystemDefault = (MultiStateRowItem)target;
				return;
			}
			_contentLoaded = true;
		}
	}
}
