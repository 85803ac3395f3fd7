using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.MainWindow;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// An area's entry among the options panel's groups (masks, maths channels, reference waveforms, deep
    /// measure): clicking it shows the area's panel, as pressing the area's tool does.
    /// </summary>
    public abstract partial class PanelGroupViewModelBase : ViewModelBase
    {
        protected PanelGroupViewModelBase()
        {
            ShowPanel = new RelayCommand(() =>
                VelbebexIoC.Default.Resolve<MainWindowViewModel>().ToolsPanel.Tools.Single(tool => tool.Key == ToolKey).PressButton.Execute(null));
        }

        /// <summary>Presses the area's tool, which opens the area's panel in the main window's options panel.</summary>
        public ICommand ShowPanel { get; }

        /// <summary>The key of the area's tool (<see cref="MoreTools.MoreToolsViewModelBase.Key"/>).</summary>
        protected abstract string ToolKey { get; }

        /// <summary>The key of the group's title among the program's strings.</summary>
        public abstract string TitleResourceId { get; }

        /// <summary>The group's title, as the group's view shows it.</summary>
        public string Title => Velbebex.MVVM.Resources.Localizer.Text(TitleResourceId);
    }
}
