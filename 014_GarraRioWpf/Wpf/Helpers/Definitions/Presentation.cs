/*
 * Gathers the fixed sizes the views use, all in device-independent pixels: corner radii, control
 * heights and widths, panel widths, spacings, and the minimum sizes of viewports and text
 * annotations.
 */
using Velbebex.Common.Types.Drawing;

namespace GarraRio.Wpf.Helpers.Definitions
{
    /// <summary>
    /// The layout measurements the views are drawn with, in device-independent pixels; Dimensions
    /// serves them to the XAML.
    /// </summary>
    internal static class Presentation
    {
        internal static class Styles
        {
            public const int CornerRadiusNone = 0;
            public const int CornerRadiusSmall = 2;
            public const int CornerRadiusNormal = 3;
            public const int CornerRadiusLarge = 6;
            /// <summary>
            /// WPF caps each corner radius at half the side, so 100 fully rounds any element up to
            /// 200 units across.
            /// </summary>
            public const int CornerRadiusCircle = 100;
            public const int ControlHeight = 32;
            public const int SplitterThickness = 6;
            public const int EntryFieldWidth = 120;
            public const int SaveLightboxSaveAndUploadPanelWidth = 420;
            public const int SaveScreenMultiStateButtonWidth = 200;
            public const int VehicleDetailsControlWidth = 240;
            public const int VehicleDetailsLabelColumnWidth = 160;
            public const int NoteHeight = 120;
            public const int ChannelLabelsNameLabelWidth = 120;
            public const int ChannelLabelsChannelPresetBoxWidth = 160;
            public const int AutoCompleteListBoxWidth = 200;
            public const int AutoCompleteListBoxPopUpWidth = 240;
            public const int AutoCompleteListBoxPopUpHeight = 300;
            public const int AutoCompleteListBoxTopButtonWidth = 32;
            public const int AutoCompleteListBoxTopButtonHeight = 32;
            public const int AutoCompleteListBoxItemWidth = 200;
            public const int AutoCompleteListBoxChannelLabelsPopupWidth = 280;
            public const int OptionsPanelWidth = 400;
            public const int AvailablePanelWidthNoScroll = 380;
            public const int LabelHeight = 20;
            public const int ChannelLabelsMaxHeight = 400;
            public const int SerialDecodingTableRowHeight = 24;
            public const int BorderWidth = 1;
            public const int OneButtonWidth = 100;
            /// <summary>
            /// 206 equals two 100-wide buttons plus one 6-unit gap.
            /// </summary>
            public const int TwoButtonWidth = 206;
            /// <summary>
            /// 312 equals three 100-wide buttons plus two 6-unit gaps; OneButtonWidth and
            /// TwoOrThreeHorizontalSpacing must change together with these.
            /// </summary>
            public const int ThreeButtonWidth = 312;
            public const int TwoOrThreeHorizontalSpacing = 6;
            public const int PropertiesSheetItemWidth = 300;
            public const int InfoButtonLeftPadding = 6;
            /// <summary>
            /// These two are static readonly, not const, because C# allows const only for built-in
            /// types and strings.
            /// </summary>
            public static readonly Size MinViewportSize = new Size(160, 120);
            public static readonly SizeF MinimumTextAnnotationSize = new SizeF(40, 20);
        }
    }
}
