/*
 * False and true as 0 and 1 in several numeric types; the char pair holds the digit characters '0'
 * and '1', not the codes 0 and 1.
 */
namespace Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices
{
    public static class BooleanConstants
    {
        public const int FalseAsInt = 0;
        public const int TrueAsInt = 1;
        public const long FalseAsInt64 = 0L;
        public const long TrueAsInt64 = 1L;
        public const float FalseAsSingle = 0.0f;
        public const float TrueAsSingle = 1.0f;
        public const double FalseAsDouble = 0.0;
        public const double TrueAsDouble = 1.0;
        public const char FalseAsChar = '0';
        public const char TrueAsChar = '1';
    }
}
