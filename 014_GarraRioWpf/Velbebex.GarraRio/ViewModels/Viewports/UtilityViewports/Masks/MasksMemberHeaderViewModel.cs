using NorleFen.Viewports.Enums;
using Velbebex.ViewModels.Masks;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.Masks
{
    /// <summary>
    /// The header of the masks' view: the mask editor.
    /// </summary>
    public sealed partial class MasksMemberHeaderViewModel : UtilityViewportViewModelBase
    {
        public MasksMemberHeaderViewModel(MasksViewModel masks)
            : base(ViewportMemberType.Masks, "Masks", masks)
        {
            Masks = masks;
        }

        public MasksViewModel Masks { get; }
    }
}
