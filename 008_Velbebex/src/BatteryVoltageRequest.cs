/*
 * Builds the battery voltage query for the ELM device and turns the last reply line into a float
 * held in Result. ElmDevice.BatteryVoltage sends Tx through SendElmRequest, which hands the reply
 * lines to ParseRx, and reads Result only after a true return.
 */
using System.Globalization;
using Velbebex.Automotive.OBD.ELM327;

internal class BatteryVoltageRequest : IElmOutputRequest<float>
{
    private float result;

    public float Result
    {
        get { return this.result; }
        private set { this.result = value; }
    }

    private readonly string data;
    public BatteryVoltageRequest()
    {
        this.data = "AT RV";
    }

    public string Tx { get { return this.data; } }

    /// <summary>
    /// Returns false for a null array or an empty last line; only the last line is parsed, and
    /// earlier lines are ignored.
    /// </summary>
    public bool ParseRx(string[] responseLines)
    {
        if (responseLines != null)
        {
            if (!string.IsNullOrEmpty(responseLines[responseLines.Length - 1]))
            {
                return this.ParseVoltageFromString(responseLines[responseLines.Length - 1]);
            }
        }

        return false;
    }

    private bool ParseVoltageFromString(string line)
    {
        if (line.Length > 0)
        {
            // A reading may carry a decimal point and a trailing unit; the unit is removed before parsing.
            string value = line.Trim().TrimEnd('V', 'v');
            if (value.Length > 0)
            {
                float result;
                // Invariant culture keeps the dot as the decimal separator on any locale: "12.6V"
                // trims to "12.6" and gives 12.6.
                if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                {
                    this.Result = result;
                    return true;
                }
            }
        }

        return false;
    }
}
