/*
 * Wraps a vibration DataTable together with its VibrationType and Vibration array. Information
 * looks up help text for that type, and HasRows treats a null table the same as an empty one.
 */
using System.Data;
using NoiseVibrationHarshness.Vibrations;

// ReSharper disable once CheckNamespace
internal class DetailedTableData
{
    private readonly DataTable table;
    private readonly VibrationType kind;

    internal DetailedTableData(DataTable table, VibrationType kind, Vibration[] vibrations)
    {
        this.table = table;
        this.kind = kind;
        Vibrations = vibrations;
    }

    public Vibration[] Vibrations { get; private set; }

    internal string Information => VibrationHelp.GetInformationForVibrationType(Kind);

    internal DataTable Table => table;

    internal VibrationType Kind => kind;

    internal bool HasRows => (Table?.Rows.Count ?? 0) > 0;
}
