/*
 * Reads an address and a CAN ID size from the child nodes of a definition-tree node, validates
 * them once in the constructor and exposes them read-only, keeping the node for reference.
 */
using QuavoRix;
using Velbebex.Automotive.AdvancedConfiguration.Iso15765;
using Velbebex.Automotive.Exceptions;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;

namespace Velbebex.Automotive.VehicleTypeDefinitions.PassThru
{
    public class FunctionalRequestAddress
    {
        private readonly CanIdSize _canIdSize;
        private readonly int _address;
        private readonly NamedNode _associatedNode;

        public FunctionalRequestAddress(NamedNode associatedNode)
        {
            _associatedNode = associatedNode;

            var sAddress = AssociatedNode.ChildNodes.GetNodeValue("Address");
            var sCanIdSize = AssociatedNode.ChildNodes.GetNodeValue("CanIdSize");
            // Parsing runs only when Global.Assigned accepts both strings. Otherwise nothing is
            // thrown and Address and CanIdSize keep their type defaults: 0 and the enum's zero
            // value.
            if (Global.Assigned(sAddress, sCanIdSize))
            {
                // The size is parsed before the address, so a definition with both values bad
                // reports the CAN ID size error.
                if (!ConfigurationValueConversion.TryParseCanIdSize(sCanIdSize, out _canIdSize))
                {
                    throw new
                        VehicleTypeDefinitionInvalidException("CAN ID size not understood in functional request address (" +
                                                              sCanIdSize + ").");
                }

                if (!sAddress.TryParseHexOrDecimal(out _address))
                {
                    throw new VehicleTypeDefinitionInvalidException("Address not understood in functional request address (" +
                                                                    sAddress + ".");
                }
            }
        }

        public int Address
        {
            get { return _address; }
        }

        public CanIdSize CanIdSize
        {
            get { return _canIdSize; }
        }

        public NamedNode AssociatedNode
        {
            get { return _associatedNode; }
        }
    }
}
