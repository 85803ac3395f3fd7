/*
 * Sends the ELM327 command AT SP 0 and accepts any reply as success.
 */
using Velbebex.Automotive.OBD.ELM327;

internal class AutoProtocolSelectRequest : IElmRequest
{
    public string Tx => "AT SP 0";

    public bool ParseRx(string[] rxStringParts)
    {
        return true;
    }
}
