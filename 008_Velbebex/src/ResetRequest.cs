/*
 * Sends the reset command and stores the last reply line as Result. OpenSerialPort treats a
 * non-empty last line as proof that an adapter answered and keeps Result as the device name.
 */
using Velbebex.Automotive.OBD.ELM327;

internal class ResetRequest : IElmOutputRequest<string>
{
    public ResetRequest()
    {
        this.Tx = "AT Z";
    }

    private string message;
    public string Tx
    {
        get { return this.message; }
        private set { this.message = value; }
    }

    private string result;
    public string Result
    {
        get { return this.result; }
        private set { this.result = value; }
    }

    public bool ParseRx(string[] responseLines)
    {
        if (responseLines != null)
        {
            return !string.IsNullOrEmpty(this.Result = responseLines[responseLines.Length - 1]);
        }

        return false;
    }
}
