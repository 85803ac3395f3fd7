/*
 * Deep-copy contract; covariance lets derived-type copiers stand in for base-type ones.
 */
namespace MelnoZa.Common
{
	public interface IDeepCopyable<out T>
	{
		T DeepCopy();
	}
}
