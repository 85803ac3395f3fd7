/*
 * Prints one page summarising a balancing result. The page shows the original imbalance angle and
 * mass, then the correction weights, then (when balancing was done) the final imbalance, followed
 * by a pass/fail line and a threshold message. Which sections appear depends on Passed,
 * NoBalanceRequired and whether the final phase is NaN. Every figure comes from the
 * IBalancingPrintResult given to the constructor, and magnitudes are formatted through its
 * WeightPlacement.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using MelnoZa.Common;
using Velbebex.Automotive.DSP;
using Velbebex.Common;
using TorleLia.SimpleControls;
using PropshaftBalancing.Properties;
using SimpleControls;

namespace PropshaftBalancing.Printing {
    public class BalancingPrintDocument : MelnoZaPrintDocument {
        private readonly IBalancingPrintResult result;

        public BalancingPrintDocument(IBalancingPrintResult printResult) {
            result = printResult;

            DefaultPageSettings.PrinterResolution.Kind = PrinterResolutionKind.High;
        }

        /// <summary>
        /// hasMorePages is always false, so everything is laid out on one page. The returned
        /// rectangle starts at the root's location and covers the stack's width and preferred
        /// height, i.e. the area actually used.
        /// </summary>
        protected override Rectangle OnPrintPageContent(PrintPageContentEventArgs args, out bool hasMorePages) {
            hasMorePages = false;

            var headerFont = new Font("Arial", 10, FontStyle.Bold);

            var originalImbalance = new SimpleLabel(Environment.NewLine + "Original Imbalance", headerFont) { AutoSize = true };
            // Each size string has one entry per child element, so the string must change whenever
            // a child is added or removed.
            var angleOfImbalance = new DividingLayout(
                Orientation.Horizontal,
                "50%,*",
                new SimpleLabel(AppResources.GetString("Message_Angle_Of_Imbalance", true)),
                new SimpleLabel(FormatAngle(result.OriginalImbalanceVector.Phase))) { AutoSize = true };
            var massOfImbalance = new DividingLayout(
                Orientation.Horizontal,
                "50%,*",
                new SimpleLabel(Resources.PrintingLabelMassOfImbalance),
                new SimpleLabel(result.WeightPlacement.FormatImbalance(result.OriginalImbalanceVector.Magnitude))) { AutoSize = true };
            var localizedMoI = new SimpleLabel(Environment.NewLine + Resources.PrintingLabelCorrectionWeights, headerFont) { AutoSize = true };
            var suggestedBalance = new SimpleLabelEx(result.WeightPlacementDescription) { WordWrap = true, AutoSize = true };

            // Three layouts are possible. A pass with no balance needed shows 5 rows. A pass after
            // balancing shows 7 rows when the final phase is NaN and 8 rows otherwise. A fail
            // shows only the 3 original-imbalance rows.
            DividingLayout pageElements;
            if (result.Passed) {
                if (result.NoBalanceRequired) {
                    pageElements = new DividingLayout(Orientation.Vertical, "*,*,*,*,*", originalImbalance, angleOfImbalance, massOfImbalance, localizedMoI, suggestedBalance);
                }
                else {
                    var finalImbalance = new SimpleLabel(Environment.NewLine + Resources.CaptionFinalBalance, headerFont) { AutoSize = true };
                    var finalMassOfImbalance = new DividingLayout(
                        Orientation.Horizontal,
                        "50%,*",
                        new SimpleLabel(Resources.PrintingLabelMassOfImbalance),
                        new SimpleLabel(result.WeightPlacement.FormatImbalance(result.FinalImbalanceVector.Magnitude))) { AutoSize = true };
                    // A NaN final phase means there is no angle to print, so only the final mass
                    // row is added.
                    if (double.IsNaN(result.FinalImbalanceVector.Phase)) {
                        pageElements = new DividingLayout(Orientation.Vertical, "*,*,*,*,*,*,*", originalImbalance, angleOfImbalance, massOfImbalance, localizedMoI, suggestedBalance, finalImbalance, finalMassOfImbalance);
                    }
                    else {
                        var finalAngleOfImbalance = new DividingLayout(
                            Orientation.Horizontal,
                            "50%,*",
                            new SimpleLabel(AppResources.GetString("Message_Angle_Of_Imbalance", true)),
                            new SimpleLabel(FormatAngle(result.FinalImbalanceVector.Phase))) { AutoSize = true };

                        pageElements = new DividingLayout(Orientation.Vertical, "*,*,*,*,*,*,*,*", originalImbalance, angleOfImbalance, massOfImbalance, localizedMoI, suggestedBalance, finalImbalance, finalAngleOfImbalance, finalMassOfImbalance);
                    }
                }
            }
            else {
                pageElements = new DividingLayout(Orientation.Vertical, "*,*,*", originalImbalance, angleOfImbalance, massOfImbalance);
            }

            pageElements.AutoSizeHeight = pageElements.AutoSizeWidth = true;

            // result label
            var resultLabel = new SimpleLabel(string.Format("{0}Result: {1}", Environment.NewLine, result.Passed ? Resources.MessagePass : Resources.MessageFail), headerFont);

            // Imbalance threshold label
            var thresholdLabel = new SimpleLabelEx(result.WeightPlacement.IsFinalImbalanceTooHigh(result.NoBalanceRequired ? result.OriginalImbalanceVector.Magnitude : result.FinalImbalanceVector.Magnitude)
                                                       ? AppResources.GetString("Message_Warning_Imbalance_Exceeds", true)
                                                       : string.Format(AppResources.GetString("PropshaftBalancingPlugin_CurrentImbalanceBelowMinimum", true),
                                                                       result.WeightPlacement.FormatImbalance(result.NoBalanceRequired ? result.OriginalImbalanceVector.Magnitude : result.FinalImbalanceVector.Magnitude),
                                                                       result.WeightPlacement.FormatImbalanceNoScale(result.InbalanceLowThresh))) { WordWrap = true };

            var root = new RootControl(args.Graphics, args.ContentBounds);
            var stackLayout = new DividingLayout(root, Orientation.Vertical, "*,*,*", pageElements, resultLabel, thresholdLabel) { Size = root.Size, AutoSizeHeight = true };
            // The stack keeps the content width but is shrunk to its preferred height before
            // painting.
            stackLayout.Size = new Size(stackLayout.Size.Width, stackLayout.PreferredHeight);

            root.Paint();

            return new Rectangle(root.Location, stackLayout.Size);
        }

        private static string FormatAngle(double angle) {
            // The angle is converted from radians to degrees and printed with one decimal, e.g.
            // π/2 gives "90.0°" and 1.0 gives "57.3°".
            return string.Format("{0:n1}°", ProcessingFunctions.RadianToDegree(angle));
        }
    }
}
