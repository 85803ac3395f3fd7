namespace Velbebex.Services.Definitions
{
    /// <summary>
    /// The program's font sizes, in device-independent pixels.
    /// </summary>
    public static class Fonts
    {
        public const double ExtraSmall = 10;
        public const double Small = 11;
        public const double Medium = 12;
        public const double Large = 14;
        public const double Calculator = 16;
        public const double MeasurementsLarge = 20;
        public const double MeasurementsLargeMinSize = 14;
        public const double AutoCompleteListBox = 12;
    }

    /// <summary>
    /// The sizes of the up/down button groups.
    /// </summary>
    public static class UpDownGroupDimensions
    {
        public const int NormalHeight = 32;
        public const int SmallHeight = 24;
        public const int NormalWidth = 96;
        public const int NormalInternalWidth = 64;
        public const int SmallImageHeightAndWidth = 9;
        public const int SmallLabelHeight = 16;
    }

    /// <summary>
    /// Fixed lengths that the buttons are laid out with.
    /// </summary>
    public static class Dimensions
    {
        public const double Three = 3;
        public const double Nine = 9;
        public const double TwentyEight = 28;
        public const double FortyThree = 43;
        public const double SeventyFive = 75;
        public const double EightySix = 86;
        public const double SplitterThickness = 6;
        public const double TenStoplightedTextBoxKeypadWidth = 75;
    }

    /// <summary>
    /// The sizes of the button styles.
    /// </summary>
    public static class Sizes
    {
        /// <summary>
        /// The small round button on a measurement lozenge.
        /// </summary>
        public static class ButtonLozengeStyle
        {
            public static class Image
            {
                public const double HeightOrDiameter = 12;
            }
        }
    }
}

namespace Velbebex.Services.Definitions.Buttons
{
    /// <summary>
    /// The layout of the buttons that show an image above a label.
    /// </summary>
    public static class ImageAndIconButtons
    {
        public const double ImageWidth = 32;
        public const double ImageHeight = 32;
        public const double LabelWidth = 72;
        public const double LabelHeight = 28;
        public const double GapBetweenElementsInButton = 3;
    }
}
