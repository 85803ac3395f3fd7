using Velbebex.ViewModels.Viewports.UtilityViewports.Awg;
using GarraRio.Wpf.Viewports.Headers;

namespace ConverterSupport;

/// <summary>
/// Header for the arbitrary waveform editor's view, titled "Awg" (as ViewportView and GlyphOverlay name it).
/// </summary>
internal sealed class AwgMemberHeaderView(AwgMemberHeaderViewModel viewModel) : MemberHeaderView(viewModel, "Awg", true);
