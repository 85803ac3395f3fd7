/*
 * Limits the message sending rate by enforcing a minimum gap of one second divided by the allowed
 * rate between sends. Callers call SleepIfNecessaryToRespectMaximumAllowedMessageSendingRate
 * before each send and RecordMessageSendingTime after it. The last recorded UTC time is the only
 * state the two methods share.
 */
using System;
using System.Threading;

namespace Velbebex.Automotive.OBD.J2534
{
    public class J2534MessageSendingThrottle
    {
        public const double DefaultNumberOfRequestsAllowedPerSecond = 40;

        public double NumberOfRequestsAllowedPerSecond => numberOfRequestsAllowedPerSecond;

        private readonly TimeSpan messageDelay;
        private DateTimeOffset? lastMessageSendingTime;
        private readonly double numberOfRequestsAllowedPerSecond;

        public J2534MessageSendingThrottle(double numberOfRequestsAllowedPerSecond = DefaultNumberOfRequestsAllowedPerSecond)
        {
            this.numberOfRequestsAllowedPerSecond = numberOfRequestsAllowedPerSecond;
            // At the default 40 per second the gap is 1/40 s = 25 ms.
            messageDelay = TimeSpan.FromSeconds(1 / NumberOfRequestsAllowedPerSecond);
        }

        public void SleepIfNecessaryToRespectMaximumAllowedMessageSendingRate()
        {
            // Until the first send is recorded there is nothing to wait for, so the first message
            // goes out at once.
            if (lastMessageSendingTime != null)
            {
                var timeOfNextAllowableMessage = lastMessageSendingTime.Value + messageDelay;
                var now = DateTimeOffset.UtcNow;
                if (timeOfNextAllowableMessage > now)
                {
                    var timeSpanUntilNextAllowableMessage = timeOfNextAllowableMessage - now;
                    // Rounded up so the wait never ends early: 15.2 ms left becomes a 16 ms sleep.
                    int sleepMilliseconds = (int)Math.Ceiling(timeSpanUntilNextAllowableMessage.TotalMilliseconds);
                    if (sleepMilliseconds >= 0)
                    {
                        Thread.Sleep(sleepMilliseconds);
                    }
                }
            }
        }

        public void RecordMessageSendingTime()
        {
            lastMessageSendingTime = DateTimeOffset.UtcNow;
        }
    }
}
