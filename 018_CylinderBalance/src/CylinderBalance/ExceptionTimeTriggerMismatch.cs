/*
 * Thrown with a fixed localized message taken from the ExceptionTimeTriggerMismatchOutOfRange
 * resource.
 */
using System;

namespace CylinderBalance
{
    public class ExceptionTimeTriggerMismatch : Exception
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public ExceptionTimeTriggerMismatch()
            : base(Properties.Resources.ExceptionTimeTriggerMismatchOutOfRange)
        {
        }
    }
}
