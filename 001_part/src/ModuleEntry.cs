/// <summary>
/// Holds the record for one permitted module as plain strings, set and read through paired
/// accessors with no checks. Of these values, the module check reads only the platform, the
/// expected upper-case hex HMAC and the key that hash is computed with.
/// </summary>
public class ModuleEntry
{
	private string _name;
	private string _version;
	private string _culture;
	private string _platform;
	private string _hash;
	private string _key;

	public string GetName()
	{
		return _name;
	}

	public void SetName(string value)
	{
		_name = value;
	}

	public string GetVersion()
	{
		return _version;
	}

	public void SetVersion(string value)
	{
		_version = value;
	}

	public string GetCulture()
	{
		return _culture;
	}

	public void SetCulture(string value)
	{
		_culture = value;
	}

	public string GetPlatform()
	{
		return _platform;
	}

	public void SetPlatform(string value)
	{
		_platform = value;
	}

	public string GetHash()
	{
		return _hash;
	}

	public void SetHash(string value)
	{
		_hash = value;
	}

	public string GetKey()
	{
		return _key;
	}

	public void SetKey(string value)
	{
		_key = value;
	}
}
