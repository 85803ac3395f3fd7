/*
 * Header for the waveform navigator member, labelled "Navigator", passing true to the base header.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.WaveformNavigator;
using GarraRio.Wpf.Viewports.Headers;
namespace ConverterSupport;

internal sealed class ThumbnailViewerMemberHeaderView(ThumbnailViewerMemberHeaderViewModel viewModel) : MemberHeaderView(viewModel, "Navigator", true);
