/*
 * Describes a DMX512 serial decoder to the plugin host: one data channel at 250000 baud, LSB-first
 * NRZ, with packets starting on a falling edge. Each property getter builds a new collection on
 * every call, so changing a returned collection does not alter the plugin. GetPacketFields lays
 * out the single "Data" packet: a variable-length break and mark-after-break, a framed start-code
 * slot, then repeated 11-bit channel slots. UpdateSettings swaps which character stands for a low
 * or high bit, and IsValid passes decoded fields through unchanged.
 */
using System.Collections.Generic;
using Velbebex.GarraRio.ProtocolDecoderPlugins;

public class Dmx512ProtocolPlugin : BaseProtocolPlugin
{
  /// <summary>
  /// UpdateSettings keeps the two characters below in step with this flag; until it is first called
  /// they hold the non-inverted mapping.
  /// </summary>
  private bool bitsInverted = true;
  private char lowBitChar = '0';
  private char highBitChar = '1';

  public override string Protocol
  {
    get
    {
      return "DMX512 [BETA]";
    }
  }

  public override IProtocolBaudRate BaudRate
  {
    get
    {
      // 250000 matches the DMX512 line rate of 250 kbit/s, so one bit lasts 4 µs.
      return new ProtocolBaudRate(0, 250000f, true);
    }
  }

  public override IProtocolBusBitOrder BusBitOrder
  {
    get
    {
      return new ProtocolBusBitOrder(SerialBitOrder.LsbFirst, "SerialDecoding.Tag_BusBitOrder");
    }
  }

  public override IProtocolBitEncoding BitEncoding
  {
    get
    {
      return new ProtocolBitEncoding(SerialBitEncoding.NRZ);
    }
  }

  public override Dictionary<int, IProtocolChannelDefinition> ChannelDetails
  {
    get
    {
      return new Dictionary<int, IProtocolChannelDefinition>()
      {
        {
          0,
          new ProtocolChannelDefinition("Data", false, float.NaN, float.NaN)
        }
      };
    }
  }

  public override Dictionary<int, IPacketCondition> PacketStartConditions
  {
    get
    {
      return new Dictionary<int, IPacketCondition>()
      {
        {
          0,
          new PacketSignalEdgeCondition(SignalEdge.Descending, "SerialDecoding.Tag_PacketStartEdge")
        }
      };
    }
  }

  public override List<string> PacketTypes
  {
    get
    {
      return new List<string>()
      {
        "Data"
      };
    }
  }

  public override List<string> PacketsFollowingStartCondition
  {
    get
    {
      return new List<string>()
      {
        "Data"
      };
    }
  }

  public override Dictionary<string, IProtocolTableColumn> TableColumns
  {
    get
    {
      return new Dictionary<string, IProtocolTableColumn>()
      {
        {
          "Break",
          new ProtocolTableColumn(SerialDisplayFormat.Hex, true)
        },
        {
          "Mark After Break",
          new ProtocolTableColumn(SerialDisplayFormat.Hex, true)
        },
        {
          "Start Code",
          new ProtocolTableColumn(SerialDisplayFormat.Hex, true)
        },
        {
          "Channel Data",
          new ProtocolTableColumn(SerialDisplayFormat.Hex, true)
        }
      };
    }
  }

  public override List<IProtocolPacketField> GetPacketFields(string packetName)
  {
    if (packetName == "Data")
    {
      List<IProtocolPacketField> protocolPacketFieldList = new List<IProtocolPacketField>();

      // The break has no fixed length (-1) and ends at the first "1", so it covers the whole low
      // period however long it lasts.
      PacketFieldEndDefinition breakEndDefinition = new PacketFieldEndDefinition(new List<string>()
      {
        "1"
      }, -1, false);
      protocolPacketFieldList.Add(new ProtocolPacketField("Break", -1, null, false, false, null, null, null, null, false, breakEndDefinition, null, null, null, null));

      // The mark after break also has no fixed length and ends when the line drops to "0", the
      // start bit of the start-code slot.
      PacketFieldEndDefinition markAfterBreakEndDefinition = new PacketFieldEndDefinition(new List<string>()
      {
        "0"
      }, -1, false);
      protocolPacketFieldList.Add(new ProtocolPacketField("Mark After Break", -1, null, false, false, null, null, null, null, false, markAfterBreakEndDefinition, null, null, null, null));

      List<string> startCodeStartPatterns = new List<string>()
      {
        "0"
      };
      // The start-code slot opens with one bit that must match "0".
      protocolPacketFieldList.Add(new ProtocolPacketField("SC Start", 1, null, false, false, startCodeStartPatterns, null, null, null, false, null, null, null, null, null));

      protocolPacketFieldList.Add(new ProtocolPacketField("Start Code", 8, null, false, false, null, null, null, null, false, null, null, null, null, null));

      List<string> startCodeStopPatterns = new List<string>()
      {
        "11"
      };
      PacketFieldInterspaceDefinition startCodeStopInterspace = new PacketFieldInterspaceDefinition(1, -1, -1);
      // Two stop bits that must both read "1" close the start-code slot.
      protocolPacketFieldList.Add(new ProtocolPacketField("SC Stop", 2, null, false, false, startCodeStopPatterns, null, null, null, false, null, startCodeStopInterspace, null, null, null));

      // Channel slots repeat until 11 bits are all low, as in the next break, or all high, as on
      // an idle line.
      PacketFieldEndDefinition channelDataEndDefinition = new PacketFieldEndDefinition(new List<string>()
      {
        "00000000000",
        "11111111111"
      }, -1, false);
      PacketFieldInterspaceDefinition channelDataInterspace = new PacketFieldInterspaceDefinition(1, -1, 11);
      // Positions 0, 9 and 10 of each 11-bit slot are the start bit and the two stop bits.
      // Dropping them from a slot read as 0, eight data bits, 1, 1 leaves just the eight data bits
      // as one channel value.
      List<int> bitsToEliminate = new List<int>()
      {
        0,
        9,
        10
      };
      PacketFieldIgnoreBitsDefinition channelDataValidity = new PacketFieldIgnoreBitsDefinition(11, bitsToEliminate);
      protocolPacketFieldList.Add(new ProtocolPacketField("Channel Data", -1, null, false, true, null, null, null, null, true, channelDataEndDefinition, channelDataInterspace, channelDataValidity, null, null));

      return protocolPacketFieldList;
    }
    return new List<IProtocolPacketField>();
  }

  /// <summary>
  /// When inverted, '1' stands for a low bit and '0' for a high bit.
  /// </summary>
  public override void UpdateSettings(bool bitsInverted)
  {
    this.bitsInverted = bitsInverted;
    if (this.bitsInverted)
    {
      this.lowBitChar = '1';
      this.highBitChar = '0';
    }
    else
    {
      this.lowBitChar = '0';
      this.highBitChar = '1';
    }
  }

  public override Dictionary<string, IProtocolDecodedField> IsValid(string packetId, string errorId, Dictionary<string, IProtocolDecodedField> bytes)
  {
    // Returns the same dictionary it was given, so every packet is reported without further
    // checks.
    return bytes;
  }
}
