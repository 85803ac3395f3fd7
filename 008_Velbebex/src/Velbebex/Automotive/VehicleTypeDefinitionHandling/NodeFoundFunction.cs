/*
 * Callback receiving the searched path, the found node and the nodes along the path.
 */
namespace Velbebex.Automotive.VehicleTypeDefinitionHandling
{
    public delegate bool NodeFoundFunction(string originalPath, VehicleTypeDefinitionTrees.NamedNode foundNode, VehicleTypeDefinitionTrees.NamedNode[] nodesInPath);
}
