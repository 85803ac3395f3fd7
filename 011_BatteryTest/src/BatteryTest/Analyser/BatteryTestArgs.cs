/*
 * Holds the inputs for one battery test: the captured voltage and current signals, optional extra
 * voltage signals, and the battery settings (type, system voltage, rating unit, reference CCA,
 * ambient temperature). Default fills the settings from presets and stamps the capture time, but
 * leaves every signal null, so the signals must be assigned before analysis. The temperature is
 * stored in whichever unit the Fahrenheit flag names. The derived Celsius and Fahrenheit
 * properties convert on read and change no state. ChangeUnitsOfCurrentTemperature converts the
 * stored value and flips the flag together. Two static helpers turn signals into SignalF, cutting
 * them at the first sample equal to -32768.
 */
using BatteryTest.Batteries;
using BrivaVik.Filters;
using BrivaVik.Signals;
using System;

namespace BatteryTest.Analyser
{
    public class BatteryTestArgs
    {
        private DateTime captureTime;

        private Signal voltage;

        private Signal current;

        /// <summary>
        /// May be null. ExtraVoltagesProcessor treats a null array, or any null element in it, as
        /// having no extra signals at all.
        /// </summary>
        private Signal[] extraVoltage;

        private bool extendedDropTestNeeded;

        /// <summary>
        /// Names the unit of currentTemperature: true means Fahrenheit and false means Celsius. The
        /// two must only change together, as ChangeUnitsOfCurrentTemperature does.
        /// </summary>
        private bool currentTemperatureIsInDegreesFahrenheit;
        private SystemVoltage batterySystemVoltage;
        private Batteries.Battery batteryType;
        private double currentTemperature;
        private int referenceCCA;
        private BatteryRatingUnits batteryRatingUnit;
        /// <summary>
        /// Builds a new instance on every get, so callers can change the result without affecting
        /// one another. CaptureTime is taken at the moment of access. The signals stay null.
        /// </summary>
        public static BatteryTestArgs Default
        {
            get
            {
                return new BatteryTestArgs()
                {
                    BatteryRatingUnit = BatteryPresets.RatingUnits[0],
                    BatteryType = BatteryPresets.LeadAcid,
                    BatterySystemVoltage = SystemVoltage.Volts12,
                    CurrentTemperature = 20,
                    CurrentTemperatureIsInDegreesFahrenheit = false,
                    ReferenceCCA = BatteryTestForm.DefaultReferenceCca,
                    CaptureTime = DateTime.Now,
                    ExtendedDrop = false
                };
            }
        }

        public DateTime CaptureTime
        {
            get
            {
                return this.captureTime;
            }
            set
            {
                this.captureTime = value;
            }
        }

        public Signal BatteryVoltage
        {
            get
            {
                return this.voltage;
            }
            set
            {
                this.voltage = value;
            }
        }

        public Signal BatteryCurrent
        {
            get
            {
                return this.current;
            }
            set
            {
                this.current = value;
            }
        }

        public Signal[] ExtraVoltage
        {
            get
            {
                return this.extraVoltage;
            }
            set
            {
                this.extraVoltage = value;
            }
        }

        public bool ExtendedDrop
        {
            get
            {
                return this.extendedDropTestNeeded;
            }
            set
            {
                this.extendedDropTestNeeded = value;
            }
        }

        public bool CurrentTemperatureIsInDegreesFahrenheit
        {
            get
            {
                return this.currentTemperatureIsInDegreesFahrenheit;
            }
            set
            {
                this.currentTemperatureIsInDegreesFahrenheit = value;
            }
        }

        /// <summary>
        /// Simply the negation of the Fahrenheit flag, so exactly one of the two unit flags is true
        /// at any time.
        /// </summary>
        public bool CurrentTemperatureIsInDegreesCelsius { get => !CurrentTemperatureIsInDegreesFahrenheit; }

        /// <summary>
        /// Converts only when the stored value is in the other unit. The stored temperature and its
        /// flag are left untouched; the next line mirrors this for Fahrenheit.
        /// </summary>
        public double CurrentTemperatureInDegreesCelsius => CurrentTemperatureIsInDegreesFahrenheit ? UnitConversion.ConvertFahrenheitToCelsius(CurrentTemperature) : CurrentTemperature;
        public double CurrentTemperatureInDegreesFahrenheit => CurrentTemperatureIsInDegreesFahrenheit ? CurrentTemperature : UnitConversion.ConvertCelsiusToFahrenheit(CurrentTemperature);
        public SystemVoltage BatterySystemVoltage
        {
            get
            {
                return this.batterySystemVoltage;
            }
            set
            {
                this.batterySystemVoltage = value;
            }
        }

        public Batteries.Battery BatteryType
        {
            get
            {
                return this.batteryType;
            }
            set
            {
                this.batteryType = value;
            }
        }

        public double CurrentTemperature
        {
            get
            {
                return this.currentTemperature;
            }
            set
            {
                this.currentTemperature = value;
            }
        }

        public int ReferenceCCA
        {
            get
            {
                return this.referenceCCA;
            }
            set
            {
                this.referenceCCA = value;
            }
        }
        public BatteryRatingUnits BatteryRatingUnit
        {
            get
            {
                return this.batteryRatingUnit;
            }
            set
            {
                this.batteryRatingUnit = value;
            }
        }

        /// <summary>
        /// Returns true only when the unit actually changes, after the stored value has been
        /// converted to the new unit. Asking for the unit already in use returns false and leaves
        /// the value as it was. The flag is set before the conversion, which is harmless because
        /// the conversion reads only CurrentTemperature.
        /// </summary>
        public bool ChangeUnitsOfCurrentTemperature(bool changeToDegreesFahrenheit)
        {
            if (changeToDegreesFahrenheit)
            {
                if (CurrentTemperatureIsInDegreesCelsius)
                {
                    this.CurrentTemperatureIsInDegreesFahrenheit = true;
                    this.CurrentTemperature = UnitConversion.ConvertCelsiusToFahrenheit(this.CurrentTemperature);
                    return true;
                }
            }
            else
            {
                if (this.CurrentTemperatureIsInDegreesFahrenheit)
                {
                    this.CurrentTemperatureIsInDegreesFahrenheit = false;
                    this.CurrentTemperature = UnitConversion.ConvertFahrenheitToCelsius(this.CurrentTemperature);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// When the signal is a SignalS, drops every sample from the first one equal to -32768
        /// onward, then converts whatever is left to a float signal.
        /// </summary>
        private static SignalF ConvertBatteryVoltageSignalToSignalF(Signal signal)
        {
            SignalS signalS = signal as SignalS;
            if (signalS != null)
            {
                signalS.UnwrapC();
                // The argument to TruncateRight is the count of samples from i to the end. For
                // example, a hit at i = 600 in a 1000-sample signal passes 400, keeping samples 0
                // to 599.
                for (int i = 0; i < signal.Length; i++)
                {
                    if (signalS.Data[i] == -32768)
                    {
                        signal.TruncateRight(signalS.Length - i);
                        break;
                    }
                }
            }
            return SignalF.Convert(signal);
        }

        private static SignalF ConvertBatteryCurrentSignalToSignalF(Signal signal)
        {
            SignalS signalS = signal as SignalS;
            if (signalS != null)
            {
                signalS.UnwrapC();
                for (int i = 0; i < signalS.Length; i++)
                {
                    if (signalS.Data[i] == -32768)
                    {
                        signalS.TruncateRight(signalS.Length - i);
                        break;
                    }
                }
                // Inverts the signal when the midpoint of its Y range is below -40, so that
                // current reads mostly positive. For example, a range of -300 to 10 has a midpoint
                // of -145 and is inverted. This is the same rule SignalsInitialProcessor applies.
                if ((signalS.RangeY.Low + signalS.RangeY.High) / 2 < -40)
                {
                    signal.Invert();
                }
            }
            return SignalF.Convert(signalS);
        }
    }
}
