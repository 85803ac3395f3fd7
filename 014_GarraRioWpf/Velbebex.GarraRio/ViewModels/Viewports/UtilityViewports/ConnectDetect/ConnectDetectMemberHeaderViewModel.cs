using NorleFen.Viewports.Enums;
using Velbebex.ViewModels.ConnectDetect;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.ConnectDetect
{
    /// <summary>
    /// The header of the connect-detect view, over its body (<see cref="ConnectDetectViewModel"/>).
    /// </summary>
    public sealed partial class ConnectDetectMemberHeaderViewModel : UtilityViewportViewModelBase
    {
        public ConnectDetectMemberHeaderViewModel(ConnectDetectViewModel body)
            : base(ViewportMemberType.ConnectDetect, "RS_SetupConnectL2", body)
        {
            ConnectDetect = ShouldDispose(body);
        }

        public ConnectDetectViewModel ConnectDetect { get; }
    }
}
