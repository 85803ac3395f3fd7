using Velbebex.ViewModels.Triggers.Properties.DigitalTrigger;

namespace GarraRio.Wpf.Triggers.Properties.DigitalTrigger
{
    /// <summary>
    /// What the digital trigger's entry boxes (DigitalTriggerEntryItemEntry) take: an empty point is don't care,
    /// and a paste keeps only the conditions' letters.
    /// </summary>
    internal static class DigitalTriggerHelpers
    {
        /// <summary>The text of a point that holds no condition (don't care).</summary>
        public static string DefaultPointEntryTextBoxValue => string.Empty;

        /// <summary>What a paste drops: every character that is not a condition's letter.</summary>
        public static string ValidEntriesPattern => "[^" + DigitalTriggerEntryItemViewModel.Letters + DigitalTriggerEntryItemViewModel.Letters.ToLowerInvariant() + "]";
    }
}
