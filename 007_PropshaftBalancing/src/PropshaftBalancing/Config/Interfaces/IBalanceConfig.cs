/*
 * Settings contracts for a balancing run, with narrower variants for nut placement, free weights
 * and strobe use, plus the unit and numbering enums they refer to.
 */
using System.ComponentModel;

namespace PropshaftBalancing.Config.Interfaces
{
    public interface IBalanceConfig : INotifyPropertyChanged
    {
        string Description { get; set; }
        WeightStyle WeightStyle { get; }
        double[] AvailableWeights { get; set; }
        double TrialWeight { get; set; }
        int DesiredRPM { get; set; }
        /// <summary>
        /// Full width of the accepted RPM band. BaseBalanceAnalyser halves it with integer division
        /// on each side of DesiredRPM.
        /// </summary>
        int DesiredRPMRange { get; set; }
        int NumberOfCaptures { get; set; }
        double InbalanceLowThresh { get; set; }
        double InbalanceHighThresh { get; set; }
        ImbalanceMagUnit MagUnit { get; set; }
        ImbalanceAngleUnit AngleUnit { get; set; }
        double Diameter { get; set; }
        double Circumference { get; set; }
        NumberingDirection NumberingDirection { get; set; }
        bool ShowDirectionOfRotation { get; set; }
    }

    public interface INutPlacementBalanceConfig : IBalanceConfig
    {
        int NumberOfPositions { get; set; }
        int StartNumber { get; set; }

        bool SplitWeights { get; set; }
        int MaxNumberOfNutsToStack { get; set; }
    }

    public interface IFreeWeightBalanceConfig : IBalanceConfig
    {
        int MaxNumberOfNutsToStack { get; set; }
    }

    /// <summary>
    /// BaseBalanceAnalyser checks for this type to decide whether an invalid strobe signal should
    /// beep.
    /// </summary>
    public interface IStrobeBalanceConfig : IBalanceConfig
    {
        double LightPhaseOffset { get; set; }
    }

    public enum ImbalanceAngleUnit
    {
        Degrees = 0,
        Millimeters = 1
    }

    public enum ImbalanceMagUnit
    {
        Grams = 0,
        GramMillimeters = 1,
        GramCentimeters = 2
    }

    public enum NumberingDirection
    {
        Clockwise = 0,
        CounterClockwise = 1
    }
}
