using Velbebex.ViewModels.Viewports.UtilityViewports.ConnectDetect;
using GarraRio.Wpf.Viewports.Headers;
namespace ConverterSupport;

/// <summary>
/// Header for the connect-detect member, titled as the connect-detect tool.
/// </summary>
internal sealed class ConnectDetectMemberHeaderView(ConnectDetectMemberHeaderViewModel viewModel) : MemberHeaderView(viewModel, "RS_SetupConnectL2", true);
