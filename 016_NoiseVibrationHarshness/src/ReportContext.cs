/*
 * Holds the report result sets and the unit they are expressed in. Both are set once in the
 * constructor and exposed read-only through properties backed by private fields.
 */
using QuavoRix;
using NoiseVibrationHarshness.VibrationSettings;
using System.Collections.Generic;
using NoiseVibrationHarshness.AnalyserUnit;
using BrivaVik.Units;

internal class ReportContext
{
    private IEnumerable<VibrationResultSet> data;
    
    private UnitBase unit;

    internal ReportContext(IEnumerable<VibrationResultSet> resultSets, UnitBase unit)
    {
        ResultSets = resultSets;
        Unit = unit;
    }

    internal IEnumerable<VibrationResultSet> ResultSets { get => data; private set => data = value; }

    internal UnitBase Unit { get => unit; private set => unit = value; }
}
