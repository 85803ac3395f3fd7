/*
 * Writes Info-level trace lines for traffic in both directions, with outgoing data prefixed "Tx: "
 * and incoming data prefixed "Rx: ". Raw bytes are shown as dash-separated hex pairs by
 * BitConverter.
 */
using QuavoRix;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Common;
using RP1210.J1939Messages.Received;
using System;
using System.Diagnostics;
using System.Linq;

internal static class TraceLog
{
  public static void LogTxBytes(byte[] data, uint length)
  {
    // Only the first length bytes are shown; a length beyond the array makes BitConverter throw.
    string line = "Tx: " + BitConverter.ToString(data, 0, (int)length);
    Tracer.WriteLine(TraceLevel.Info, line, true);
  }

  public static void LogRxMessages(PassThruMessage[] messages, PassThruError error)
  {
    // All returns true for an empty array as well, so no messages and all-empty messages both give
    // one "Empty Buffer" line naming the error; otherwise the error is not logged.
    if (messages.All(message => message.DataSize == 0u))
    {
      Tracer.WriteLine(TraceLevel.Info, "Rx: Empty Buffer. Error " + EnumTools.GetDescription(error), true);
      return;
    }
    // Zero-size messages are skipped, so each remaining message gives one line.
    foreach (PassThruMessage message in messages.Where(m => m.DataSize != 0u))
    {
      string data = BitConverter.ToString(message.Data, 0, (int)message.DataSize);
      string line = "Rx: " + data;
      Tracer.WriteLine(TraceLevel.Info, line, true);
    }
  }

  public static void LogTx(string text)
  {
    Tracer.WriteLine(TraceLevel.Info, "Tx: " + text, true);
  }

  public static void LogRxLines(string[] lines)
  {
    foreach (string line in lines)
    {
      Tracer.WriteLine(TraceLevel.Info, "Rx: " + line, true);
    }
  }

  public static void LogJ1939Message(ReceivedJ1939Message message)
  {
    // A null message is skipped without logging.
    if (message is null)
    {
      return;
    }
    Tracer.WriteLine(TraceLevel.Info, "Rx: " + message.FullName + " " + BitConverter.ToString(message.RawMessageData), true);
  }
}
