/*
 * Holds one TriggerSource value for each of seven trigger inputs: four channels, external,
 * auxiliary and pulse-width qualifier. The only public constructor sets all seven to one value,
 * and ToString renders them in a fixed, culture-independent form.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using static Velbebex.Common.DalDefinitions.Definitions;

public static class TriggerSources
{
    /// <summary>
    /// Fields are laid out in declaration order with no padding, so reordering, adding or removing
    /// fields changes the struct's layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct TriggerConfig
    {
        private TriggerSource channelA;
        private TriggerSource channelB;
        private TriggerSource channelC;
        private TriggerSource channelD;
        private TriggerSource external;
        private TriggerSource auxiliary;
        private TriggerSource pulseWidthQualifier;

        /// <summary>
        /// Chains to the private constructor, passing the same value for every input.
        /// </summary>
        public TriggerConfig(TriggerSource all) 
            : this(all, all, all, all, all, all, all)
        {
        }

        private TriggerConfig(TriggerSource channelA, TriggerSource channelB, TriggerSource channelC, TriggerSource channelD, TriggerSource external, TriggerSource auxiliary, TriggerSource pulseWidthQualifier)
        {
            this.channelA = channelA;
            this.channelB = channelB;
            this.channelC = channelC;
            this.channelD = channelD;
            this.external = external;
            this.auxiliary = auxiliary;
            this.pulseWidthQualifier = pulseWidthQualifier;
        }

        public override string ToString()
        {
            // InvariantCulture keeps the output independent of the current thread's culture.
            return string.Format(CultureInfo.InvariantCulture, "(A: {0}, B: {1}, C: {2}, D: {3}, Ext: {4}, Aux: {5}, Pwq: {6})",
                                 channelA, channelB, channelC, channelD, external, auxiliary, pulseWidthQualifier);
        }
    }
}
