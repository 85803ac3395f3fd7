/*
 * Declares a contract for items identified by a single string Eid.
 */
using Velbebex.Automotive.Iso22900.Files;

namespace Velbebex.Automotive.Iso22900.Files
{
    public interface IReferenceItem
    {
        string Eid { get; }
    }
}
