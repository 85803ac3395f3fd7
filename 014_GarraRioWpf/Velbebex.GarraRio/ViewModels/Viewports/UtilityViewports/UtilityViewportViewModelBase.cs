using NorleFen.Viewports.Enums;

namespace Velbebex.ViewModels.Viewports.UtilityViewports
{
    /// <summary>
    /// The header of a utility view: a view there is one of in the program (the waveform navigator, notes,
    /// measurements, the serial decoding table ...), shown by its kind
    /// (<see cref="MainViewportGrid.MainViewportGridViewModel.ShowUtility{T}"/>) and brought forward when asked
    /// for again.
    /// </summary>
    public abstract partial class UtilityViewportViewModelBase : MemberHeaderViewModel
    {
        protected UtilityViewportViewModelBase(ViewportMemberType memberType, string name, object content)
            : base(memberType, name, content)
        {
        }
    }
}
