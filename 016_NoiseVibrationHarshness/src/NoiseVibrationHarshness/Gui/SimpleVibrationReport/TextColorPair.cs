/*
 * Holds a text value paired with a drawing color, each exposed through a plain read/write
 * property.
 */
namespace NoiseVibrationHarshness.Gui.SimpleVibrationReport
{
    public class TextColorPair
    {
        private string _text;
        private System.Drawing.Color _color;
        public string Text
        {
            get => _text;
            set => _text = value;
        }

        public System.Drawing.Color Color
        {
            get => _color;
            set => _color = value;
        }
    }
}
