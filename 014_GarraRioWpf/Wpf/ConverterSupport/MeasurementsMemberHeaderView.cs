using Velbebex.ViewModels.Viewports.UtilityViewports.Measurements;
using GarraRio.Wpf.Viewports.Headers;

namespace ConverterSupport;

/// <summary>
/// Header for the measurements' view, titled "Measurements" (as ViewportView and GlyphOverlay name it).
/// </summary>
internal sealed class MeasurementsMemberHeaderView(MeasurementsMemberHeaderViewModel viewModel) : MemberHeaderView(viewModel, "Measurements", true);
