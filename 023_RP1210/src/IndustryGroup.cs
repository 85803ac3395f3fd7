namespace RP1210
{
	/// <summary>
	/// A list of possible industry groups 
	/// </summary>
	public enum IndustryGroup
	{
		/// <summary>
		/// Generic or global support for a driver
		/// </summary>
		Global = 0,

		/// <summary>
		/// Support for an on highway device
		/// </summary>
		OnHighwayEquipment = 1,

		/// <summary>
		/// Supports agricultural and forestry equipment devices
		/// </summary>
		AgriculturalAndForestryEquipment = 2,

		/// <summary>
		/// Supports construction equipment devices
		/// </summary>
		ConstructionEquipment = 3,

		/// <summary>
		/// Supports marine equipment devices
		/// </summary>
		Marine = 4,
		
		/// <summary>
		/// Supports stationary industrial process control equipment. 
		/// This is NOT on highway or other classes of vehicles.
		/// </summary>
		IndustrialProcessControlStationary = 5
	}
}
