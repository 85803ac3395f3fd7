/*
 * Wraps a compensation-values editor, built on the shared test arguments, in a popup. Callers open
 * it for a given cylinder count and learn through UpdateReady when it has closed.
 */
using CylinderCompression.Analyser;
using MelnoZa.Common.Controls;
using System;
using System.Windows.Forms;

namespace CylinderCompression
{
    public class CompensationPopupControls
    {
        #region fields
        private readonly CompressionTestArguments db;
        private readonly Popup popup;
        private readonly CompensationSettings.CompensationValuesUI compensationValues;
        #endregion
        public CompensationPopupControls(CompressionTestArguments compressionArguments)
        {
            db = compressionArguments;
            this.compensationValues = new CompensationSettings.CompensationValuesUI(db);
            this.popup = new Popup(this.compensationValues, true);
            // Every close of the popup raises UpdateReady with null event args, so handlers must
            // not read e.
            this.popup.Closed += (sender, e) => UpdateReady?.Invoke(this, null);
        }
        public event EventHandler UpdateReady;
        public void Show(Control parent, int numberOfCylinders)
        {
            // The editor's values are refreshed and its cylinder count is set before the popup
            // opens, so it appears already filled.
            this.compensationValues.UpdateValuesToScreen();
            this.compensationValues.NumberOfCylinders = numberOfCylinders;
            this.popup.Show(parent);
        }
    }
}
