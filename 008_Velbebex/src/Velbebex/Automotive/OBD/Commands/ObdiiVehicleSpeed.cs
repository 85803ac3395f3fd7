/*
 * Implements the vehicle speed PID, whose single data byte is evaluated with a Flee formula chosen
 * by unit. The byte is used as it is when Units.Name matches the Kph unit and is multiplied by a
 * fixed factor otherwise. The formula is recompiled on each response, so a unit change takes
 * effect on the next one.
 */
using System;
using System.Globalization;
using BrivaVik.Units;
using PSE = TorleLia.BrivaVik.Core.Units.RoadSpeedUnits;

namespace Velbebex.Automotive.OBD.Commands
{
    public class ObdiiVehicleSpeed : ObdiiBase<double>
    {
        // Note: need to convert to KPH to work correctly with the vehicleSpeed cutoff
        public const double MaxSpeed = 255;

        public ObdiiVehicleSpeed(UnitBase units)
        {
            Units                      = units;
            // Declares A as an Int32 so the variable exists in the context before any formula is
            // compiled.
            Context.Variables["A"] = (Int32)1;
        }

        #region public override uint TimeoutInMilliseconds
        public override uint TimeoutInMilliseconds
        {
            get { return 150; }
        }
        #endregion

        #region public override ObdiiMode TestMode
        public override ObdiiMode TestMode
        {
            get { return ObdiiMode.Mode1; }
        }

        #endregion

        #region public override byte Pid
        public override byte Pid
        {
            get { return (byte)ObdiiPid.VehicleSpeed; }
        }
        #endregion

        #region public override string Name
        public override string Name
        {
          get { return "Vehicle speed"; }
        }
        #endregion

        #region public override string Formula
        public override string Formula
        {
            get
            {
                if (Units.Name == PSE.Kph.Name)
                {
                    return "A";
                }
                else
                {
                    // The factor is formatted with the invariant culture so the formula always
                    // uses a dot as its decimal separator, whatever the machine's locale.
                    return "A*" + 0.62137119223733.ToString(CultureInfo.InvariantCulture);
                }
            }
        }
        #endregion

        #region public override void InterpretRawResponseData(byte[] response)
        public override void InterpretRawResponseData(byte[] response)
        {
            // Recompiled on every call because Formula depends on Units, which can change after
            // construction.
            GenericExpression              = Context.CompileGeneric<double>(Formula);
            // Needs at least three bytes; response[2] is the only data byte read, and in the Kph
            // case a value of 100 gives 100.
            Context.Variables["A"] = ((int)response[2]);
            Result                         = GenericExpression.Evaluate();
        }
        #endregion

        #region public override bool Equals(object obj)
        public override bool Equals(object obj)
        {
            // Any two instances are equal whatever their unit.
            if (obj is ObdiiVehicleSpeed && this.Pid == (byte)ObdiiPid.VehicleSpeed)
            {
                return true;
            }

            return false;
        }
        #endregion

        #region public override int GetHashCode()
        public override int GetHashCode()
        {
            return -420439790 + this.Pid.GetHashCode();
        }
        #endregion
    }
}
