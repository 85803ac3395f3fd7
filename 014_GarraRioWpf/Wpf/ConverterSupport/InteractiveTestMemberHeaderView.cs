using Velbebex.ViewModels.Viewports.UtilityViewports.InteractiveTest;
using GarraRio.Wpf.Viewports.Headers;
namespace ConverterSupport;

/// <summary>
/// Header for the interactive-test member, titled by its test.
/// </summary>
internal sealed class InteractiveTestMemberHeaderView(InteractiveTestMemberHeaderViewModel viewModel) : MemberHeaderView(viewModel, viewModel.Name, true);
