using Velbebex.ViewModels.Viewports.UtilityViewports.Masks;
using GarraRio.Wpf.Viewports.Headers;

namespace ConverterSupport;

/// <summary>
/// Header for the masks' view, titled "Masks" (as ViewportView and GlyphOverlay name it).
/// </summary>
internal sealed class MasksMemberHeaderView(MasksMemberHeaderViewModel viewModel) : MemberHeaderView(viewModel, "Masks", true);
