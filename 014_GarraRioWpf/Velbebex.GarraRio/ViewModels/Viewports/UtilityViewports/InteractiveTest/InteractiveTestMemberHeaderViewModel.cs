using NorleFen.Viewports.Enums;
using Velbebex.Common.Types.SetupWizard;
using Velbebex.ViewModels.InteractiveTest;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.InteractiveTest
{
    /// <summary>
    /// The header of the interactive-test view, over its body (<see cref="InteractiveTestViewModel"/>), titled by
    /// the test.
    /// </summary>
    public sealed partial class InteractiveTestMemberHeaderViewModel : UtilityViewportViewModelBase
    {
        public InteractiveTestMemberHeaderViewModel(InteractiveTestViewModel body)
            : base(ViewportMemberType.InteractiveTest, "RBInteractiveTestView::" + body.Test + "::" + TestItemType.Title, body)
        {
            Test = ShouldDispose(body);
        }

        public InteractiveTestViewModel Test { get; }
    }
}
