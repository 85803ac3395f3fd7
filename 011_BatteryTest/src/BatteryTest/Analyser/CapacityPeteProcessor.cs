/*
 * Estimates the battery's cranking ability in CCA from the cranking window. Between 0.01 after
 * Start and Stop, it locates peaks in a low-passed DiffProduct of the filtered voltage and of the
 * filtered current. It then merges those peak times and, for each consecutive pair, draws a line
 * through the two (current, voltage) points. Each line is extended to the current at which the
 * voltage would reach 7.5, and the average of those currents becomes Value. Percentage compares
 * Value with the reference CCA, capped at 100, and Error clears only when the whole path succeeds.
 */
using BatteryTest.Interfaces;
using MelnoZa.Common;
using Velbebex.Common;
using BrivaVik;
using BrivaVik.Filters;
using BrivaVik.Measurements;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using System;
using System.Collections.Generic;

namespace BatteryTest.Analyser
{
    public class CapacityPeteProcessor : IProcessingStep
    {
        public CapacityPeteProcessor()
        {
            Error = true;
        }

        public double[] TDC { get; set; }

        public int Percentage { get; private set; }

        public string Description => Properties.Resources.MessagePartCapacity;

        public double Value { get; private set; }

        public bool Error { get; private set; }

        public string StringValue => ((int)Value).ToString() + " CCA";

        public ResultSection Section => ResultSection.Battery;

        public string Comment { get; private set; }

        public void Run(BatteryTestAnalyser analyzer)
        {
            if (analyzer.Signals.BatteryVoltageLP == null || analyzer.CrankingTimes.Start == null || analyzer.CrankingTimes.Stop == null || analyzer.Signals.BatteryCurrentLP == null)
            {
                return;
            }

            List<double> tdcList = new List<double>();

            SignalF current = new SignalF(analyzer.Signals.BatteryCurrentLP, analyzer.CrankingTimes.Start.Value + 0.01, analyzer.CrankingTimes.Stop.Value);
            SignalF voltage = new SignalF(analyzer.Signals.BatteryVoltageLP, analyzer.CrankingTimes.Start.Value + 0.01, analyzer.CrankingTimes.Stop.Value);

            DiffProduct diffProduct = new DiffProduct(0.03);
            SignalF voltageProduct = FilterF.LowPass(20, 1 / voltage.ScaleX).Run(diffProduct.Run(voltage));
            // Voltage and current peaks share one list, so the sorted times below interleave the
            // two sources.
            tdcList.AddRange(TurningPoints.FindMaximaX(voltageProduct, 0.001));

            DiffProduct currentDiffProduct = new DiffProduct(0.03);
            SignalF currentProduct = FilterF.LowPass(20, 1 / current.ScaleX).Run(currentDiffProduct.Run(current));
            tdcList.AddRange(TurningPoints.FindMaximaX(currentProduct, 0.001));

            tdcList.Sort();
            TDC = tdcList.ToArray();

            List<float> voltages = new List<float>();
            List<float> currents = new List<float>();
            for (int i = 0; i < tdcList.Count; i++)
            {
                // The index is computed on the product signals but used to read voltage.Data and
                // current.Data, so each product has to share sample alignment with its source.
                voltages.Add(voltage.Data[voltageProduct.ConvertX(tdcList[i])]);
                currents.Add(current.Data[currentProduct.ConvertX(tdcList[i])]);
            }

            List<float> crankCurrents = new List<float>();
            for (int i = 0; i < voltages.Count - 1; i++)
            {
                // Each item is the negative of the current where the line through points i and i+1
                // reaches 7.5. For example, (100, 10) and (200, 9) give a slope of -0.01 and an
                // item of (10 + 1 - 7.5) / -0.01 = -350. Only negative items are kept.
                float currentStep = currents[i] - currents[i + 1];
                float slope = (voltages[i] - voltages[i + 1]) / currentStep;
                float item = (float)(((voltages[i]) + (slope * -currents[i]) - 7.5) / slope);
                if (item < 0f)
                {
                    crankCurrents.Add(item);
                }
            }
            // Negating the mean turns the kept negative items back into a positive current, 350 in
            // the example above.
            float value = -ArrayTools.Average(crankCurrents.ToArray());
            this.Value = (int)Math.Round(value);

            // A negative result leaves Error true and Percentage and Comment unset.
            if (this.Value < 0.0)
            {
                return;
            }

            // For example, a Value of 450 against a reference of 600 gives 75%, while a Value of
            // 700 gives 116, which is capped to 100.
            Percentage = Math.Min((int)((Value / analyzer.Args.ReferenceCCA) * 100.0), 100);
            Comment = string.Format(Properties.Resources.StartTestCapacityIsOf, Percentage + "%", analyzer.Args.ReferenceCCA, analyzer.Args.BatteryRatingUnit);
            Error = false;
        }

        /// <summary>
        /// Scales internalCCARes by the ratio of the quadratic factor 0.61 + 0.0082t - 0.0000417t²
        /// evaluated at ccaResTemp to the same factor evaluated at ccaRes. For example, 500 with
        /// ccaResTemp 0 (factor 0.61) and ccaRes 25 (factor 0.7889) gives 386 after truncation.
        /// </summary>
        private static int CCA(double internalCCARes, double ccaRes, double ccaResTemp)
        {
            double resAtTemp = 0.61 + (0.0082 * ccaResTemp) - (0.0000417 * ccaResTemp * ccaResTemp);
            double resAtRoomTemp = 0.61 + (0.0082 * ccaRes) - 0.0000417 * ccaRes * ccaRes;

            return (int)(resAtTemp * (internalCCARes / resAtRoomTemp));
        }
    }
}
