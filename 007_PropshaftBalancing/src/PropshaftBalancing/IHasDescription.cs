/*
 * Exposes a description text together with image bytes.
 */
namespace PropshaftBalancing 
{
    internal interface IHasDescription
    {
        string Description { get; }
        byte[] ImageBytes { get; }
    }
}
