using Velbebex.ViewModels.ConnectDetect;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.ConnectDetect
{
    /// <summary>
    /// The header of the connect-detect viewport, over its body (<see cref="ConnectDetectViewModel"/>).
    /// </summary>
    public sealed partial class ConnectDetectMemberHeaderViewModel
    {
        public ConnectDetectMemberHeaderViewModel(ConnectDetectViewModel body)
        {
            Body = body;
        }

        public ConnectDetectViewModel Body { get; }
    }
}
