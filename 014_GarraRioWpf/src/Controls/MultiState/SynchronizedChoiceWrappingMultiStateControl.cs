/*
 * Builds one ChoiceElementButton for each SynchronizedChoiceItemViewModelBase in ItemsSource.
 * GroupEnabled is true only while the control and every item are enabled. RefreshState rebuilds
 * the buttons and, for each item, a handler attached through AttachMethodUp that recomputes
 * GroupEnabled; all these handlers are held in one CompositeDisposable. Unloaded drops the
 * handlers, and the Loaded handler restores them with a non-forced refresh.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using GarraRio.Wpf.Controls.Buttons;
using Velbebex.ViewModels.Base;
using Velbebex.ViewModels;
using System.Reactive.Disposables;
using Velbebex.MVVM.Design;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.Base;

namespace GarraRio.Wpf.Controls.MultiState
{
	internal sealed class SynchronizedChoiceWrappingMultiStateControl : WrappingMultiStateControl
	{
		private readonly CompositeDisposable _subscription = new CompositeDisposable();

		public static readonly DependencyProperty GroupEnabledProperty =
			DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<SynchronizedChoiceWrappingMultiStateControl>(o => o.GroupEnabled),
				typeof(bool),
				typeof(SynchronizedChoiceWrappingMultiStateControl), new PropertyMetadata(false));

		/// <summary>
		/// Snapshot of the items behind the current buttons, used for comparison on the next
		/// refresh.
		/// </summary>
		private List<SynchronizedChoiceItemViewModelBase> _itemsSourceCache;

		/// <summary>
		/// Resolved by type name once per instance. It is null when no such resource exists.
		/// </summary>
		readonly Style _itemButtonStyle =
			(Style) Application.Current.TryFindResource(typeof(ChoiceElementButton).Name);

		public SynchronizedChoiceWrappingMultiStateControl()
		{
			IsEnabledChanged += OnIsEnabledChanged;

			this.Unloaded += (sender, args) =>
			{
				// After unloading, the item subscriptions stay empty until the next Loaded
				// rebuilds them.
				_subscription.Clear();
			};
			this.Loaded += (sender, args) => RefreshState(false);
		}

		public override void RefreshState(bool forced = true)
		{
			List<SynchronizedChoiceItemViewModelBase> previousItems =
				_itemsSourceCache ?? new List<SynchronizedChoiceItemViewModelBase>();
			_itemsSourceCache = new List<SynchronizedChoiceItemViewModelBase>();
			// An ItemsSource that is not an enumerable of these view models leaves the cache
			// empty, so the control ends up with no buttons.
			if (ItemsSource is IEnumerable<SynchronizedChoiceItemViewModelBase> enumerable)
				_itemsSourceCache = enumerable.ToList();
			// A non-forced refresh skips the rebuild when the items have the same Guids in the
			// same order and their subscriptions are still held.
			if (!forced && _subscription.Count == _itemsSourceCache.Count && ItemsListIsEqual(previousItems, _itemsSourceCache))
				return;
			_subscription.Clear();
			ClearItems();
			int index = 0;
			foreach (SynchronizedChoiceItemViewModelBase item in _itemsSourceCache)
			{
				// Buttons after the first row are one unit shorter. For example, with Columns 3
				// and ButtonHeight 30, indices 0 to 2 get 30 and index 3 onward gets 29.
				double heightAdjustment = ((index < Columns) ? 0 : (-1));
				_subscription.Add(
					item.AttachMethodUp(() => item.IsEnabled,
						_ => SetGroupEnabled()));
				double height = ButtonHeight + heightAdjustment;
				// index++ passes the current index to the button and then advances it.
				ChoiceElementButton choiceElementButton = new ChoiceElementButton(index++)
				{
					Height = height,
					Style = _itemButtonStyle,
					DataContext = item
				};
				choiceElementButton.InitializeFromViewModel(item);
				AddChild(choiceElementButton);
			}

			// GroupEnabled is recomputed once after the rebuild so it matches the new item set,
			// including an empty one.
			SetGroupEnabled();
		}

		private bool ItemsListIsEqual(List<SynchronizedChoiceItemViewModelBase> a, List<SynchronizedChoiceItemViewModelBase> b)
		{
			if (a.Count != b.Count)
				return false;

			// Items are compared by Guid only. Replaced view model instances with the same Guids
			// in the same order count as equal and keep the existing buttons.
			return a.Select(x => x.Guid).SequenceEqual(b.Select(x => x.Guid));
		}

		private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			SetGroupEnabled();
		}

		public bool GroupEnabled
		{
			get => (bool)GetValue(GroupEnabledProperty);
			set => SetValue(GroupEnabledProperty, value);
		}

		private void SetGroupEnabled()
		{
			// With no items, All returns true, so GroupEnabled then simply follows IsEnabled.
			GroupEnabled = IsEnabled && (_itemsSourceCache ?? new List<SynchronizedChoiceItemViewModelBase>())
				.All(x => x.IsEnabled);
		}
	}
}
