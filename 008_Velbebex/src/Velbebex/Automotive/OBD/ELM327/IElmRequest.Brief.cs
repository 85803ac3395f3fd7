/*
 * An ELM command: the Tx text to send and a parser for reply lines.
 */
namespace Velbebex.Automotive.OBD.ELM327
{
    public interface IElmRequest
    {
        string Tx { get; }

        bool ParseRx(string[] rx);
    }
}
