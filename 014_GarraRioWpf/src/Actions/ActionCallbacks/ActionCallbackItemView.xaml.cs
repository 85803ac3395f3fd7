/*
 * Shows a popup for a single callback item, anchored below CallbackButton, when that button is
 * pressed, and closes it again when the popup loses activation, when Escape or Enter is pressed in
 * it, or when this control unloads. The one _popupWindow field holds the open popup and keeps a
 * second one from opening. The PopupOpen property mirrors whether a popup is showing, so the XAML
 * can bind to it. The popup gets this control's DataContext.
 */
namespace GarraRio.Wpf.Actions.ActionCallbacks
{
	using ConverterSupport;
	using GarraRio.Core.Validation;
	using GarraRio.Wpf.Controls.Buttons;
	using GarraRio.Wpf.Helpers.PopupService;
	using Velbebex.MVVM.Extensions;
	using Velbebex.Services.PopupService;
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	/// <summary/>
	internal sealed partial class ActionCallbackItemView :
		#region Base Types
		UserControl
		#endregion
		#region Interfaces
		#endregion
	{
		#region Explicitly Implemented Members
		#endregion

		#region Static Properties
		#endregion
		#region Static Fields
		/// <summary>
		/// Resolved once from the default container and shared by every instance of this view.
		/// </summary>
		private static readonly IPopupService PopupService = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<IPopupService>();

		/// <summary>
		/// The registered name comes from the PopupOpen property expression, so the two stay in
		/// step if the property is renamed; the default is false.
		/// </summary>
		public static readonly DependencyProperty PopupOpenProperty = DependencyProperty.Register(
			ExpressionExtensions.GetPropertyNameFromTypedExpression<ActionCallbackItemView>(view => view.PopupOpen),
			typeof(bool),
			typeof(ActionCallbackItemView),
			new PropertyMetadata(false));
		#endregion

		#region Static Methods

		#endregion

		#region Properties
		public bool PopupOpen
		{
			get => (bool)this.GetValue(PopupOpenProperty);
			set => this.SetValue(PopupOpenProperty, value);
		}
		#endregion
		#region Fields
		/// <summary>
		/// Non-null only while a popup is showing; OnCallbackPopupRequest checks it to refuse a
		/// second popup.
		/// </summary>
		private PopupWindow? _popupWindow;
		#endregion

		#region Constructors
		public ActionCallbackItemView()
		{
			this.InitializeComponent();
			// Closing on unload keeps the popup window from outliving the control that opened it.
			this.Unloaded += (sender, e) => this.OnClosePopupRequest(sender, e);
		}
		#endregion

		#region Implemented Interfaces
		#endregion

		#region Methods
		/// <summary>
		/// Returns true only when a new PopupWindow was shown; it returns false when one is already
		/// open or when the service's result is not a PopupWindow.
		/// </summary>
		private bool OnCallbackPopupRequest()
		{
			if (this._popupWindow != null)
			{
				return false;
			}

			this._popupWindow = PopupService.ShowPopupWindow(
				this.PopupContent,
				new DependencyPropertyPopupSettings
				{
					HasTitleBar = false,
					CanPopOut = false,
					ShowInitiallyAsPoppedOut = true,
					Positions = new List<IPopupPosition>
					{
						new PopupPosition(new PopupParent(this.CallbackButton), PopupAlignment.BottomLeft)
						{
							ParentRelation = PopupRelation.Fixed,
							ChildRelation = PopupRelation.Relative
						}
					}
				}) as PopupWindow;

			if (this._popupWindow == null)
			{
				return false;
			}

			// The popup content then binds to the same data as this item.
			this._popupWindow.DataContext = this.DataContext;

			// Both handlers are detached again in OnClosePopupRequest, so they never pile up
			// across repeated openings.
			this._popupWindow.Deactivated += this.OnClosePopupRequest;
			this._popupWindow.KeyDown += this.OnPopupWindowKeyDown;

			this.PopupOpen = true;

			return true;
		}

		private void OnPopupWindowKeyDown(object sender, KeyEventArgs e)
		{
			// Any other key is ignored and leaves the popup open.
			if ((e.Key == Key.Escape) || (e.Key == Key.Enter))
			{
				this.OnClosePopupRequest(sender, e);
			}
		}

		/// <summary>
		/// Returns early when nothing is open, so the unload call after a deactivation close does
		/// nothing. Handlers are removed first, so no later event from that window can reach here
		/// again.
		/// </summary>
		private void OnClosePopupRequest(object? sender, EventArgs e)
		{
			if (this._popupWindow == null)
			{
				return;
			}

			this._popupWindow.Deactivated -= this.OnClosePopupRequest;
			this._popupWindow.KeyDown -= this.OnPopupWindowKeyDown;

			// PopDown is skipped for a window that is already closed.
			if (!this._popupWindow.IsClosed)
			{
				ActionCallbackItemView.PopupService.PopDown(this._popupWindow);
			}

			this._popupWindow = null;
			this.PopupOpen = false;
		}

		// ReSharper disable UnusedMember.Local - Used for binding
		private void OnCallbackButtonPressed(object sender, MouseButtonEventArgs e)
		{
			// The press is marked handled only when a popup actually opened.
			e.Handled = this.OnCallbackPopupRequest();
		}
		// ReSharper restore UnusedMember.Local
		#endregion
	}
}
