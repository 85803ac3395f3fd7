/*
 * A category in the vehicle definition tree that holds vehicle types and subcategories. Searches
 * walk depth first: a category's own vehicle types, then each subcategory in turn, stopping as
 * soon as the visitor returns false.
 */
using QuavoRix;
using Velbebex.Automotive.VehicleTypeDefinitions.PassThru;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VCI = Velbebex.Automotive.VehicleCommunicationInterfaceDetection.VehicleCommunicationInterface;

namespace Velbebex.Automotive.VehicleTypeDefinitions.General
{
    public class VehicleCategory : VehicleOrCategory
    {
        private readonly ReadOnlyCollection<VehicleType> vehicleTypes;

        private readonly ReadOnlyCollection<VehicleCategory> categories;

        internal VehicleCategory(NamedNode node, string name, VehicleType[] vehicleTypes, VehicleCategory[] categories)
            : base(node, name) {
            this.vehicleTypes = vehicleTypes.AsReadOnly();
            this.categories = categories.AsReadOnly();
        }

        public ReadOnlyCollection<VehicleType> VehicleTypes {
            get { return vehicleTypes; }
        }

        public ReadOnlyCollection<VehicleCategory> Categories {
            get { return categories; }
        }

        /// <summary>
        /// Returns false as soon as function returns false for any type, and true after visiting
        /// all of them; with recursion off, only the direct vehicle types are seen.
        /// </summary>
        public bool ForEachVehicleType(bool includeCategoriesRecursively, Func<VehicleType, bool> function) {
            foreach (VehicleType vehicleType in this.VehicleTypes) {
                if (!function(vehicleType)) {
                    return false;
                }
            }
            if (includeCategoriesRecursively) {
                foreach (VehicleCategory category in Categories) {
                    if (!category.ForEachVehicleType(true, function)) {
                        return false;
                    }
                }
            }
            return true;
        }

        public bool VehicleTypeExistsWhere(bool includeCategoriesRecursively, Predicate<VehicleType> matchFunction) {
            bool result = false;
            ForEachVehicleType(includeCategoriesRecursively, delegate (VehicleType vehicleType) {
                result |= matchFunction(vehicleType);
                // Returning false after the first match stops the walk, so later types are not
                // tested; an empty category yields false.
                return !result;
            });
            return result;
        }

        /// <summary>
        /// Only J2534 interfaces can give true, when some vehicle type in reach has a pass-thru
        /// connection; ELM, RP1210 or any other interface always gives false.
        /// </summary>
        public bool ContainsVciConnectableVehicle(VCI vci, bool includeCategoriesRecursively = true) {
            bool result = false;
            if (vci is VehicleCommunicationInterfaceDetection.J2534VehicleCommunicationInterface) {
                bool condition = VehicleTypeExistsWhere(includeCategoriesRecursively, delegate (VehicleType vehicleType) {
                    return vehicleType.Connections.Any(delegate (Connection connection) {
                        return connection is PassThruConnection;
                    });
                });
                result |= condition;
            }
            return result;
        }
    }
}
