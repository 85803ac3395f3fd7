using NorleFen.Viewports.Enums;
using Velbebex.ViewModels.Notes;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.Notes
{
    /// <summary>
    /// The header of the notes' view (its view titles it "Note").
    /// </summary>
    public sealed partial class NotesMemberHeaderViewModel : UtilityViewportViewModelBase
    {
        public NotesMemberHeaderViewModel(NotesViewModel notes)
            : base(ViewportMemberType.Notes, "Notes", notes)
        {
            Notes = notes;
        }

        public NotesViewModel Notes { get; }
    }
}
