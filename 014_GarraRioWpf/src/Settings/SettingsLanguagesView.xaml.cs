using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Velbebex.ViewModels.Settings;

namespace GarraRio.Wpf.Settings
{
	internal sealed class SettingsLanguagesView : ListView, IComponentConnector
	{
		private SettingsLanguageViewModel _viewModel;

		internal SettingsLanguagesView LanguageListBox;

		private bool _contentLoaded;

		public SettingsLanguagesView()
		{
			InitializeComponent();
			DataContextChanged += OnDataContextChanged;
		}

		private void OnLanguageListBoxPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// If, e.OriginalSource is UIElement element.
			if (e.OriginalSource is not UIElement element)
			{
				return;
			}

			// Find the ListBoxItem that the UIElement under the mouse cursor is contained within.
			if (ContainerFromElement(LanguageListBox, element) is not ListBoxItem { Content: string } item)
			{
				return;
			}

			// If the ListBoxItem is not already selected, we should manually make it so.
			if (!item.IsSelected)
			{
				LanguageListBox.SelectedItem = item.Content;
				_viewModel.CurrentLanguage = (string)item.Content;
			}

			item.Focus();
		}

		private void OnLanguageListBoxPreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			if (e.Handled)
			{
				return;
			}

			e.Handled = true;

			// Clone the event and set the source to this ListBox.
			MouseWheelEventArgs args = new(e.MouseDevice, e.Timestamp, e.Delta)
			{
				RoutedEvent = MouseWheelEvent,
				Source = sender
			};

			// Raise the event via the parent, and let this unhandled event propogate up the visual tree.
			if (VisualTreeHelper.GetParent(this) is not UIElement parent)
			{
				return;
			}
			parent.RaiseEvent(args);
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
			Uri resourceLocator = new("/GarraRio;component/Settings/SettingsLanguagesView.xaml", UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[GeneratedCode("PresentationBuildTasks", "7.0.11.0")]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			if (connectionId == 1)
			{
				LanguageListBox = (SettingsLanguagesView)target;
				LanguageListBox.PreviewMouseDown += OnLanguageListBoxPreviewMouseDown;
				LanguageListBox.PreviewMouseWheel += OnLanguageListBoxPreviewMouseWheel;
				return;
			}
			_contentLoaded = true;
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			_viewModel = e.NewValue as SettingsLanguageViewModel;
			if (_viewModel == null)
			{
				return;
			}

			LanguageListBox.ItemsSource = _viewModel.LanguageList;
			LanguageListBox.SelectedItem = _viewModel.CurrentLanguage;
			LanguageListBox.SelectedIndex = _viewModel.LanguageList.IndexOf(_viewModel.CurrentLanguage);
		}
	}
}
