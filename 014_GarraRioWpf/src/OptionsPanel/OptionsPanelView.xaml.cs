/*
 * Hosts the options panel and closes it when the left mouse button is released in the main window
 * outside the panel's bounds. The view model from DataContext is cached in a field. The click
 * handler runs its Close command unless the click landed on an element whose data context is an
 * AutoCompleteListBox.
 */
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.OptionsPanel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.OptionsPanel
{
    internal sealed partial class OptionsPanelView : UserControl
    {
        #region Fields

        /// <summary>
        /// Resolved by string key from the IoC container once per instance. Only its MainView is
        /// used, in the Loaded handler.
        /// </summary>
        private readonly IViewLocator ViewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("GarraRio.Services.ViewLocation.ViewLocator");

        private OptionsPanelViewModel _panel;

        #endregion

        #region Constructor

        public OptionsPanelView()
        {
            InitializeComponent();

            DataContextChanged += OptionsPanelView_DataContextChanged;
            // The main window is the view locator's once it is built (App sets it after the window's
            // constructor, which makes this view), so the click-outside close is hooked when loaded.
            Loaded += OptionsPanelView_Loaded;
        }

        #endregion

        #region Methods

        private void OptionsPanelView_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching first means a view that is unloaded and loaded again does not attach a
            // second handler to the main window.
            Loaded -= OptionsPanelView_Loaded;
            if (ViewLocator.MainView is Window mainView)
                mainView.MouseLeftButtonUp += OptionsPanelView_MouseLeftButtonUp;
        }

        private void OptionsPanelView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var point = e.GetPosition(this);

            // The position is relative to this view, and the strict comparisons count the edges as
            // outside. With ActualWidth 300, an X of 0 or 300 closes the panel, while an X of 150
            // with Y inside does not.
            if ((point.X < ActualWidth && point.X > 0 && point.Y > 0 && point.Y < ActualHeight) == false)
            {
                var skipClose = false;
                var area = e.OriginalSource as FrameworkElement;
                if (area != null)
                {
                    if (area.DataContext != null)
                    {
                        // This is an exact type match, so a DataContext whose type derives from
                        // AutoCompleteListBox does not prevent the close.
                        if (area.DataContext.GetType() == typeof(Controls.AutoCompleteListBox))
                        {
                            skipClose = true;
                        }
                    }
                }
                if (skipClose == false)
                {
                    var panel = _panel;
                    // With no view model cached yet, there is nothing to close.
                    if (panel == null) return;
                    panel.Close.Execute(null);
                }
            }
        }

        private void OptionsPanelView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This is a direct cast: null clears the field, while a DataContext of any other type
            // throws InvalidCastException.
            _panel = (OptionsPanelViewModel)e.NewValue;
        }

        #endregion
    }
}
