using BrivaVik.Units;
using System;

namespace Velbebex.Automotive.DSP
{
    /// <summary>Class for a sample rate unit expressed in samples per second (S/s).</summary>
    public class UnitRate : SIDerivedUnit
    {
        #region Constructors
        /// <summary>Initializes a new instance of the UnitRate class.</summary>
        public UnitRate() : base(new UnitRateBase())
        {
        }

        /// <summary>Initializes a new instance of the UnitRate class with the specified value.</summary>
        public UnitRate(double value) : base(new UnitRateBase(), value)
        {
        }

        /// <summary>
        /// Clones can arrive without a unit base, so a new UnitRateBase is made for them.
        /// </summary>
        private UnitRate(UnitRate value) : base(value) // Copy constructor
        {
            if (_unitBase == null)
                _unitBase = new UnitRateBase();
        }
        #endregion

        #region Properties
        /// <summary>Gets the base definition and conversion factors of the SI unit.</summary>
        protected override UnitBase UnitBase
        {
            get { return _unitBase; }
        }
        #endregion

        #region Operators
        /// <summary>Defines an explicit conversion of a UnitRate object to a double value.</summary>
        public static explicit operator double(UnitRate u)
        {
            return u.Value;
        }
        /// <summary>Defines an explicit conversion of a double value to a UnitRate object.</summary>
        public static explicit operator UnitRate(double value)
        {
            return new UnitRate(value);
        }

        // Addition, Subtraction and Negation Operators
        /// <summary>Defines an unsupported operator.</summary>
        public static UnitRate operator -(UnitRate t)
        {
            throw new NotImplementedException();
        }
        /// <summary>Defines an unsupported operator.</summary>
        public static SIUnit operator ~(UnitRate t)
        {
            throw new NotImplementedException();
        }
        /// <summary>Returns the value produced by adding the value of two specified UnitRate objects together.</summary>
        public static UnitRate operator +(UnitRate t0, UnitRate t1)
        {
            return new UnitRate(t0.Value + t1.Value);
        }
        /// <summary>Returns the value produced by subtracting one specified UnitRate objects from another.</summary>
        public static UnitRate operator -(UnitRate t0, UnitRate t1)
        {
            return new UnitRate(t0.Value - t1.Value);
        }

        // Multiplication and Division Operators
        /// <summary>Defines an unsupported operator.</summary>
        public static SIUnit operator *(UnitRate t0, UnitRate t1)
        {
            throw new NotImplementedException();
        }
        /// <summary>Returns the value produced by dividing two specified UnitRate objects</summary>
        public static SIUnit operator /(UnitRate t0, UnitRate t1)
        {
            return new SIUnit(t0.Value / t1.Value);
        }
        #endregion

        #region Methods
        /// <summary>Creates a new object that is a copy of the current instance.</summary>
        protected override object clone()
        {
            return new UnitRate(this);
        }
        #endregion

        /// <summary>Defines the base definition and conversion factors of the SI unit.</summary>
        [Serializable]
        public class UnitRateBase : SIDerivedUnitBase
        {
            /// <summary>Initializes a new instance of the UnitRate.UnitRateBase class.</summary>
            public UnitRateBase()
                : base(
                '\u01C6', // Unicode 'Latin small letter dz with caron' (01C6).
                "Samples per Second", // Unit name.
                "S/s", // Plural of unit name.
                "S/s")
            { // Symbol.
            }

            /// <summary>Creates an instance of the UnitRate class.</summary>
            public override Unit Create()
            {
                return new UnitRate();
            }
            /// <summary>Creates an instance of the UnitRate class with the specified value.</summary>
            public override Unit Create(double value)
            {
                return new UnitRate(value);
            }
        }
    }

}
