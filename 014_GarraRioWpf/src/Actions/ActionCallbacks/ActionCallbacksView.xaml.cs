/*
 * Opens a popup below AddActionButton when that button is pressed and closes it when the popup
 * loses activation, when Escape or Enter is pressed, when the parameterless close method is called
 * from XAML, or when the control unloads. The single _popupWindow field guards against a second
 * popup, and the popup gets this view's DataContext. Unlike the item view, it keeps no bindable
 * open flag.
 */
namespace GarraRio.Wpf.Actions.ActionCallbacks
{
	using ConverterSupport;
	using GarraRio.Core.Providers.Commands;
	using GarraRio.Core.Validation;
	using GarraRio.Wpf.Helpers.PopupService;
	using Velbebex.Services.PopupService;
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	/// <summary>
	/// Interaction logic for ActionCallbacksView.xaml
	/// </summary>
	internal sealed partial class ActionCallbacksView :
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
		/// Shared by all instances and resolved once from the default container.
		/// </summary>
		private static readonly IPopupService PopupService = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<IPopupService>();
		#endregion

		#region Static Methods
		#endregion

		#region Properties
		#endregion
		#region Fields
		/// <summary>
		/// Holds the open popup, or null when none is showing.
		/// </summary>
		private PopupWindow? _popupWindow;
		#endregion

		#region Constructors
		public ActionCallbacksView()
		{
			this.InitializeComponent();
			// Passes null sender and args, which OnClosePopupRequest accepts.
			this.Unloaded += (_, _) => this.OnClosePopupRequest(null, null);
		}

		#endregion

		#region Implemented Interfaces

		#endregion

		#region Methods
		/// <summary>
		/// False means no new popup was shown, either because one is already open or because the
		/// service's result is not a PopupWindow.
		/// </summary>
		private bool OnAddPopupRequest()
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
						new PopupPosition(new PopupParent(this.AddActionButton), PopupAlignment.BottomLeft)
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

			// The popup content binds to the same data as this view.
			this._popupWindow.DataContext = this.DataContext;

			this._popupWindow.Deactivated += this.OnClosePopupRequest;
			this._popupWindow.KeyDown += this.OnPopupWindowKeyDown;

			return true;
		}

		/// <summary>
		/// Escape and Enter both close the popup; other keys fall through the switch unchanged.
		/// </summary>
		private void OnPopupWindowKeyDown(object sender, KeyEventArgs e)
		{
			Key key = e.Key;
			switch (key)
			{
				case Key.Escape:
					this.OnClosePopupRequest(sender, e);
					break;
				case Key.Enter:
					this.OnClosePopupRequest(sender, e);
					break;
			}
		}

		/// <summary>
		/// Does nothing when no popup is open, so repeated calls are harmless. Unsubscribing comes
		/// before PopDown, so the window cannot call back in afterwards.
		/// </summary>
		private void OnClosePopupRequest(object? sender, EventArgs? e)
		{
			if (this._popupWindow == null)
			{
				return;
			}

			this._popupWindow.Deactivated -= this.OnClosePopupRequest;
			this._popupWindow.KeyDown -= this.OnPopupWindowKeyDown;

			if (!this._popupWindow.IsClosed)
			{
				ActionCallbacksView.PopupService.PopDown(this._popupWindow);
			}

			this._popupWindow = null;
		}

		// ReSharper disable UnusedMember.Local - Used for binding
		private void OnAddButtonPressed(object sender, MouseButtonEventArgs e)
		{
			// The press is marked handled only when a popup opened, so presses with one already
			// open pass on.
			e.Handled = this.OnAddPopupRequest();
		}

		/// <summary>
		/// A parameterless form for binding, which delegates with null arguments.
		/// </summary>
		private void OnClosePopupRequest()
		{
			this.OnClosePopupRequest(null, null);
		}
		// ReSharper restore UnusedMember.Local
		#endregion
	}
}
