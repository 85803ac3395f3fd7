/*
 * Immutable pair holding an array of vehicle types and an array of vehicle categories; the getters
 * return the same array references, so callers can still change elements.
 */
using Velbebex.Automotive.VehicleTypeDefinitions.General;

internal readonly struct VehicleCatalog
{
	private readonly VehicleType[] vehicleTypes;

	private readonly VehicleCategory[] categories;

	public VehicleCatalog(VehicleType[] vehicleTypes, VehicleCategory[] categories)
	{
		this.vehicleTypes = vehicleTypes;
		this.categories = categories;
	}

	public VehicleType[] VehicleTypes
	{
		get { return vehicleTypes; }
	}

	public VehicleCategory[] Categories
	{
		get { return categories; }
	}
}
