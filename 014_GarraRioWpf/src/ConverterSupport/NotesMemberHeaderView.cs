/*
 * Header for a notes member, passing the base header the label "Note" and true.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.Notes;
using GarraRio.Wpf.Viewports.Headers;

namespace ConverterSupport;

internal sealed class NotesMemberHeaderView(NotesMemberHeaderViewModel viewModel) : MemberHeaderView(viewModel, "Note", true);
