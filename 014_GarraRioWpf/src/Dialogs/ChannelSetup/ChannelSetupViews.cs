/*
 * ChannelItemView keeps a typed reference to its data context. ChannelSetupView is a dialog window
 * bound to a ChannelSetupViewModel. It closes itself with a true result when the model signals
 * disposing, and dismissing it runs the model's Cancel command.
 */
using ConverterSupport;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Dialogs.ChannelSetup;
using GarraRio.Wpf.Controls;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Dialogs.ChannelSetup
{
	internal sealed partial class ChannelItemView : UserControl
	{
		private ChannelItemViewModel viewModel;

		public ChannelItemView()
		{
			InitializeComponent();
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// The reference becomes null whenever the new data context is not a
			// ChannelItemViewModel.
			viewModel = (e.NewValue as ChannelItemViewModel);
		}
	}
	internal sealed partial class ChannelSetupView : DismissableDialogWindow
	{
		private readonly ChannelSetupViewModel viewModel;

		private readonly CompositeDisposable disposables = new CompositeDisposable();

		private readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(StringVault.GetString(50042));

		private bool isClosing;

		public ChannelSetupView(ChannelSetupViewModel model)
		{
			InitializeComponent();
			viewModel = model;
			DataContext = viewModel;
			this.Unloaded += OnUnloaded;
			// The notification is observed on the main scheduler so the window is closed on the UI
			// thread, whichever thread disposes the model.
			disposables.Add(viewModel.WhenDisposing.ObserveOn(synchronizer.MainScheduler).Subscribe(OnModelDisposing));
			YesButton.Focus();
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			// Clear disposes the subscription, so the unloaded window stops reacting to model
			// disposal.
			disposables.Clear();
		}

		private void CloseDialog()
		{
			// A second disposing notification returns here without setting DialogResult or calling
			// Close again.
			if (isClosing)
			{
				return;
			}
			isClosing = true;
			base.DialogResult = true;
			Close();
		}

		protected override void OnDismiss()
		{
			base.OnDismiss();
			// Dismissal is passed to the model as its Cancel command, with a null parameter.
			viewModel.Cancel.Execute(null);
		}

		private void OnModelDisposing(IDisposable obj)
		{
			CloseDialog();
		}
	}
}
