/*
 * ELM request that also exposes a typed result; covariant in T.
 */
namespace Velbebex.Automotive.OBD.ELM327
{
    public interface IElmOutputRequest<out T> : IElmRequest
    {
        T Result { get; }
    }
}
