using NorleFen.Viewports.Enums;
using Velbebex.ViewModels.WaveformNavigator;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.WaveformNavigator
{
    /// <summary>
    /// The header of the waveform navigator's view (its view titles it "Navigator").
    /// </summary>
    public sealed partial class ThumbnailViewerMemberHeaderViewModel : UtilityViewportViewModelBase
    {
        public ThumbnailViewerMemberHeaderViewModel(ThumbnailViewerViewModel navigator)
            : base(ViewportMemberType.ThumbnailViewer, "Navigator", navigator)
        {
            Navigator = ShouldDispose(navigator);
        }

        public ThumbnailViewerViewModel Navigator { get; }
    }
}
