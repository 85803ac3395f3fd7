/*
 * Sends the echo-off command and reports success for any reply, including null, so it never fails
 * its caller.
 */
using Velbebex.Automotive.OBD.ELM327;

internal class EchoOffRequest : IElmRequest
{
    private readonly string data;
    public EchoOffRequest()
    {
        this.data = "AT E0";
    }

    public string Tx { get { return this.data; } }

    public bool ParseRx(string[] strings)
    {
        return true;
    }
}
