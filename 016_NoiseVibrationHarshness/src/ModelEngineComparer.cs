/*
 * Two powertrains count as equal when model make, name and code and engine code all match.
 * Transmission and tires are ignored.
 */
using System.Collections.Generic;
using NoiseVibrationHarshness.VehicleDetails;

internal class ModelEngineComparer : EqualityComparer<IPowertrain>
{
    public override bool Equals(IPowertrain x, IPowertrain y)
    {
        if (x.Model.Name == y.Model.Name)
        {
            if (x.Model.Make == y.Model.Make)
            {
                if (x.Model.Code == y.Model.Code)
                {
                    return x.Engine.Code == y.Engine.Code;
                }
            }
        }

        return false;
    }

    public override int GetHashCode(IPowertrain powertrain)
    {
        // The hash XORs the hashes of the same four strings that Equals compares, so any two equal
        // powertrains get equal hashes.
        return powertrain.Model.Make.GetHashCode() ^ powertrain.Model.Name.GetHashCode() ^ powertrain.Model.Code.GetHashCode() ^ powertrain.Engine.Code.GetHashCode();
    }
}
