/*
 * Pairs a data identifier with the bytes returned for it; the array is kept as the reference
 * passed in.
 */
namespace Velbebex.Automotive.OBD.J2534.UnifiedDiagnosticServices
{
    public class UdsDidResponseData
    {
        private readonly byte[] _responseData;

        private readonly int _did;
        public UdsDidResponseData(int did, byte[] didValue)
        {
            _did = did;
            _responseData = didValue;
        }

        public int Did => _did;
        public byte[] ResponseData => _responseData;
    }
}
