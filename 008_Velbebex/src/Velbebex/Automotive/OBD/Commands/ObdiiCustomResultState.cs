/*
 * Outcome of reading a custom PID; NoResultRetrievedYet (0) is the default before any read.
 */
namespace Velbebex.Automotive.OBD.Commands
{
    public enum ObdiiCustomResultState
    {
        NoResultRetrievedYet = 0,
        ValueRetrievedSuccessfully = 1,
        PidNotSupportedByDevice = 2,
        TooFewBytesInResponse = 3,
        EmptyFormula = 4,
        ArithmeticError = 5,
        Error = 6
    }
}
