/*
 * Extends the analyser contract with a second, settable set of phase vectors and weight placement
 * points, alongside the ones IBalanceAnalyser already declares.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using PropshaftBalancing;
using PropshaftBalancing.Analyser.Common;
using PropshaftBalancing.WeightPlacement;

internal interface IExtendedBalanceAnalyser : IBalanceAnalyser, INotifyPropertyChanged, IDisposable
{
    Dictionary<BalancingVectorType, BalancingVector> CurrentPhasePoints2 { get; set; }

    List<WeightPlacementPoint> WeightPlacementPoints2 { get; set; }
}
