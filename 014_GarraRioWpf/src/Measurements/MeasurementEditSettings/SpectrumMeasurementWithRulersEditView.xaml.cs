using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using GarraRio.Wpf.Controls.MultiState;

namespace GarraRio.Wpf.Measurements.MeasurementEditSettings
{
	internal sealed class SpectrumMeasurementWithRulersEditView : MeasurementEditViewBase, IComponentConnector
	{
		internal SynchronizedChoiceWrappingMultiStateControl ViewportMultiStateControl;

		private bool _contentLoaded;

		public SpectrumMeasurementWithRulersEditView()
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
			Uri resourceLocator = new Uri("/GarraRio;component/Measurements/MeasurementEditSettings/SpectrumMeasurementWithRulersEditView.xaml", UriKind.Relative);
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
			if (connectionId == 1)
			{
				ViewportMultiStateControl = (SynchronizedChoiceWrappingMultiStateControl)target;
			}
			else
			{
				_contentLoaded = true;
			}
		}
	}
}
