namespace MelnoZa.Common
{
	/// <summary>
	/// Marks the propshaft balancing plugins, which the host refuses on unsupported devices and
	/// lets load only after the intelligent probe check has passed.
	/// </summary>
	public interface IPropshaftBalancingPlugin
	{
	}
}
