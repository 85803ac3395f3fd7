using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using GarraRio.Wpf.Controls.Buttons;

namespace GarraRio.Wpf.DigitalChannels
{
	internal sealed class CreateDigitalGroupView : System.Windows.Controls.UserControl, IComponentConnector
	{
		internal ThemedToolTipButton CreateDigitalGroupToolTipButton;

		private bool _contentLoaded;

		public CreateDigitalGroupView()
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
			Uri resourceLocator = new Uri("/GarraRio;component/DigitalChannels/CreateDigitalGroupView.xaml", UriKind.Relative);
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
				CreateDigitalGroupToolTipButton = (ThemedToolTipButton)target;
			}
			else
			{
				_contentLoaded = true;
			}
		}
	}
	internal sealed class DigitalGroupView : System.Windows.Controls.UserControl, IComponentConnector
	{
		internal Controls.ThemedImage Image;

		private bool _contentLoaded;

		public DigitalGroupView()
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
			Uri resourceLocator = new Uri("/GarraRio;component/DigitalChannels/DigitalGroupView.xaml", UriKind.Relative);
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
				Image = (Controls.ThemedImage)target;
			}
			else
			{
				_contentLoaded = true;
			}
		}
	}
	internal sealed partial class DigitalPortGroupView : System.Windows.Controls.UserControl, IComponentConnector
	{
		internal Controls.UpDownGroup DigitalPortUpDownGroup;

		private bool _contentLoaded;

		public DigitalPortGroupView()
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
			Uri resourceLocator = new Uri("/GarraRio;component/DigitalChannels/DigitalPortGroupView.xaml", UriKind.Relative);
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
				DigitalPortUpDownGroup = (Controls.UpDownGroup)target;
				break;
			case 2:
				((System.Windows.Controls.UserControl)target).MouseLeftButtonUp += OnControlMouseDown;
				break;
			default:
				_contentLoaded = true;
				break;
			}
		}
	}
}
