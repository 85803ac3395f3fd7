using System;
using System.Collections.Generic;
using System.Linq;
using RP1210.J1939Messages.Received;

namespace RP1210.J1939Messages.Received.PreferredVehicleSpeed
{
    /// <summary>
    /// Chooses which speed-bearing message type to trust, by preference order and recency. The
    /// tracking state is per instance, so one instance should see the whole message stream.
    /// </summary>
    public class J1939VehicleSpeedExtractor
    {
        /// <summary>
        /// Earlier entries are preferred. These are compared with each message's Acronym, so they
        /// must match those strings exactly.
        /// </summary>
        private static readonly string[] messageTypesInOrderOfPreferenceDefault = new[]
        {
            "CCVS", // Cruise Control and Vehicle Speed
            "EBC2", // Wheel Speed Information
            "TC01", // Tachograph
            "VDS", // Vehicle Direction and Speed
            "HRW", // High Resolution Wheel Speed
        };

        private readonly List<MessageTypeTracker> messagesTypesByDescendingPreference;

        public J1939VehicleSpeedExtractor(string[] messageTypesInOrderOfPreference = null)
        {
            if (messageTypesInOrderOfPreference == null)
            {
                messageTypesInOrderOfPreference = messageTypesInOrderOfPreferenceDefault;
            }

            // A tracker is created for each acronym in the given order. An empty array makes every
            // lookup return null.
            messagesTypesByDescendingPreference = messageTypesInOrderOfPreference.Select(x => new MessageTypeTracker(x)).ToList();
        }

        /// <summary>
        ///     Returns the preferred vehicle speed from a message. No history of preferred speed is retained e.g. we will
        ///     receive old like <see cref="TachographMessage" />
        ///     values when <see cref="CruiseControlAndVehicleSpeed" /> values are unavailable.
        /// </summary>
        /// <returns>
        ///     The vehicle speed in MPH or KPH, or <see langword="null" /> which means the speed is invalid and should not
        ///     be used.
        /// </returns>
        public static float? GetVehicleSpeedFromMessage(ReceivedJ1939Message receivedJ1939Message, bool returnSpeedInMph)
        {
            // Messages that do not implement IVehiclePreferredSpeed give null; a decoded 0 is
            // still returned as 0.
            var receivedMessageContainingInformationFromWhichToGetVehicleSpeed = receivedJ1939Message as IVehiclePreferredSpeed;
            if (receivedMessageContainingInformationFromWhichToGetVehicleSpeed != null)
            {
                var preferredVehicleSpeed = returnSpeedInMph
                    ? receivedMessageContainingInformationFromWhichToGetVehicleSpeed.PreferredVehicleSpeedInMph
                    : receivedMessageContainingInformationFromWhichToGetVehicleSpeed.PreferredVehicleSpeedInKph;

                return preferredVehicleSpeed;
            }

            return null;
        }

        /// <summary>
        ///     Will only return a valid speed if the received message type is of the current preference. If the current perference
        ///     speed is not updated
        ///     regular enough the speed will be returned as <see langword="null" />
        /// </summary>
        /// <param name="receivedJ1939Message"></param>
        /// <param name="returnSpeedInMph"></param>
        public float? GetVehicleSpeedFromPreferredMessageType(ReceivedJ1939Message receivedJ1939Message, bool returnSpeedInMph)
        {
            // A single timestamp is taken for the whole pass, so the freshness checks and the
            // LastSeen update agree.
            DateTimeOffset utcNow = DateTimeOffset.UtcNow;
            var allowedOutOfDateTime = TimeSpan.FromSeconds(20);

            // Walks from most to least preferred. A match records the time and returns its speed.
            // A more preferred type seen within the last 20 seconds suppresses this message and
            // returns null. An older sighting is skipped, and the walk continues.
            foreach (MessageTypeTracker preferenceData in messagesTypesByDescendingPreference)
            {
                if (preferenceData.Acronym == receivedJ1939Message.Acronym)
                {
                    preferenceData.LastSeen = utcNow;
                    return GetVehicleSpeedFromMessage(receivedJ1939Message, returnSpeedInMph);
                }

                if (preferenceData.LastSeen.HasValue)
                {
                    var timeSinceLastUseOfMessageOfHigherPreference = preferenceData.LastSeen.Value;
                    var timeDifference = utcNow - timeSinceLastUseOfMessageOfHigherPreference;
                    if (timeDifference < allowedOutOfDateTime)
                    {
                        return null;
                    }
                }
            }

            // Reached when the acronym is not in the preference list, so such messages never yield
            // a speed.
            return null;
        }
    }
}

/// <summary>
/// Holds, per acronym, the last time that message type supplied the chosen speed. It is null until
/// it is first matched.
/// </summary>
internal class MessageTypeTracker
{
    internal MessageTypeTracker(string acronym)
    {
        Acronym = acronym;
    }

    internal string Acronym { get; private set; }

    /// <summary>
    ///     Contains the last time this kind of message was used to retrieve a high enough priority speed value.
    /// </summary>
    internal DateTimeOffset? LastSeen { get; set; }
}
