/*
 * Predicate deciding whether a given named node matches.
 */
namespace Velbebex.Automotive.VehicleTypeDefinitionHandling
{
    public delegate bool NodeNameAndValueMatchingFunction(VehicleTypeDefinitionTrees.NamedNode nodeToTest);
}
