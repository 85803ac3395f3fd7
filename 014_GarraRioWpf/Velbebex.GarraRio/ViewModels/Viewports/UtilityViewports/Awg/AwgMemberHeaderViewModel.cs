using NorleFen.Viewports.Enums;
using Velbebex.ViewModels.Awg;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.Awg
{
    /// <summary>
    /// The header of the arbitrary waveform editor's view.
    /// </summary>
    public sealed partial class AwgMemberHeaderViewModel : UtilityViewportViewModelBase
    {
        public AwgMemberHeaderViewModel(AwgViewModel awg)
            : base(ViewportMemberType.Awg, "Awg", awg)
        {
            Awg = awg;
        }

        public AwgViewModel Awg { get; }
    }
}
