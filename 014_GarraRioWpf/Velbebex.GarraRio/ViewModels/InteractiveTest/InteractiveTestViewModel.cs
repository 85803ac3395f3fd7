using Velbebex.Common.Types.SetupWizard;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace Velbebex.ViewModels.InteractiveTest
{
    /// <summary>
    /// The test the setup wizard set up, beside the waveform: its summary under its title (the view's header).
    /// The program gives no steps of its own for a test, so the view lists none.
    /// </summary>
    public sealed partial class InteractiveTestViewModel : ViewModelBase
    {
        public InteractiveTestViewModel(TestType test)
        {
            Test = test;
        }

        public TestType Test { get; }

        /// <summary>
        /// The test's summary, "RBInteractiveTestView::&lt;test&gt;::Summary" among the program's texts.
        /// </summary>
        public string Summary => VelbebexIoC.Default.Resolve<Localizer>().GetString("RBInteractiveTestView::" + Test + "::" + TestItemType.Summary);
    }
}
