/*
 * Computes the wheel-speed vibration frequency for one order, either from road speed and the
 * driven tire or from engine speed through the selected gear and axle ratio. The controller's
 * Powertrain supplies the tires, gear ratios and drive type. GetDivisor and GetTire choose the
 * axle data from the engine position and which wheels are driven. CanCalculate holds only when
 * both tires are assigned and their circumferences match.
 */
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.VehicleDetails;
using System;

namespace NoiseVibrationHarshness.Vibrations
{
    public class WheelVibration : Vibration
    {
        private const string TroubleshootingUrl = "5-2-nvh-wheel.html";

        public WheelVibration(float order, VibrationController vibrationController) : base(order, vibrationController)
        {
        }

        #region Properties (5) 

        public override string DisplayName
        {
            get { return MelnoZa.Common.Properties.Resources.VibrationType_Wheel; }
        }

        public override VibrationType Type
        {
            get { return VibrationType.WheelVibration; }
        }

        public override bool CanCalculate
        {
            get { return VibrationController.FrontAndRearWheelsHaveSameCircumference; }
        }

        public override string ToolTipHeader
		{
			get
			{
				// (int)Order truncates, so a fractional order uses the header of its whole part.
				switch ((int)Order)
				{
                    case 1:
                        return Resources.WheelFirstOrderHeader;
                    case 2:
                        return Resources.WheelSecondOrderHeader;
                    case 3:
                        return Resources.WheelThirdOrderHeader;
                    case 4:
                        return Resources.WheelFourthOrderHeader;
					default:
                        return Resources.WheelSpeedRelatedHeader;
				}
			}
		}

        public override string Tag
		{
			get { return Resources.WheelVibrationTypeShortName + Order; }
		}

	    protected override string ToolTipTextUndecorated
	    {
		    get
		    {
				// Unlike the header, order 4 has no text of its own and falls through to the
				// general wheel tip.
				switch ((int)Order)
				{
                    case 1:
                        return Resources.WheelFirstOrderTipText;
                    case 2:
                        return Resources.WheelSecondOrderTipText;
                    case 3:
                        return Resources.WheelThirdOrderTipText;
					default:
                        return Resources.WheelSpeedRelatedTipText;
				}
			}
	    }

        #endregion Properties 

        #region Methods (2) 

        // Public Methods (2) 

        public static double CalculateWheelFrequency(VibrationController controller, double rpm, int gear, float order)
        {
            // Gear 0 gives 0, and a gear beyond the ratio list gives -1. Otherwise the frequency
            // is rpm / (divisor * gear ratio) * order; for example, 3000 rpm, divisor 3.5, ratio
            // 1.0 and order 2 give about 1714.3. A zero ratio gives 0, and a NaN or infinite
            // result, such as one from a zero divisor, gives -1.
            if (gear < 0)
                throw new ArgumentException(string.Format("Gear number {0} is invalid", gear), "gear");

            if (gear == 0)
                return 0;

            var gears = controller.Powertrain.Transmission.GearRatios;

            if (gears.Count < gear)
                return -1;

            // Gears are numbered from 1, while the ratio list is indexed from 0.
            int engineGearIndex = gear - 1;

            double divisor = GetDivisor(controller.Powertrain);

            double wheelGearRatioFrequency = gears[engineGearIndex] == 0 ? 0 : rpm / (divisor * gears[engineGearIndex]);

            double tempFrequency = wheelGearRatioFrequency * order;

            return (!Double.IsNaN(tempFrequency) && !Double.IsInfinity(tempFrequency)) ? tempFrequency : -1;
        }

        public override string GetHelpLink()
        {
            return TroubleshootingUrl;
        }

        /// <summary>
        /// A non-negative road speed uses the tire formula, order * mph * 5280 / circumference /
        /// 60, scaled by the tire correction; for example, order 1, 60 mph, circumference 6.6 and
        /// correction 1 give 800. A negative road speed selects the gear-based calculation instead.
        /// </summary>
        public override double Calculate(double engineRpm, double roadSpeedInMph, int gear)
        {
            if (roadSpeedInMph >= 0)
            {
                var tire = GetTire(VibrationController.Powertrain);

                return (Order * roadSpeedInMph * 5280 / tire.Circumference / 60) * tire.TireCorrection;
            }
            else
            {
                return CalculateWheelFrequency(VibrationController, engineRpm, gear, Order);
            }
        }

        #endregion Methods 

        #region Functions (2) 

        // Private Methods (2) 
		private static double GetDivisor(IPowertrain powertrain)
		{
			// For a front engine, returns the final drive ratio when the rear wheels are not
			// driven, otherwise the differential ratio. For any other engine position, returns the
			// final drive ratio when the front wheels are not driven, otherwise the differential
			// ratio.
			if (powertrain.Engine.Position == EnginePosition.Front)
            {
                if (!powertrain.Transmission.DriveType.RearWheelsAreDriven())
                {
                    return powertrain.Transmission.FinalDriveRatio1to4;
                }

                return powertrain.Transmission.DifferentialRatio;
            }

            if (!powertrain.Transmission.DriveType.FrontWheelsAreDriven())
            {
                return powertrain.Transmission.FinalDriveRatio1to4;
            }

            return powertrain.Transmission.DifferentialRatio;
		}

	    private static Tire GetTire(IPowertrain powertrain)
		{
            // Follows the same branching as GetDivisor. A front engine that drives only the front
            // wheels gives the front tire, and any other front-engine drive gives the rear tire.
            // For other engine positions, the rear tire is used unless the front wheels are
            // driven.
            if (powertrain.Engine.Position == EnginePosition.Front)
            {
                if (!powertrain.Transmission.DriveType.RearWheelsAreDriven())
                {
                    return powertrain.FrontTire;
                }

                return powertrain.RearTire;
            }

            if (!powertrain.Transmission.DriveType.FrontWheelsAreDriven())
            {
                return powertrain.RearTire;
            }

            return powertrain.FrontTire;
        }

        #endregion Functions 
    }
}
