using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace GarraRio.Wpf.Settings
{
	internal sealed class SettingsStartUpSettingsView : UserControl, IComponentConnector
	{
		private bool _contentLoaded;

		public SettingsStartUpSettingsView()
		{
			InitializeComponent();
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
			Uri resourceLocator = new("/GarraRio;component/Settings/SettingsStartUpSettingsView.xaml", UriKind.Relative);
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
			_contentLoaded = true;
		}
	}
}
