/*
 * Immutable pair of two file name strings fixed at construction. Neither is validated, so null or
 * empty values pass through unchanged to callers.
 */
namespace AtfxTools
{
    public class AtfxFilenames
    {
        private readonly string _AftxFilename;
        private readonly string _SupplementalDataFilename;

        public AtfxFilenames(string aftxFilename, string supplementalDataFilename)
        {
            _AftxFilename = aftxFilename;
            _SupplementalDataFilename = supplementalDataFilename;
        }

        public string AftxFilename
        {
            get { return _AftxFilename; }
        }

        public string SupplementalDataFilename
        {
            get { return _SupplementalDataFilename; }
        }
    }
}
