using System;
using System.Drawing;
using PropshaftBalancing.Config.Interfaces;

namespace PropshaftBalancing.WeightPlacement
{
    /// <summary>
    /// Base of the placements whose weights may go at any angle (free weights and jubilee clamps),
    /// labelled in the configured angle unit: degrees, or millimetres round the shaft from the zero
    /// mark.
    /// </summary>
    public class FreePlacementBase : WeightPlacementBase
    {
        public FreePlacementBase(IBalanceConfig config)
            : base(config)
        {
        }

        /// <summary>
        /// The trial weight is shown in the same colour as the nut placement's selected position.
        /// </summary>
        protected Color TrialWeightColor => Color.Red;

        /// <summary>
        /// The correction weights are shown in the same colour as the nut placement's placed nuts.
        /// </summary>
        protected Color CalibrationWeightColor => Color.LightGreen;

        /// <summary>
        /// Turns an angle in degrees into a position from the zero mark, 0 to 360 degrees or 0 to
        /// the circumference in millimetres. Example: 90° on a 400 mm circumference is 100 mm.
        /// </summary>
        protected double Scale(double degrees)
        {
            double turn = degrees / 360.0;
            turn -= Math.Floor(turn);
            return Config.AngleUnit == ImbalanceAngleUnit.Degrees ? turn * 360.0 : turn * Config.Circumference;
        }
    }
}
