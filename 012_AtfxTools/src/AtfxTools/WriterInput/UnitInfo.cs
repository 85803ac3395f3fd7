/*
 * Immutable unit setting: a short unit name with a factor and an offset. They default to 1 and 0
 * when omitted, and no value is validated.
 */
namespace AtfxTools.WriterInput
{
    public class UnitInfo
    {
        private readonly string _unitShortName;
        private readonly double _factor;
        private readonly double _offset;

        public UnitInfo(string unitShortName, double factor = 1d, double offset = 0d)
        {
            this._unitShortName = unitShortName;
            this._factor = factor;
            this._offset = offset;
        }

        public string UnitShortName => _unitShortName;

        public double Factor => _factor;

        public double Offset => _offset;
    }
}
