/*
 * Keeps a registry of derived unit bases so that each combination of numerator and denominator
 * factors maps to one shared SIDerivedUnitBase. Create cancels factors common to both sides and
 * returns a lone remaining base unit directly. Otherwise it looks up an equal registered base and
 * registers a new one when none matches. The registry is seeded with five named units from
 * StaticUnits.
 */
using System.Collections.Generic;

namespace BrivaVik.Units
{
    public static class SIDerivedUnits
    {
        /// <summary>
        /// The ds_units field initializer runs before this body, so the list already exists here;
        /// seeding the named units first lets Create return them whenever the factors match.
        /// </summary>
        static SIDerivedUnits()
        {
            ds_units.Add(StaticUnits.Voltage);
            ds_units.Add(StaticUnits.Resistance);
            ds_units.Add(StaticUnits.Conductance);
            ds_units.Add(StaticUnits.Power);
            ds_units.Add(StaticUnits.Velocity);
        }

        public static SIUnitBase Create(SIBaseUnitBase[] mul, SIBaseUnitBase[] div)
        {
            // Cancelling is skipped when there is no denominator, since nothing could cancel.
            // Example: [A, B] over [B] becomes [A] over nothing, and the next test returns A
            // itself.
            if (div.Length != 0)
            {
                _Revise(mul, div, out mul, out div);
            }

            if (div.Length == 0 && mul.Length == 1)
            {
                return mul[0];
            }
            else
            {
                SIDerivedUnitBase temp = new SIDerivedUnitBase(mul, div);
                // Linear search in which the first registered base with equal factor arrays wins;
                // otherwise the new base is added and kept for later calls.
                for (int i = 0; i < ds_units.Count; i++)
                {
                    if (temp.Equals(ds_units[i]))
                    {
                        return ds_units[i];
                    }
                }
                ds_units.Add(temp);
                return temp;
            }
        }

        /// <summary>
        /// Removes one numerator and one denominator occurrence per match, so [A, A, B] over [A]
        /// gives [A, B] over nothing. After each removal both loops restart, because RemoveAt
        /// shifts later indices; the outer loop stops after a pass with no match. Remaining factors
        /// keep their relative order, so sorted inputs stay sorted.
        /// </summary>
        private static void _Revise(SIBaseUnitBase[] a, SIBaseUnitBase[] b, out SIBaseUnitBase[] c, out SIBaseUnitBase[] d)
        {
            List<SIBaseUnitBase> _a = new List<SIBaseUnitBase>(a);
            List<SIBaseUnitBase> _b = new List<SIBaseUnitBase>(b);

            bool removed = true;
            while (removed)
            {
                removed = false;
                for (int i = 0; i < _a.Count; i++)
                {
                    for (int j = 0; j < _b.Count; j++)
                    {
                        if (_a[i] == _b[j])
                        {
                            _a.RemoveAt(i);
                            _b.RemoveAt(j);

                            removed = true;
                            break;
                        }
                    }
                    if (removed)
                    {
                        break;
                    }
                }
            }
            c = _a.ToArray();
            d = _b.ToArray();
        }

        private static List<SIDerivedUnitBase> ds_units = new List<SIDerivedUnitBase>();
    }
}
