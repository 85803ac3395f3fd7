/*
 * Tracks, for each of four channels indexed 0 to 3, which probe kinds may be connected. It answers
 * whether a given probe is allowed on a channel and builds a display string naming the allowed
 * probes from resource strings. Every slot starts as the four test-lead probes unless the
 * constructor is given a list. Setters can later replace a slot, clear it to null so
 * IsAllowedProbe accepts anything, or reduce it to NoProbe alone, which the display method turns
 * into a disconnect prompt.
 */
namespace MelnoZa.Common
{
    using NorleFen.Resources;
    using System.Collections.Generic;
    using System.Linq;

    using NorleFen.DalDefinitions;
    using System;

    public class AllowedIntelligentProbes
    {
        /// <summary>
        /// Serves both as the default list for every channel and as the group that the display
        /// string collapses into one TestLeads entry.
        /// </summary>
        public static readonly VelbebexConnectProbe[] AllTestLeadVelbebexConnectProbes =
        {
            VelbebexConnectProbe.A, VelbebexConnectProbe.B, VelbebexConnectProbe.C,
            VelbebexConnectProbe.D
        };

        /// <summary>
        /// One slot per channel; a null slot means the channel has no restriction.
        /// </summary>
        private readonly IEnumerable<VelbebexConnectProbe>[] allowedProbes = new IEnumerable<VelbebexConnectProbe>[4];

        /// <summary>
        /// A null argument falls back to the shared test-lead array, so right after construction no
        /// slot is null.
        /// </summary>
        public AllowedIntelligentProbes(
            IEnumerable<VelbebexConnectProbe> channelA = null,
            IEnumerable<VelbebexConnectProbe> channelB = null,
            IEnumerable<VelbebexConnectProbe> channelC = null,
            IEnumerable<VelbebexConnectProbe> channelD = null)
        {
            this.allowedProbes[0] = channelA ?? AllTestLeadVelbebexConnectProbes;
            this.allowedProbes[1] = channelB ?? AllTestLeadVelbebexConnectProbes;
            this.allowedProbes[2] = channelC ?? AllTestLeadVelbebexConnectProbes;
            this.allowedProbes[3] = channelD ?? AllTestLeadVelbebexConnectProbes;
        }

        public bool IsAllowedProbeNull(int channelIndex)
        {
            return this.allowedProbes[channelIndex] == null;
        }

        public bool IsAllowedProbe(int channelIndex, VelbebexConnectProbe? probeName)
        {
            // An absent probe, NoProbe or an unrestricted channel all count as allowed. For
            // example, with channel 0 set to {NoProbe}, passing NoProbe returns true, while
            // passing A reaches the Any check and returns false.
            if (!probeName.HasValue
                || probeName == VelbebexConnectProbe.NoProbe
                || this.allowedProbes[channelIndex] == null)
            {
                return true;
            }

            return this.allowedProbes[channelIndex].Any(x => x == probeName);
        }

        public void SetAllowedProbeForChannelBToNull()
        {
            this.SetAllowedProbeForChannelToNull(1);
        }

        public void SetAllowedProbeForChannelCToNull()
        {
            this.SetAllowedProbeForChannelToNull(2);
        }

        public void SetAllowedProbeForChannelDToNull()
        {
            this.SetAllowedProbeForChannelToNull(3);
        }

        public void SetAllowedProbeForAllChannelsToNoProbe()
        {
            for (int i = 0; i < this.allowedProbes.Length; i++)
            {
                this.allowedProbes[i] = new[] { VelbebexConnectProbe.NoProbe };
            }
        }

        public string GetAllowedProbeListAsDisplayString(int channelIndex, IAppResourceProvider resources)
        {
            var allowedProbesForChannel = this.allowedProbes[channelIndex].ToArray();
            // Only a list holding exactly NoProbe gets the disconnect prompt; NoProbe mixed with
            // other probes is listed like any other entry.
            if (allowedProbesForChannel.Length == 1 && allowedProbesForChannel.First() == VelbebexConnectProbe.NoProbe)
            {
                return Velbebex.Common.AppResources.GetString("PleaseDisconnectProbesFromChannel");
            }

            var probeNameDisplayStrings = new List<string>();
            var fullProbeNameDisplayStrings = new List<string>();
            // When all four test leads are present, they are shown as the single TestLeads string
            // instead of four separate names.
            if (HasAllTestLeads(allowedProbesForChannel))
            {
                // Translate enum "TestLeads" into a string
                var testLeadsDisplayString = resources.GetString(ResourceBundles.DevicesModels, "TestLeads");
                fullProbeNameDisplayStrings.Add(RemoveFirstToken(testLeadsDisplayString));
                probeNameDisplayStrings.Add(testLeadsDisplayString);

                // Remove the test leads from the list so we don't duplicate the strings
                allowedProbesForChannel = allowedProbesForChannel.Where(x => !AllTestLeadVelbebexConnectProbes.Contains(x)).ToArray();
            }

            for (int i = 0; i < allowedProbesForChannel.Length; i++)
            {
                // The key is built from the enum name, so probe A looks up DeviceProbeALongName.
                string resourceName = $"DeviceProbe{allowedProbesForChannel[i]}LongName";
                string probeNameDisplayString = resources.GetString(ResourceBundles.DevicesModels, resourceName);
                fullProbeNameDisplayStrings.Add(RemoveFirstToken(probeNameDisplayString));
                probeNameDisplayStrings.Add(probeNameDisplayString);
            }

            // The first list holds full names and the second the same names minus their first
            // word. Distinct drops entries that become equal, as two names differing only in their
            // first word do in the second list.
            return string.Format(
                Velbebex.Common.AppResources.GetString("OrGeneric"),
                string.Join(", ", probeNameDisplayStrings.Distinct()),
                string.Join(", ", fullProbeNameDisplayStrings.Distinct()));
        }

        /// <summary>
        /// A negative index is ignored and an index above 3 throws; passing null makes the channel
        /// unrestricted.
        /// </summary>
        public void SetAllowedProbeForChannel(int channelIndex, IEnumerable<VelbebexConnectProbe> allowedConnectProbes)
        {
            if (channelIndex < 0)
            {
                return;
            }

            this.allowedProbes[channelIndex] = allowedConnectProbes;
        }

        private static string RemoveFirstToken(string probeNameDisplayString)
        {
            // Split with no arguments splits on whitespace. The first word plus one space is then
            // removed wherever it occurs, so "X Y Z" gives "Y Z", and a one-word string comes back
            // unchanged.
            string fullProbeName = probeNameDisplayString.Split().FirstOrDefault() + " ";
            return probeNameDisplayString.Replace(fullProbeName, string.Empty);
        }

        private static bool HasAllTestLeads(VelbebexConnectProbe[] allowedProbesForChannel)
        {
            // Intersect yields distinct values, so repeated probes in the channel list cannot
            // inflate the count; the result is true only when A, B, C and D each appear.
            return allowedProbesForChannel.Intersect(AllTestLeadVelbebexConnectProbes).Count()
                   == AllTestLeadVelbebexConnectProbes.Length;
        }

        private void SetAllowedProbeForChannelToNull(int channelIndex)
        {
            this.allowedProbes[channelIndex] = null;
        }
    }
}
