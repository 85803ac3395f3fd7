/*
 * Asks the adapter for its protocol number and maps it to the protocol family used elsewhere.
 * ParseRx reads only the last reply line, which must be one or two characters: an optional 'A' and
 * then one digit. Any parse failure, the Automatic value or an unknown number ends in false, which
 * makes the ElmDevice constructor give up on the port.
 */
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Automotive.OBD.ELM327;
using System;
using System.Threading;

internal class ProtocolDescribeRequest : IElmOutputRequest<ObdiiProtocol>
{
    private ObdiiProtocol result;
    public ObdiiProtocol Result 
    {
        get { return this.result; } 
        private set { this.result = value; } 
    }

    /// <summary>
    /// Several adapter protocols that differ in speed or identifier length collapse into one
    /// family; Automatic and unknown values throw, and the caller turns that into false.
    /// </summary>
    private static ObdiiProtocol GetObdiiProtocolFrom(Elm327Protocol elm327Protocol)
    {
        switch (elm327Protocol)
        {
            case Elm327Protocol.Automatic:
                throw new Exception("There should be a protocol set for the vehicle.");

            case Elm327Protocol.Iso142304KwpSlow:
            case Elm327Protocol.Iso142304KwpFast:
                return ObdiiProtocol.ISO14230;

            case Elm327Protocol.Iso157564Can11Bit500K:
            case Elm327Protocol.Iso157564Can29Bit500K:
            case Elm327Protocol.Iso157564Can11Bit250K:
            case Elm327Protocol.Iso157564Can29Bit250K:
                return ObdiiProtocol.ISO15765;

            case Elm327Protocol.Iso91412:
                return ObdiiProtocol.ISO9141;

            case Elm327Protocol.Saej1850Pwm:
                return ObdiiProtocol.SAEJ1850PWM;

            case Elm327Protocol.Saej1850Vpw:
                return ObdiiProtocol.SAEJ1850VPW;

            default:
                throw new ArgumentOutOfRangeException(string.Format("VelbebexDiagnostics is not aware of the obdii protocol: {0}", elm327Protocol));
        }
    }

    public string Tx { get { return "AT DPN"; } }

    public bool ParseRx(string[] responseLines)
    {
        if (responseLines != null)
        {
            if (!string.IsNullOrEmpty(responseLines[responseLines.Length - 1]))
            {
                return this.ParseVehicleProtocol(responseLines[responseLines.Length - 1]);
            }
        }

        return false;
    }

    private bool ParseVehicleProtocol(string line)
    {
        if (line.Length > 0)
        {
            // Longer lines are rejected; a lone "A" passes this check but fails on line[1] and is
            // caught below.
            if (line.Length <= 2)
            {
                try
                {
                    int protocol = 0;
                    if (line[0] == ('A'))
                    {
                        protocol = int.Parse(line[1].ToString(Thread.CurrentThread.CurrentUICulture));
                    }
                    else
                    {
                        protocol = int.Parse(line[0].ToString(Thread.CurrentThread.CurrentUICulture));
                    }

                    // The cast does not check the range, so a number with no named member reaches
                    // the default branch of the mapping.
                    Elm327Protocol elm327Protocol = (Elm327Protocol)protocol;

                    this.Result = GetObdiiProtocolFrom(elm327Protocol);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        return false;
    }
}
