#region Namespaces
using System;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;

using Velbebex.ViewModels.ChannelOptions;
using GarraRio.Wpf.Controls;
using GarraRio.Wpf.Helpers.Definitions;
#endregion

namespace GarraRio.Wpf.ChannelOptions
{
	/// <summary>
	/// Interaction logic for ChannelLabelsViewportMemberView.xaml
	/// </summary>
	internal sealed partial class ChannelLabelsViewportMemberView : UserControl
	{
		public ChannelLabelsViewportMemberView()
		{
			this.InitializeComponent();
			// Registered first so that disposing the set also detaches the DataContext handler.
			this._CompositeDisposable.Add(Disposable.Create(
				delegate
				{
					this.DataContextChanged -= this.OnDataContextChanged;
				}));

			this.DataContextChanged += this.OnDataContextChanged;

		}

		private void OnDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue?.GetType() == typeof(ChannelLabelsViewportMemberViewModel))
			{
				// Every time the DataContext Changes need to check for previous ViewModels and delete the registered event handlers.
				// Otherwise it will lead to a crash while modifying the size of channel window 
				ChannelLabelsViewportMemberViewModel NewViewModel = e.NewValue as ChannelLabelsViewportMemberViewModel;

				// Only the resize handler of the previous view model is detached; the set is not
				// disposed, so the DataContext handler stays and later additions remain active.
				if (this._ViewModel != null && NewViewModel != null)
				{
					this.ChannelControl.listView.SizeChanged -= this.OnChannelViewportMemberResized;
				}

				if (NewViewModel == null)
				{
					return;
				}

				this._ViewModel = NewViewModel;

				// Top of position 1 is the lowest requested top the ratio may use.
				this._MinimumChannelTop = this.GetChannelPositionFromPosition(1);

				this.ChannelControl.listView.SizeChanged += this.OnChannelViewportMemberResized;

				this._CompositeDisposable.Add(Disposable.Create(
					delegate
					{
						this.ChannelControl.listView.SizeChanged -= this.OnChannelViewportMemberResized;
					}));

				// Taken once per view model; later changes to ChannelPosition are not picked up
				// until the DataContext changes.
				this._ChannelRequestedTop = this.GetChannelPositionFromPosition(this._ViewModel.ChannelPosition);
			}
		}

		private void OnChannelViewportMemberResized(object sender, SizeChangedEventArgs args)
		{
			this.SetChannelViewPortRatio();
		}

		private void SetChannelViewPortRatio()
		{
			// With no channels there is no upper bound, so the ratio is left unchanged.
			if (this._ViewModel.ChannelsCollection.Count < 1)
			{
				return;
			}

			int MaximumChannelTop = this.GetChannelPositionFromPosition(this._ViewModel.ChannelsCollection.Count);
			double NewRatio;

			// Clamped between the tops of position 1 and of the last channel.
			int ClampedValue = Math.Max(Math.Min(this._ChannelRequestedTop, MaximumChannelTop), this._MinimumChannelTop);

			// Integer pixel top divided by the viewport height, e.g. 93 / 310 = 0.3.
			NewRatio = ClampedValue / this.channelLabelsViewPort.ActualHeight;
			this._ViewModel.RatioChangeRequest.Execute(NewRatio);
		}


		private readonly CompositeDisposable _CompositeDisposable = new CompositeDisposable();

		private void OnUnloaded(
			object sender,
			System.Windows.RoutedEventArgs e)
		{
			if (this._ViewModel != null)
			{
				// Clear disposes the handlers but, unlike Dispose, leaves the set usable for later
				// additions.
				this._CompositeDisposable.Clear();
			}
		}

		private int GetChannelPositionFromPosition(
			int position)
		{
			// Top in pixels: a fixed 31 plus one control height and margin per position, e.g. with
			// height 22 and margin 9, position 2 gives 31 + 2 × 31 = 93.
			return
				31 +
				(position * (_ControlHeight + _MarginBetweenChannels));
		}

		private static readonly int _MarginBetweenChannels = new Margins().NormalMargin;
		private static readonly int _ControlHeight = new Dimensions().ControlHeight;

		private ChannelLabelsViewportMemberViewModel _ViewModel;

		private int _ChannelRequestedTop;
		private int _MinimumChannelTop;
	}
}
