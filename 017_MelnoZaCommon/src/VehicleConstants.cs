/*
 * Shared string constants: lowercase keys for make, model, engine, name, type, value, version and
 * id entries, plus a backup suffix.
 */
namespace MelnoZa.Common
{
	public class VehicleConstants
	{
		public VehicleConstants ()
		{
		}
		
		public const string KeyMake = "make";
		public const string KeyMakes = "makes";
		public const string KeyModel = "model";
		public const string KeyModels = "models";
		public const string KeyEngine = "engine";
		public const string KeyEngines = "engines";
		public const string KeyName = "name";
		public const string KeyType = "type";
		public const string KeyValue = "value";
		public const string KeyVehicleLib = "vehiclelibrary";
		public const string KeyVersion = "version";
		public const string KeyId = "id";

		/// <summary>
		/// The leading dot is included, so the value can be appended directly to a file name.
		/// </summary>
		public const string FileExtBackup = ".backup";
	}
}
