using NorleFen.Triggers;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace Velbebex.Helpers.Triggers
{
    /// <summary>
    /// The trigger's texts and image ids for the views: the labels of a trigger type's fields, the names of
    /// modes and types, and the ids of their images.
    /// </summary>
    public static class TriggerLocalisations
    {
        private static Localizer Localizer => VelbebexIoC.Default.Resolve<Localizer>();

        /// <summary>The label of the direction field of a trigger type: the edge, the window's crossing, or the pulse's polarity.</summary>
        public static string DirectionLabelConverter(object value)
        {
            switch (value as TriggerType?)
            {
                case TriggerType.Window:
                case TriggerType.WindowPulseWidth:
                case TriggerType.WindowDropout:
                    return Localizer.GetString("TriggerLabel_WindowDirection");
                case TriggerType.PulseWidth:
                case TriggerType.Runt:
                    return Localizer.GetString("TriggerLabel_PulseDirection");
                default:
                    return Localizer.GetString("TriggerLabel_Direction");
            }
        }

        /// <summary>The label of the time field of a trigger type: pulse width, interval or dropout time.</summary>
        public static string PulseTimeLabelConverter(object value)
        {
            switch (value as TriggerType?)
            {
                case TriggerType.Interval:
                    return Localizer.GetString("TriggerLabel_Interval");
                case TriggerType.LevelDropout:
                case TriggerType.WindowDropout:
                    return Localizer.GetString("TriggerLabel_DropoutTime");
                default:
                    return Localizer.GetString("TriggerLabel_PulseWidth");
            }
        }

        /// <summary>The label of the first threshold: the window's upper edge for the window types and runts, else the level.</summary>
        public static string ThresholdLabelConverter(object value)
        {
            return Localizer.GetString(HasWindow(value as TriggerType?) ? "TriggerLabel_UpperThreshold" : "TriggerLabel_Threshold");
        }

        public static string TriggerTypeToImageIdConverter(object value) => "TriggerType" + ((value as TriggerType?) ?? TriggerType.NoTriggerType) + "Icon";

        public static string TriggerTypeToTitleIdConverter(object value) => "TriggerType_" + ((value as TriggerType?) ?? TriggerType.NoTriggerType);

        public static string TriggerDirectionToImageIdConverter(object value) =>
            "TriggerDirection" + ((value as ReactiveTriggerThresholdDirection?) ?? ReactiveTriggerThresholdDirection.Rising) + "Icon";

        /// <summary>The toolbar's image of a direction.</summary>
        public static string ToTriggerToolbarDirectionImage(ReactiveTriggerThresholdDirection direction) => "TriggerToolbar" + direction + "Icon";

        public static string ToResourceString(TriggerMode mode) => Localizer.GetString("TriggerMode_" + mode);

        public static string ToResourceString(TriggerType type) => Localizer.GetString("TriggerType_" + type);

        /// <summary>True for the types that have a second threshold.</summary>
        public static bool HasWindow(TriggerType? type)
        {
            return type == TriggerType.Window || type == TriggerType.WindowPulseWidth || type == TriggerType.WindowDropout || type == TriggerType.Runt;
        }
    }
}
