/*
 * Thrown on a no-data reply; SendRequest rethrows it rather than closing the port.
 */
using System;

internal class NoDataException : Exception
{
}
