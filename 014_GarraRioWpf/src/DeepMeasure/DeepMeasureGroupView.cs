using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using Velbebex.MVVM;
using Velbebex.ViewModels.DeepMeasure;
using GarraRio.Wpf.Controls;

namespace GarraRio.Wpf.DeepMeasure
{
	/// <summary>
	/// Interaction logic for DeepMeasureGroupView.xaml
	/// </summary>
	internal sealed class DeepMeasureGroupView : UserControl, IComponentConnector
	{
		private DeepMeasureGroupViewModel _viewModel;

		private bool _tooltipShown;

		internal ThemedImage Image;

		private bool _contentLoaded;

		public DeepMeasureGroupView()
		{
			InitializeComponent();
			base.DataContextChanged += ContainerView_OnDataContextChanged;
		}

		private void OnMouseUp(object sender, MouseButtonEventArgs e)
		{
			if (!_tooltipShown)
			{
				return;
			}
			_viewModel.ShowPanel.Execute(null);
			e.Handled = true;
			_tooltipShown = false;
		}

		private void OnMouseDown(object sender, MouseButtonEventArgs e)
		{
			_tooltipShown = true;
		}

		private void OnMouseLeave(object sender, MouseEventArgs e)
		{
			_tooltipShown = false;
		}

		[GeneratedCode("PresentationBuildTasks", "7.0.11.0")]
		public void InitializeComponent()
		{
			if (!_contentLoaded)
			{
				_contentLoaded = true;
				Uri resourceLocator = new Uri("/GarraRio;component/DeepMeasure/DeepMeasureGroupView.xaml", UriKind.Relative);
				Application.LoadComponent(this, resourceLocator);
			}
		}

		[GeneratedCode("PresentationBuildTasks", "7.0.11.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				((UserControl)target).PreviewMouseLeftButtonUp += OnMouseUp;
				((UserControl)target).PreviewMouseLeftButtonDown += OnMouseDown;
				((UserControl)target).MouseLeave += OnMouseLeave;
				break;
			case 2:
				this.Image = (ThemedImage)target;
				break;
			default:
				_contentLoaded = true;
				break;
			}
		}

		private void ContainerView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (!(e.NewValue is DeepMeasureGroupViewModel deepMeasureGroupViewModel))
			{
				return;
			}
			_viewModel = deepMeasureGroupViewModel;
		}
	}
}
