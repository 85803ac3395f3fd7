using System;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// A favourite tool's button in the favourites toolbar: pressing it opens the tool.
    /// </summary>
    public abstract partial class ToolbarItemViewModelBase : ViewModelBase
    {
        protected ToolbarItemViewModelBase(MoreToolsViewModelBase tool)
        {
            Tool = tool;
        }

        public MoreToolsViewModelBase Tool { get; }

        public ICommand PressButton => Tool.PressButton;
    }

    /// <summary>
    /// The More Tools button of the toolbar tray: opens the More Tools panel.
    /// </summary>
    public sealed partial class MoreToolsToolbarViewModel : ViewModelBase
    {
        public MoreToolsToolbarViewModel(Action showPanel)
        {
            ShowPanel = new RelayCommand(showPanel);
        }

        public ICommand ShowPanel { get; }
    }
}
