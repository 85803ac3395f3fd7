/*
 * Publishes a fixed set of layout measurements, mostly integer corner radii, heights, widths and
 * spacings plus two size values, as WPF dependency properties on one DependencyObject type. Each
 * value is registered once in the static initializer, with a PropertyMetadata default read from
 * Presentation.Styles, so an instance with nothing set on it reports exactly those defaults. Most
 * entries are read-only registrations: the DependencyPropertyKey stays internal to the assembly
 * and the public identifier is derived from it. The last two are ordinary writable registrations.
 * Instance getters read each value back through GetValue and unbox it to its registered type.
 */
using System.Windows;
using Velbebex.Common.Types.Drawing;
using Size = Velbebex.Common.Types.Drawing.Size;

namespace GarraRio.Wpf.Helpers.Definitions
{
    /// <summary>
    /// Deriving from DependencyObject is what lets an instance store and resolve values for the
    /// properties below. It also ties the instance to the thread whose dispatcher created it, so
    /// the getters must be called from that thread or GetValue throws InvalidOperationException.
    /// </summary>
    internal sealed class Dimensions : DependencyObject
    {
        /// <summary>
        /// RegisterReadOnly returns a key rather than a settable identifier, and only code holding
        /// the key can call SetValue on the property; because the key is internal, that ability
        /// stays inside this assembly. The metadata default must be an int to match the registered
        /// type, or registration throws and the whole type initializer fails with
        /// TypeInitializationException.
        /// </summary>
        internal static readonly DependencyPropertyKey CornerRadiusCircleKey = DependencyProperty.RegisterReadOnly(
            nameof(CornerRadiusCircle),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.CornerRadiusCircle)
        );

        /// <summary>
        /// The public identifier comes from the key, so it can be read and bound against, but
        /// SetValue with it throws for a read-only property. Static field initializers run in
        /// textual order, so this line must stay below its key; placed above it, the key would
        /// still be null here and type initialization would throw NullReferenceException.
        /// </summary>
        public static DependencyProperty CornerRadiusCircleProperty = CornerRadiusCircleKey.DependencyProperty;

        /// <summary>
        /// The default is evaluated once, when the type is initialized, and boxed into the
        /// metadata. A later change to the Styles member does not reach instances that already rely
        /// on this default.
        /// </summary>
        internal static readonly DependencyPropertyKey CornerRadiusLargeKey = DependencyProperty.RegisterReadOnly(
            nameof(CornerRadiusLarge),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.CornerRadiusLarge)
        );

        public static DependencyProperty CornerRadiusLargeProperty = CornerRadiusLargeKey.DependencyProperty;

        /// <summary>
        /// The Normal, Small and None radii repeat the same pattern. Each entry is independent, so
        /// adding a measurement means adding a key, its identifier and a getter. Using nameof ties
        /// the registered name to the getter, so renaming the getter keeps the two in step.
        /// </summary>
        internal static readonly DependencyPropertyKey CornerRadiusNormalKey = DependencyProperty.RegisterReadOnly(
            nameof(CornerRadiusNormal),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.CornerRadiusNormal)
        );

        public static readonly DependencyProperty CornerRadiusNormalProperty = CornerRadiusNormalKey.DependencyProperty;

        internal static readonly DependencyPropertyKey CornerRadiusSmallKey = DependencyProperty.RegisterReadOnly(
            nameof(CornerRadiusSmall),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.CornerRadiusSmall)
        );

        public static readonly DependencyProperty CornerRadiusSmallProperty = CornerRadiusSmallKey.DependencyProperty;

        internal static readonly DependencyPropertyKey CornerRadiusNoneKey = DependencyProperty.RegisterReadOnly(
            nameof(CornerRadiusNone),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.CornerRadiusNone)
        );

        public static readonly DependencyProperty CornerRadiusNoneProperty = CornerRadiusNoneKey.DependencyProperty;

        /// <summary>
        /// No ValidateValueCallback or CoerceValueCallback is supplied for any entry in this class.
        /// The property system therefore accepts any int set through a key, including zero or
        /// negative values, and returns it unchanged.
        /// </summary>
        internal static readonly DependencyPropertyKey ControlHeightKey = DependencyProperty.RegisterReadOnly(
            nameof(ControlHeight),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.ControlHeight)
        );

        public static readonly DependencyProperty ControlHeightProperty = ControlHeightKey.DependencyProperty;

        internal static readonly DependencyPropertyKey SplitterThicknessKey = DependencyProperty.RegisterReadOnly(
            nameof(SplitterThickness),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.SplitterThickness)
        );

        public static readonly DependencyProperty SplitterThicknessProperty = SplitterThicknessKey.DependencyProperty;

        internal static readonly DependencyPropertyKey EntryFieldWidthKey = DependencyProperty.RegisterReadOnly(
            nameof(EntryFieldWidth),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.EntryFieldWidth)
        );

        public static readonly DependencyProperty EntryFieldWidthProperty = EntryFieldWidthKey.DependencyProperty;

        internal static readonly DependencyPropertyKey SaveLightboxSaveAndUploadPanelWidthKey = DependencyProperty.RegisterReadOnly(
            nameof(SaveLightboxSaveAndUploadPanelWidth),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.SaveLightboxSaveAndUploadPanelWidth)
        );

        public static readonly DependencyProperty SaveLightboxSaveAndUploadPanelWidthProperty = SaveLightboxSaveAndUploadPanelWidthKey.DependencyProperty;

        internal static readonly DependencyPropertyKey SaveScreenMultiStateButtonWidthKey = DependencyProperty.RegisterReadOnly(
            nameof(SaveScreenMultiStateButtonWidth),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.SaveScreenMultiStateButtonWidth)
        );

        public static readonly DependencyProperty SaveScreenMultiStateButtonWidthProperty = SaveScreenMultiStateButtonWidthKey.DependencyProperty;

        /// <summary>
        /// This is the first non-int registration. Because System.Windows also defines Size, the
        /// file aliases Size to the Velbebex drawing type, which makes it the registered type here.
        /// The Styles default must be of that same type for registration to succeed, and readers
        /// receive that type rather than a WPF Size.
        /// </summary>
        internal static readonly DependencyPropertyKey MinViewportSizeKey = DependencyProperty.RegisterReadOnly(
            nameof(MinViewportSize),
            typeof(Size),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.MinViewportSize)
        );

        public static readonly DependencyProperty MinViewportSizeProperty = MinViewportSizeKey.DependencyProperty;

        internal static readonly DependencyPropertyKey VehicleDetailsControlWidthKey = DependencyProperty.RegisterReadOnly(
            nameof(VehicleDetailsControlWidth),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.VehicleDetailsControlWidth)
        );

        public static readonly DependencyProperty VehicleDetailsControlWidthProperty = VehicleDetailsControlWidthKey.DependencyProperty;

        internal static readonly DependencyPropertyKey VehicleDetailsLabelColumnWidthKey = DependencyProperty.RegisterReadOnly(
            nameof(VehicleDetailsLabelColumnWidth),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.VehicleDetailsLabelColumnWidth)
        );

        public static readonly DependencyProperty VehicleDetailsLabelColumnWidthProperty = VehicleDetailsLabelColumnWidthKey.DependencyProperty;

        /// <summary>
        /// The registered name is VehicleDetailsNotesHeight, but its default comes from
        /// Presentation.Styles.NoteHeight rather than from a member with a matching name, so
        /// editing NoteHeight changes this value.
        /// </summary>
        internal static readonly DependencyPropertyKey VehicleDetailsNotesHeightKey = DependencyProperty.RegisterReadOnly(
            nameof(VehicleDetailsNotesHeight),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.NoteHeight)
        );

        public static readonly DependencyProperty VehicleDetailsNotesHeightProperty = VehicleDetailsNotesHeightKey.DependencyProperty;

        internal static readonly DependencyPropertyKey ChannelLabelsNameLabelWidthKey = DependencyProperty.RegisterReadOnly(
            nameof(ChannelLabelsNameLabelWidth),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.ChannelLabelsNameLabelWidth)
        );

        public static readonly DependencyProperty ChannelLabelsNameLabelWidthProperty = ChannelLabelsNameLabelWidthKey.DependencyProperty;

        internal static readonly DependencyPropertyKey ChannelLabelsChannelPresetBoxWidthKey = DependencyProperty.RegisterReadOnly(
            nameof(ChannelLabelsChannelPresetBoxWidth),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.ChannelLabelsChannelPresetBoxWidth)
        );

        public static readonly DependencyProperty ChannelLabelsChannelPresetBoxWidthProperty = ChannelLabelsChannelPresetBoxWidthKey.DependencyProperty;

        /// <summary>
        /// The AutoCompleteListBox group, from here through the channel-labels popup width, holds
        /// seven separate int measurements. None is computed from another; each default is read
        /// directly from its own Styles member.
        /// </summary>
        internal static readonly DependencyPropertyKey AutoCompleteListBoxWidthKey = DependencyProperty.RegisterReadOnly(
            nameof(AutoCompleteListBoxWidth),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.AutoCompleteListBoxWidth)
        );

        public static readonly DependencyProperty AutoCompleteListBoxWidthProperty = AutoCompleteListBoxWidthKey.DependencyProperty;

        internal static readonly DependencyPropertyKey AutoCompleteListBoxPopUpWidthKey = DependencyProperty.RegisterReadOnly(
            nameof(AutoCompleteListBoxPopUpWidth),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.AutoCompleteListBoxPopUpWidth)
        );

        public static readonly DependencyProperty AutoCompleteListBoxPopUpWidthProperty = AutoCompleteListBoxPopUpWidthKey.DependencyProperty;

        internal static readonly DependencyPropertyKey AutoCompleteListBoxPopUpHeightKey = DependencyProperty.RegisterReadOnly(
            nameof(AutoCompleteListBoxPopUpHeight),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.AutoCompleteListBoxPopUpHeight)
        );

        public static readonly DependencyProperty AutoCompleteListBoxPopUpHeightProperty = AutoCompleteListBoxPopUpHeightKey.DependencyProperty;

        internal static readonly DependencyPropertyKey AutoCompleteListBoxTopButtonWidthKey = DependencyProperty.RegisterReadOnly(
            nameof(AutoCompleteListBoxTopButtonWidth),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.AutoCompleteListBoxTopButtonWidth)
        );

        public static readonly DependencyProperty AutoCompleteListBoxTopButtonWidthProperty = AutoCompleteListBoxTopButtonWidthKey.DependencyProperty;

        internal static readonly DependencyPropertyKey AutoCompleteListBoxTopButtonHeightKey = DependencyProperty.RegisterReadOnly(
            nameof(AutoCompleteListBoxTopButtonHeight),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.AutoCompleteListBoxTopButtonHeight)
        );

        public static readonly DependencyProperty AutoCompleteListBoxTopButtonHeightProperty = AutoCompleteListBoxTopButtonHeightKey.DependencyProperty;

        internal static readonly DependencyPropertyKey AutoCompleteListBoxItemWidthKey = DependencyProperty.RegisterReadOnly(
            nameof(AutoCompleteListBoxItemWidth),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.AutoCompleteListBoxItemWidth)
        );

        public static readonly DependencyProperty AutoCompleteListBoxItemWidthProperty = AutoCompleteListBoxItemWidthKey.DependencyProperty;

        internal static readonly DependencyPropertyKey AutoCompleteListBoxChannelLabelsPopupWidthKey = DependencyProperty.RegisterReadOnly(
            nameof(AutoCompleteListBoxChannelLabelsPopupWidth),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.AutoCompleteListBoxChannelLabelsPopupWidth)
        );

        public static readonly DependencyProperty AutoCompleteListBoxChannelLabelsPopupWidthProperty = AutoCompleteListBoxChannelLabelsPopupWidthKey.DependencyProperty;

        internal static readonly DependencyPropertyKey OptionsPanelWidthKey = DependencyProperty.RegisterReadOnly(
            nameof(OptionsPanelWidth),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.OptionsPanelWidth)
        );

        public static readonly DependencyProperty OptionsPanelWidthProperty = OptionsPanelWidthKey.DependencyProperty;

        internal static readonly DependencyPropertyKey AvailablePanelWidthNoScrollKey = DependencyProperty.RegisterReadOnly(
            nameof(AvailablePanelWidthNoScroll),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.AvailablePanelWidthNoScroll)
        );

        public static readonly DependencyProperty AvailablePanelWidthNoScrollProperty = AvailablePanelWidthNoScrollKey.DependencyProperty;

        /// <summary>
        /// This Styles value is also the default for the writable ControlLabelVerticalDistance
        /// further down. The two report the same number until one of them is given a local value.
        /// </summary>
        internal static readonly DependencyPropertyKey LabelHeightKey = DependencyProperty.RegisterReadOnly(
            nameof(LabelHeight),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.LabelHeight)
        );

        public static readonly DependencyProperty LabelHeightProperty = LabelHeightKey.DependencyProperty;

        internal static readonly DependencyPropertyKey ChannelLabelsMaxHeightKey = DependencyProperty.RegisterReadOnly(
            nameof(ChannelLabelsMaxHeight),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.ChannelLabelsMaxHeight)
        );

        public static readonly DependencyProperty ChannelLabelsMaxHeightProperty = ChannelLabelsMaxHeightKey.DependencyProperty;

        internal static readonly DependencyPropertyKey SerialDecodingTableRowHeightKey = DependencyProperty.RegisterReadOnly(
            nameof(SerialDecodingTableRowHeight),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.SerialDecodingTableRowHeight)
        );

        public static readonly DependencyProperty SerialDecodingTableRowHeightProperty = SerialDecodingTableRowHeightKey.DependencyProperty;

        internal static readonly DependencyPropertyKey BorderWidthKey = DependencyProperty.RegisterReadOnly(
            nameof(BorderWidth),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.BorderWidth)
        );

        public static readonly DependencyProperty BorderWidthProperty = BorderWidthKey.DependencyProperty;

        internal static readonly DependencyPropertyKey OneButtonWidthKey = DependencyProperty.RegisterReadOnly(
            nameof(OneButtonWidth),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.OneButtonWidth)
        );

        public static readonly DependencyProperty OneButtonWidthProperty = OneButtonWidthKey.DependencyProperty;

        /// <summary>
        /// OneButtonWidth, TwoButtonWidth and ThreeButtonWidth are three independent defaults. No
        /// relation between them, or with TwoOrThreeHorizontalSpacing, is computed or enforced
        /// here.
        /// </summary>
        internal static readonly DependencyPropertyKey TwoButtonWidthKey = DependencyProperty.RegisterReadOnly(
            nameof(TwoButtonWidth),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.TwoButtonWidth)
        );

        public static readonly DependencyProperty TwoButtonWidthProperty = TwoButtonWidthKey.DependencyProperty;

        internal static readonly DependencyPropertyKey ThreeButtonWidthKey = DependencyProperty.RegisterReadOnly(
            nameof(ThreeButtonWidth),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.ThreeButtonWidth)
        );

        public static readonly DependencyProperty ThreeButtonWidthProperty = ThreeButtonWidthKey.DependencyProperty;

        internal static readonly DependencyPropertyKey TwoOrThreeHorizontalSpacingKey = DependencyProperty.RegisterReadOnly(
            nameof(TwoOrThreeHorizontalSpacing),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.TwoOrThreeHorizontalSpacing)
        );

        public static readonly DependencyProperty TwoOrThreeHorizontalSpacingProperty = TwoOrThreeHorizontalSpacingKey.DependencyProperty;

        internal static readonly DependencyPropertyKey PropertiesSheetItemWidthKey = DependencyProperty.RegisterReadOnly(
            nameof(PropertiesSheetItemWidth),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.PropertiesSheetItemWidth)
        );

        public static readonly DependencyProperty PropertiesSheetItemWidthProperty = PropertiesSheetItemWidthKey.DependencyProperty;

        /// <summary>
        /// SizeF resolves to the Velbebex drawing namespace, since System.Windows has no type of
        /// that name, so no alias is needed. The Styles default must be that SizeF type.
        /// </summary>
        internal static readonly DependencyPropertyKey MinimumTextAnnotationSizeKey = DependencyProperty.RegisterReadOnly(
            nameof(MinimumTextAnnotationSize),
            typeof(SizeF),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.MinimumTextAnnotationSize)
        );

        public static readonly DependencyProperty MinimumTextAnnotationSizeProperty = MinimumTextAnnotationSizeKey.DependencyProperty;

        /// <summary>
        /// Unlike the entries above, this is a plain Register call with no key, so any caller
        /// holding an instance can call SetValue on it or bind to it two-way. The registered type
        /// is int, so a later value must be a boxed int; passing a double makes SetValue throw
        /// ArgumentException.
        /// </summary>
        public static readonly DependencyProperty ControlLabelVerticalDistanceProperty = DependencyProperty.Register(
            nameof(ControlLabelVerticalDistance),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.LabelHeight)
        );

        /// <summary>
        /// This property is also writable, and its default comes from Styles.InfoButtonLeftPadding.
        /// It is stored as an int even though its getter exposes a double.
        /// </summary>
        public static readonly DependencyProperty InfoButtonLeftPaddingProperty = DependencyProperty.Register(
            nameof(InfoButtonLeftPadding),
            typeof(int),
            typeof(Dimensions),
            new PropertyMetadata(Presentation.Styles.InfoButtonLeftPadding)
        );

        /// <summary>
        /// Each getter returns the instance's effective value, which is a local value if one was
        /// set through the key and otherwise the metadata default. GetValue returns object, so the
        /// cast unboxes it.
        /// </summary>
        public int CornerRadiusCircle => (int)GetValue(CornerRadiusCircleProperty);

        public int CornerRadiusLarge => (int)GetValue(CornerRadiusLargeProperty);

        public int CornerRadiusNormal => (int)GetValue(CornerRadiusNormalProperty);

        public int CornerRadiusSmall => (int)GetValue(CornerRadiusSmallProperty);

        public int CornerRadiusNone => (int)GetValue(CornerRadiusNoneProperty);

        public int ControlHeight => (int)GetValue(ControlHeightProperty);

        public int SplitterThickness => (int)GetValue(SplitterThicknessProperty);

        public int EntryFieldWidth => (int)GetValue(EntryFieldWidthProperty);

        public int SaveLightboxSaveAndUploadPanelWidth => (int)GetValue(SaveLightboxSaveAndUploadPanelWidthProperty);

        public int SaveScreenMultiStateButtonWidth => (int)GetValue(SaveScreenMultiStateButtonWidthProperty);

        /// <summary>
        /// The cast targets the aliased Velbebex Size, matching the registered type. Casting to
        /// System.Windows.Size instead would throw InvalidCastException.
        /// </summary>
        public Size MinViewportSize => (Size)GetValue(MinViewportSizeProperty);

        public int VehicleDetailsControlWidth => (int)GetValue(VehicleDetailsControlWidthProperty);

        public int VehicleDetailsLabelColumnWidth => (int)GetValue(VehicleDetailsLabelColumnWidthProperty);

        public int VehicleDetailsNotesHeight => (int)GetValue(VehicleDetailsNotesHeightProperty);

        public int ChannelLabelsNameLabelWidth => (int)GetValue(ChannelLabelsNameLabelWidthProperty);

        public int ChannelLabelsChannelPresetBoxWidth => (int)GetValue(ChannelLabelsChannelPresetBoxWidthProperty);

        public int AutoCompleteListBoxWidth => (int)GetValue(AutoCompleteListBoxWidthProperty);

        public int AutoCompleteListBoxPopUpWidth => (int)GetValue(AutoCompleteListBoxPopUpWidthProperty);

        public int AutoCompleteListBoxPopUpHeight => (int)GetValue(AutoCompleteListBoxPopUpHeightProperty);

        public int AutoCompleteListBoxTopButtonWidth => (int)GetValue(AutoCompleteListBoxTopButtonWidthProperty);

        public int AutoCompleteListBoxTopButtonHeight => (int)GetValue(AutoCompleteListBoxTopButtonHeightProperty);

        public int AutoCompleteListBoxItemWidth => (int)GetValue(AutoCompleteListBoxItemWidthProperty);

        public int AutoCompleteListBoxChannelLabelsPopupWidth => (int)GetValue(AutoCompleteListBoxChannelLabelsPopupWidthProperty);

        public int OptionsPanelWidth => (int)GetValue(OptionsPanelWidthProperty);

        public int AvailablePanelWidthNoScroll => (int)GetValue(AvailablePanelWidthNoScrollProperty);

        public int LabelHeight => (int)GetValue(LabelHeightProperty);

        public int ChannelLabelsMaxHeight => (int)GetValue(ChannelLabelsMaxHeightProperty);

        public int SerialDecodingTableRowHeight => (int)GetValue(SerialDecodingTableRowHeightProperty);

        public int BorderWidth => (int)GetValue(BorderWidthProperty);

        public int OneButtonWidth => (int)GetValue(OneButtonWidthProperty);

        public int TwoButtonWidth => (int)GetValue(TwoButtonWidthProperty);

        public int ThreeButtonWidth => (int)GetValue(ThreeButtonWidthProperty);

        public int TwoOrThreeHorizontalSpacing => (int)GetValue(TwoOrThreeHorizontalSpacingProperty);

        public int PropertiesSheetItemWidth => (int)GetValue(PropertiesSheetItemWidthProperty);

        /// <summary>
        /// This unboxes to SizeF, the exact type registered for MinimumTextAnnotationSize.
        /// </summary>
        public SizeF MinimumTextAnnotationSize => (SizeF)GetValue(MinimumTextAnnotationSizeProperty);

        /// <summary>
        /// The stored value is a boxed int, so it must first be unboxed as int and then widened
        /// implicitly to double. Writing (double)GetValue(...) directly would throw
        /// InvalidCastException, because a boxed int can only be unboxed to int.
        /// </summary>
        public double ControlLabelVerticalDistance => (int)GetValue(ControlLabelVerticalDistanceProperty);

        /// <summary>
        /// This uses the same int unbox followed by widening as above. For example, a stored 4 is
        /// returned as 4.0, and since every int is exactly representable as a double, no value is
        /// lost.
        /// </summary>
        public double InfoButtonLeftPadding => (int)GetValue(InfoButtonLeftPaddingProperty);
    }
}
