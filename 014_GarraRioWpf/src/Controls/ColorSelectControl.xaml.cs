/*
 * A WPF grid that lets the user pick a colour from two preset palettes or from a Windows Forms
 * colour dialog, shown in a popup anchored below the control. Colour must be bound two-way; once
 * that binding resolves, the control finds the matching view-model property by reflection and
 * recomputes IsCustomSelected. Opening the popup snapshots Colour into savedColour. Enter, a
 * palette click or an OK custom choice commits the snapshot, Escape restores it, and deactivation
 * just closes the popup without restoring.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using ConverterSupport;
using Velbebex.MVVM.Base;
using Velbebex.Services.Helpers;
using Velbebex.Services.PopupService;
using GarraRio.Wpf.Controls.Buttons;
using Color = Velbebex.Common.Types.Drawing.Color;
using PopupWindow = GarraRio.Wpf.Helpers.PopupService.PopupWindow;

namespace GarraRio.Wpf.Controls
{
    /// <summary>
    /// Interaction logic for ColorSelectControl.xaml
    /// </summary>
    internal sealed partial class ColorSelectControl : Grid
    {
        #region Fields

        public static readonly DependencyProperty ColourProperty;
        public static readonly DependencyProperty IsCustomSelectedProperty;

        /// <summary>
        /// Resolved once in the static constructor and shared by every instance.
        /// </summary>
        private static readonly IPopupService popupService;

        /// <summary>
        /// Filled once per instance; UpdateIsCustomSelected compares Colour against these two
        /// lists.
        /// </summary>
        private readonly ObservableCollection<Color> localColorButtons;
        private readonly ObservableCollection<Color> localChannelColorButtons;
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        /// <summary>
        /// Set only in OnDataContextChanged; null whenever DataContext is not a ViewModelBase.
        /// </summary>
        private ViewModelBase viewModel;
        private string sourcePropertyName;
        /// <summary>
        /// Resolved in OnLoaded from the binding's source path; stays null if the view model has no
        /// property of that name with type Color.
        /// </summary>
        private PropertyInfo sourceProperty;
        /// <summary>
        /// Non-null while a popup is open, which is what stops ShowPopup from opening a second one.
        /// </summary>
        private PopupWindow popupWindow;
        /// <summary>
        /// Colour when the popup opened, or the last accepted choice; CancelSelection writes it
        /// back.
        /// </summary>
        private Color savedColour;
        /// <summary>
        /// Created on the first custom click and reused afterwards, so it keeps its state between
        /// openings.
        /// </summary>
        private System.Windows.Forms.ColorDialog colorDialog;

        #endregion // Fields

        #region Constructors

        static ColorSelectControl()
        {
            popupService = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<IPopupService>(StringVault.GetString(55482));

            // The name comes from the lambda, so the registered name always matches the Colour
            // wrapper below.
            ColourProperty = DependencyProperty.Register(
                Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<ColorSelectControl>(x => x.Colour),
                typeof(Color),
                typeof(ColorSelectControl));

            IsCustomSelectedProperty = DependencyProperty.Register(
                Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<ColorSelectControl>(x => x.IsCustomSelected),
                typeof(bool),
                typeof(ColorSelectControl),
                new PropertyMetadata(false));
        }

        public ColorSelectControl()
        {
            InitializeComponent();

            localColorButtons = new ObservableCollection<Color>(ColorsHelper.CreateColorButtons());
            localChannelColorButtons = new ObservableCollection<Color>(ColorsHelper.CreateChannelColorButtons());

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            DataContextChanged += OnDataContextChanged;
        }

        #endregion // Constructors

        #region Properties

        public Color Colour
        {
            get { return (Color)GetValue(ColourProperty); }
            set { SetValue(ColourProperty, value); }
        }

        public bool IsCustomSelected
        {
            get { return (bool)GetValue(IsCustomSelectedProperty); }
            set { SetValue(IsCustomSelectedProperty, value); }
        }

        public ObservableCollection<Color> LocalColorButtons
        {
            get { return localColorButtons; }
        }

        public ObservableCollection<Color> LocalChannelColorButtons
        {
            get { return localChannelColorButtons; }
        }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Returns false when a popup is already open or the service did not return a PopupWindow.
        /// </summary>
        public bool OpenPopup()
        {
            return ShowPopup();
        }

        private bool ShowPopup()
        {
            if (popupWindow != null)
            {
                return false;
            }

            // Shows ColourGrid with its top-left corner at this control's bottom-left; the as-cast
            // gives null if the service returns some other window type.
            popupWindow = popupService.ShowPopupWindow(ColourGrid, new DependencyPropertyPopupSettings
            {
                HasTitleBar = false,
                CanPopOut = false,
                ShowInitiallyAsPoppedOut = true,
                Positions = new List<IPopupPosition>
                {
                    new PopupPosition(new PopupParent(this), 0)
                    {
                        ParentRelation = PopupRelation.BottomLeft,
                        ChildRelation = PopupRelation.TopLeft
                    }
                }
            }) as PopupWindow;

            if (popupWindow == null)
            {
                return false;
            }

            // The snapshot is taken before any palette click can change Colour, so Escape can
            // revert. The DataContext is copied so bindings inside the popup resolve against the
            // same view model.
            savedColour = Colour;
            popupWindow.DataContext = DataContext;
            popupWindow.Deactivated += ClosePopup;
            popupWindow.KeyDown += OnPopupKeyDown;
            return true;
        }

        /// <summary>
        /// Used both as the Deactivated handler and called directly. Handlers are removed first, so
        /// a later deactivation cannot re-enter. PopDown is skipped for an already closed window,
        /// and clearing the field lets ShowPopup open again.
        /// </summary>
        private void ClosePopup(object sender, EventArgs e)
        {
            if (popupWindow == null)
            {
                return;
            }

            popupWindow.Deactivated -= ClosePopup;
            popupWindow.KeyDown -= OnPopupKeyDown;
            if (!popupWindow.IsClosed)
            {
                popupService.PopDown(popupWindow);
            }

            popupWindow = null;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a change from one ViewModelBase to another re-initialises here; the first
            // assignment is only stored and is picked up by the Loaded event.
            var newViewModel = e.NewValue as ViewModelBase;
            if (viewModel != null && newViewModel != null)
            {
                disposables.Dispose();
                viewModel = newViewModel;
                // Re-resolves sourceProperty against the new view model; savedColour is then read
                // straight from that view model instead of from Colour.
                OnLoaded(null, null);
                savedColour = sourceProperty == null ? Color.Empty : (Color)sourceProperty.GetValue(viewModel);
                UpdateIsCustomSelected();
                return;
            }

            viewModel = newViewModel;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (viewModel == null || viewModel.IsDisposed)
            {
                return;
            }

            var binding = BindingOperations.GetBinding(this, ColourProperty);
            // The control requires a TwoWay binding on Colour, because selections must flow back
            // to the view model; anything else throws.
            if (binding == null || binding.Mode != BindingMode.TwoWay)
            {
                throw new ArgumentException(StringVault.GetString(55729));
            }

            var expression = BindingOperations.GetBindingExpression(this, ColourProperty);
            if (expression == null || expression.ResolvedSource == null)
            {
                // The binding source may not be resolved yet; the method retries at ContextIdle
                // priority until it resolves or the view model is gone or disposed.
                Dispatcher?.InvokeAsync(() => OnLoaded(sender, e), DispatcherPriority.ContextIdle);
                return;
            }

            sourcePropertyName = expression.ResolvedSourcePropertyName;
            sourceProperty = viewModel.GetType().GetProperty(sourcePropertyName, typeof(Color));
            UpdateIsCustomSelected();
        }

        private void UpdateIsCustomSelected()
        {
            // For example, a Colour equal to any entry in either palette gives false; a colour
            // found in neither gives true.
            IsCustomSelected = !LocalColorButtons.Any(c => c.Equals(Colour))
                && !LocalChannelColorButtons.Any(c => c.Equals(Colour));
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (viewModel != null)
            {
                ClosePopup(sender, e);
                // Clear disposes the contained items but leaves the collection usable for later
                // additions.
                disposables?.Clear();
            }
        }

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled only when a popup actually opened keeps the click from
            // reaching other handlers; while a popup is open, the click passes through.
            e.Handled = ShowPopup();
        }

        private void CustomButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (colorDialog == null)
            {
                colorDialog = new System.Windows.Forms.ColorDialog { FullOpen = true };
            }

            // Seeds the dialog's custom-colour slot with the current colour, converted to the OLE
            // colour integer the dialog uses.
            colorDialog.CustomColors = new[]
            {
                System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(Colour.ToArgb()))
            };

            // The modal dialog would deactivate the popup and close it, so the handler is detached
            // while the dialog is shown. After an OK, AcceptSelection has already cleared
            // popupWindow, so the finally block reattaches only when the popup is still open.
            popupWindow.Deactivated -= ClosePopup;
            try
            {
                if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var selectedColor = colorDialog.Color;
                    // Round-trips through the ARGB integer, so alpha comes from the dialog's
                    // colour.
                    var colour = Color.FromArgb(selectedColor.ToArgb());
                    Colour = colour;
                    UpdateIsCustomSelected();
                    AcceptSelection(sender, e);
                }
            }
            finally
            {
                if (popupWindow != null)
                {
                    popupWindow.Deactivated += ClosePopup;
                }
            }
        }

        private void OnPopupKeyDown(object sender, KeyEventArgs e)
        {
            // Enter commits and Escape reverts; other keys are ignored.
            var key = e.Key;
            if (key == Key.Enter)
            {
                AcceptSelection(sender, e);
                return;
            }

            if (key == Key.Escape)
            {
                CancelSelection(sender, e);
            }
        }

        private void OnColourClick(object sender, RoutedEventArgs e)
        {
            // Palette buttons carry their Color in Tag; a sender that is not a SelectedButton, or
            // that has no Tag, is ignored.
            var button = sender as SelectedButton;
            if (button == null || button.Tag == null)
            {
                return;
            }

            var colour = (Color)button.Tag;
            Colour = colour;
            // A palette colour is by definition not custom, so the flag is set directly without
            // rescanning the lists.
            IsCustomSelected = false;
            AcceptSelection(sender, e);
        }

        private void CancelSelection(object sender, RoutedEventArgs e)
        {
            // Through the required two-way binding, the restored value also flows back to the view
            // model.
            Colour = savedColour;
            ClosePopup(sender, e);
        }

        private void AcceptSelection(object sender, RoutedEventArgs e)
        {
            // The accepted colour becomes the baseline for any later cancel.
            savedColour = Colour;
            ClosePopup(sender, e);
        }

        #endregion // Methods
    }
}
