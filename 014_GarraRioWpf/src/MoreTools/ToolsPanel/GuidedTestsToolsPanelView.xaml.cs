/*
 * Code-behind for the guided-tests tools-panel item. It caches the view model each time
 * DataContext changes and forwards a preview mouse-up to that view model's PressButton command.
 * The button's label key and enabled state are set once in the constructor.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.Services.Helpers;
using Velbebex.ViewModels.MoreTools;
using Velbebex.ViewModels.MoreTools.ToolsPanel;
using GarraRio.Wpf.Controls.ToolsPanel;


namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    /// <summary>
    /// Interaction logic for GuidedTestsToolsPanelView
    /// </summary>
    internal sealed partial class GuidedTestsToolsPanelView : ToolsPanelPresenterItem
    {
        /// <summary>
        /// Holds the latest DataContext, or null if the DataContext is not a
        /// GuidedTestsToolsPanelViewModel.
        /// </summary>
        private GuidedTestsToolsPanelViewModel _viewModel;

        public GuidedTestsToolsPanelView()
        {
            InitializeComponent();
            GuidedTestsButton.LabelResourceId = "RS_Guided_Tests_Title";
            // The subscription is made in the constructor so that every later DataContext
            // assignment refreshes _viewModel.
            DataContextChanged += OnDataContextChanged;
            // This value is read only once, so later changes to ToolboxEnabled are not picked up
            // here.
            GuidedTestsButton.IsEnabled = GuidedTestsFeatureHelper.ToolboxEnabled;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The as-cast yields null for a missing DataContext or one of another type, and the
            // click handler then does nothing.
            _viewModel = e.NewValue as GuidedTestsToolsPanelViewModel;
        }

        private void OnButtonPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // This guards against mouse-ups that arrive before a matching view model has been set.
            if (_viewModel == null)
            {
                return;
            }

            // The command is run with a null parameter.
            _viewModel.PressButton.Execute(null);
        }
    }
}
