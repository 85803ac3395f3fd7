/*
 * Holds one text block for the conflict dialog: its text, whether it is drawn bold, and its pixel
 * gap above.
 */
namespace NoiseVibrationHarshness.Gui.NVHDatabase
{
    public class ResolutionDialogTextItem
    {
        public ResolutionDialogTextItem(string text, bool bold, int gapAbove)
        {
            Text = text;
            Bold = bold;
            GapAbove = gapAbove;
        }

        public string Text { get; set; }
        public bool Bold { get; set; }
        public int GapAbove { get; set; }
    }
}
