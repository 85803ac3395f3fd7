using Velbebex.Common.Types.SetupWizard;
using Velbebex.ViewModels.InteractiveTest;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.InteractiveTest
{
    /// <summary>
    /// The header of the interactive-test viewport, over its body (<see cref="InteractiveTestViewModel"/>),
    /// titled by the test.
    /// </summary>
    public sealed partial class InteractiveTestMemberHeaderViewModel
    {
        public InteractiveTestMemberHeaderViewModel(InteractiveTestViewModel body)
        {
            Body = body;
        }

        public InteractiveTestViewModel Body { get; }

        public string TitleResourceId => "RBInteractiveTestView::" + Body.Test + "::" + TestItemType.Title;
    }
}
