using System;
using BrivaVik.Units;

namespace Velbebex.Automotive.DSP
{
    /// <summary>
    /// Representation of a Order SIUnit derived Unit object value </summary>
    public class Order : SIDerivedUnit
    {
        private readonly UnitBase unitBase;

        /// <summary>
        /// This uses the base passed in, which need not be OrderBase.
        /// </summary>
        public Order(UnitBase unitBase, double value) : base(value)
        {
            this.unitBase = unitBase;
        }

        /// <returns> A Order object with an Value
        /// set to parameter value. </returns>
        public Order(double value) : base(value)
        {
            // unitBase is always null at this point, so the value is always in OrderBase.
            if (unitBase == null)
                unitBase = OrderBase.Instance;
        }

        /// <summary>
        /// Private constructor used by the clone() method.
        /// </summary>
        /// <returns> A Order object with UnitBase and Value set to
        /// the unit and value of the Order object
        /// given as parameter value.</returns>
        /// <param name="value"> The Order object to be copied.</param>
        private Order(Order value) : base(value)
        {
            unitBase = value.unitBase;
        }

        /// <summary>
        /// Private constructor used by the Create() method.
        /// </summary>
        /// <returns> A Order object with UnitBase set to the
        /// value of parameter unitBase.</returns>
        private Order(UnitBase unitBase)
        {
            this.unitBase = unitBase;
        }

        protected override UnitBase UnitBase => unitBase;

        /// <summary>
        /// cast explicit to double
        /// </summary>
        public static explicit operator double(Order u)
        {
            return u.Value;
        }

        /// <summary>
        /// cast explicit from double
        /// </summary>
        public static explicit operator Order(double value)
        {
            return new Order(value);
        }

        /// <summary>
        /// binary addition operator, only allowed for the same units
        /// </summary>
        public static Order operator +(Order t0, Order t1)
        {
            // This always gives OrderBase and does not compare the two operands' units.
            return new Order(t0.Value + t1.Value);
        }

        /// <summary>
        /// binary subtraction operator, only allowed for the same units
        /// </summary>
        public static Order operator -(Order t0, Order t1)
        {
            return new Order(t0.Value - t1.Value);
        }

        /// <summary>
        /// binary ratio operator (new unit = old unit 1 / old unit 2)
        /// </summary>
        public static SIUnit operator /(Order t0, Order t1)
        {
            return new SIUnit(t0.Value / t1.Value);
        }

        protected override object clone()
        {
            return new Order(this);
        }

        /// <summary>
        /// The unit is shown as "X", meaning a multiple of a reference rate.
        /// </summary>
        [Serializable]
        public class OrderBase : SIDerivedUnitBase
        {
            /// <returns> A OrderBase instance with value
            /// 1.0.</returns>
            private OrderBase()
                : base('ᅚ', "Order", "X", "times")
            {
            }

            /// <summary>
            /// Returns a new Order unit object </summary>
            public override Unit Create()
            {
                return new Order(this);
            }

            /// <summary>
            /// Returns a new Order unit object </summary>
            public override Unit Create(double value)
            {
                return new Order(this, value);
            }

            
            /// <summary>
            /// The setter is public, so replacing Instance changes what IsOrder recognises for new
            /// values.
            /// </summary>
            public static OrderBase Instance { get; set; } = new OrderBase();
        }
    }
}
