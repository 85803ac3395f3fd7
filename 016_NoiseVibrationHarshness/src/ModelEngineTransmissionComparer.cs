/*
 * Compares powertrains by model make, name and code plus engine code and transmission code. Tires
 * are ignored.
 */
using System.Collections.Generic;
using NoiseVibrationHarshness.VehicleDetails;

internal class ModelEngineTransmissionComparer : EqualityComparer<IPowertrain>
{
    public override bool Equals(IPowertrain x, IPowertrain y)
    {
        if (x.Model.Name == y.Model.Name)
        {
            if (x.Model.Make == y.Model.Make)
            {
                if (x.Model.Code == y.Model.Code)
                {
                    if (x.Transmission.Code == y.Transmission.Code)
                    {
                        return x.Engine.Code == y.Engine.Code;
                    }
                }
            }
        }

        return false;
    }

    public override int GetHashCode(IPowertrain powertrain)
    {
        // The hash XORs all five compared strings. Powertrain.WriteXml writes this value as the
        // Car element's HashCode attribute.
        return powertrain.Model.Make.GetHashCode() ^ powertrain.Model.Name.GetHashCode() ^ powertrain.Model.Code.GetHashCode() ^ powertrain.Engine.Code.GetHashCode() ^ powertrain.Transmission.Code.GetHashCode();
    }
}
