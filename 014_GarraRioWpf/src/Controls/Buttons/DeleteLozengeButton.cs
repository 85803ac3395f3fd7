/*
 * A lozenge-style up/down image button preset with the delete-trace icon, its image made square
 * from the shared lozenge image height.
 */
using Velbebex.Services.Definitions;

namespace GarraRio.Wpf.Controls.Buttons
{
    /// <summary>
    /// Custom button for deleting traces
    /// </summary>
    internal sealed class DeleteLozengeButton : UpDownImageButton
    {
        public DeleteLozengeButton()
        {
            IconResourceId = "GarraRio.7.1.1;component/Assets/Images/Policies/delete_trace.png";
            ImageHeight = Sizes.ButtonLozengeStyle.Image.HeightOrDiameter;
            ImageWidth = Sizes.ButtonLozengeStyle.Image.HeightOrDiameter;
        }
    }
}
