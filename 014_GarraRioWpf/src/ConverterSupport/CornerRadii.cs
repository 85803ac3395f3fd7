/*
 * Static integer corner radii, each read once from IntLookup.bqw with a fixed argument when the
 * class is first used.
 */
namespace ConverterSupport;

internal static class CornerRadii
{
	public static int CornerRadiusCircle = IntLookup.bqw(18);

	public static int CornerRadiusLarge = IntLookup.bqw(15);

	public static int CornerRadiusNormal = IntLookup.bqw(5);

	public static int CornerRadiusSmall = IntLookup.bqw(3);

	public static int CornerRadiusNone = IntLookup.bqw(1);
}
