using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.ViewModels.MoreTools;
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using Velbebex.ViewModels.MoreTools.ToolsPanel;
using Velbebex.ViewModels.OptionsPanel;
using Xunit;

namespace Velbebex.GarraRio.Tests.MainWindow
{
    public class MoreToolsTests
    {
        [Fact]
        public void TheMoreToolsPanel_GroupsEveryTool_AndATool_OpensItsPanel_OrIsPublishedForTheAreaThatOwnsIt()
        {
            using (var main = new MainWindowUnderTest())
            {
                var pressed = new List<MoreToolsViewModelBase>();
                main.Events.GetEvent<MoreToolsViewModelBase>().Subscribe(pressed.Add);

                main.ViewModel.ToolbarTray.MoreTools.ShowPanel.Execute(null);
                var panel = Assert.IsType<MoreToolsOptionsPanelViewModel>(main.ViewModel.OptionsPanel.Panel);
                var grouped = panel.Groups.SelectMany(g => g.Tools).ToList();
                Assert.Equal(main.ViewModel.ToolsPanel.Tools.OrderBy(t => t.Key), grouped.OrderBy(t => t.Key));

                grouped.OfType<RulersToolsPanelViewModel>().Single().PressButton.Execute(null);
                Assert.IsType<RulersOptionsPanelViewModel>(main.ViewModel.OptionsPanel.Panel);
                Assert.True(panel.IsDisposed);

                var about = main.ViewModel.ToolsPanel.Tools.OfType<AboutToolsPanelViewModel>().Single();
                about.PressButton.Execute(null);
                Assert.IsType<RulersOptionsPanelViewModel>(main.ViewModel.OptionsPanel.Panel);
                Assert.IsType<Velbebex.ViewModels.Dialogs.AboutBoxViewModel>(main.ViewModel.LightboxContent);
                Assert.Equal(new MoreToolsViewModelBase[] { grouped.OfType<RulersToolsPanelViewModel>().Single(), about }, pressed);

                // The tools panel's first entry opens the More Tools panel too.
                main.ViewModel.ToolsPanel.MoreToolsToolsPanelViewModel.PressButton.Execute(null);
                Assert.IsType<MoreToolsOptionsPanelViewModel>(main.ViewModel.OptionsPanel.Panel);
            }
        }
    }
}
