/*
 * Names the roles of the phase vectors kept in an analyser's CurrentPhasePoints.
 */
namespace PropshaftBalancing
{
    public enum BalancingVectorType
    {
        Realtime = 0,
        OriginalImbalance = 1,
        IdealCalibrationWeight = 2,
        FinalImbalance = 3,
        FreeRun = 4,
        TrialVector = 5,
        TrialVectorPlusBaseline = 6
    }
}
