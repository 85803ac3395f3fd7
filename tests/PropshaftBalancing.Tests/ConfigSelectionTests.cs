/*
 * Drives the balancing configuration dialogs: BalanceSelection, which builds a config from its
 * radio buttons and fields, and OemBalanceSelection, which walks categories read from XML. Each
 * test shows the form, sets controls found by name through Find, and clicks the accept or cancel
 * button. Config either holds a newly built config or, when nothing is accepted, the same object
 * the dialog was opened with.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Windows.Forms;
using PropshaftBalancing.Config;
using PropshaftBalancing.Config.Interfaces;
using Xunit;

namespace PropshaftBalancing.Tests
{
    public class ConfigSelectionTests
    {
        /// <summary>
        /// Find with true searches all nested controls, and Single throws unless exactly one
        /// control has the name.
        /// </summary>
        private static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        [Fact]
        public void StartBuildsTheConfigOfTheChosenWeightsAndMeasurement()
        {
            using (var selection = new BalanceSelection(StandardBalancingConfigurations.Default))
            {
                // A button clicks only while its form is on screen.
                selection.Show();
                // Free balancing with three-point measurement; these choices select the config
                // type the dialog builds.
                Find<RadioButton>(selection, "_freeRadioButton").Checked = true;
                Find<RadioButton>(selection, "_threePointRadioButton").Checked = true;
                // Index 1 of the angle units corresponds to Millimeters, as the assert below
                // expects.
                Find<ComboBox>(selection, "_angleUnits").SelectedIndex = 1;
                // Weights are separated by semicolons, and the surrounding spaces are allowed.
                Find<TextBox>(selection, "_availableWeights").Text = "2; 5; 10";

                ((IButtonControl)selection.AcceptButton).PerformClick();

                Assert.Equal(DialogResult.OK, selection.DialogResult);
                // Free with three-point builds a FreeNoPhaseBalanceConfig.
                var config = Assert.IsType<FreeNoPhaseBalanceConfig>(selection.Config);
                Assert.Equal(new[] { 2.0, 5.0, 10.0 }, config.AvailableWeights);
                Assert.Equal(ImbalanceAngleUnit.Millimeters, config.AngleUnit);
                // DesiredRPM is carried over from the config the dialog was opened with.
                Assert.Equal(StandardBalancingConfigurations.Default.DesiredRPM, config.DesiredRPM);
            }
        }

        [Fact]
        public void TheDialogShowsTheConfigItWasOpenedWith()
        {
            var original = new DualNutStrobeBalancingConfig
            {
                NumberOfPositions = 10, NumberOfPositions2 = 8, NumberingDirection2 = NumberingDirection.CounterClockwise,
                AvailableWeights = new[] { 5.0 }, TrialWeight = 5, DesiredRPM = 1500, DesiredRPMRange = 200,
                NumberOfCaptures = 20, InbalanceLowThresh = 2, InbalanceHighThresh = 50, Diameter = 100, MagUnit = ImbalanceMagUnit.GramCentimeters
            };
            using (var selection = new BalanceSelection(original))
            {
                selection.Show();
                Assert.True(Find<RadioButton>(selection, "_dualNutRadioButton").Checked);
                Assert.True(Find<RadioButton>(selection, "_phaseRadioButton").Checked);
                // CounterClockwise is shown in the combo as "Anticlockwise".
                Assert.Equal("Anticlockwise", Find<ComboBox>(selection, "_dualNutDirection").SelectedItem);
                // GramCentimeters appears at index 2 of the imbalance unit list.
                Assert.Equal(2, Find<ComboBox>(selection, "_imbalanceUnit").SelectedIndex);

                ((IButtonControl)selection.CancelButton).PerformClick();
                // Cancel leaves Config as the very object passed in, not a copy.
                Assert.Same(original, selection.Config);
            }
        }

        [Fact]
        public void StartIsRefusedWhileTheRpmWindowIsEmpty()
        {
            var original = StandardBalancingConfigurations.Default;
            using (var selection = new BalanceSelection(original))
            {
                selection.Show();
                // Setting the maximum equal to the minimum leaves an empty RPM window.
                Find<NumericUpDown>(selection, "_maxRPM").Value = Find<NumericUpDown>(selection, "_minRPM").Value;
                ((IButtonControl)selection.AcceptButton).PerformClick();
                Assert.NotEqual(DialogResult.OK, selection.DialogResult);
                // The refused start leaves Config unchanged as the original object.
                Assert.Same(original, selection.Config);
            }
        }
    

        /// <summary>
        /// The xsi:type attributes make the serializer create the derived category and config types
        /// named in them instead of the declared base types.
        /// </summary>
        private const string BalanceConfigs = @"<?xml version=""1.0""?>
<ArrayOfBalancingCategory xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
  <BalancingCategory>
    <Description>Trucks</Description>
    <BalanceConfigs>
      <BaseBalanceConfig xsi:type=""JubileeStrobeBalanceConfig""><Description>Rear shaft</Description><TrialWeight>8</TrialWeight></BaseBalanceConfig>
    </BalanceConfigs>
  </BalancingCategory>
  <BalancingCategory xsi:type=""AdvancedCategory"">
    <Description>Advanced</Description>
    <Defaults xsi:type=""NutStrobeBalancingConfig""><Description>Workshop</Description><NumberOfPositions>6</NumberOfPositions></Defaults>
  </BalancingCategory>
</ArrayOfBalancingCategory>";

        /// <summary>
        /// Deserializes the XML above into the category list that OemBalanceSelection receives.
        /// </summary>
        private static List<BalancingCategory> Categories() =>
            (List<BalancingCategory>)new XmlSerializer(typeof(List<BalancingCategory>)).Deserialize(new MemoryStream(Encoding.UTF8.GetBytes(BalanceConfigs)));

        /// <summary>
        /// Buttons are matched by trimmed text and only inside _mainTableLayout, so buttons
        /// elsewhere on the form are ignored.
        /// </summary>
        private static Button Button(Form form, string text) =>
            form.Controls.Find("_mainTableLayout", true).Single().Controls.OfType<Button>().Single(b => b.Text.Trim() == text);

        [Fact]
        public void OemSelectionWalksTheCategoriesFromTheBalanceConfigsStream()
        {
            using (var selection = new OemBalanceSelection(Categories(), null, null))
            {
                selection.Show();
                // Clicking a category replaces the buttons with its configs, each button's Tag
                // holding its config.
                Button(selection, "Trucks").PerformClick();
                Assert.IsType<JubileeStrobeBalanceConfig>(Button(selection, "Rear shaft").Tag);

                // Cancel steps back a level instead of closing.
                ((IBalanceDialog)selection).Cancel();
                Assert.True(selection.Visible);
                Assert.NotNull(Button(selection, "Trucks"));

                // An advanced category hands its defaults to the full dialog (Retry).
                Button(selection, "Advanced").PerformClick();
                // The Retry result, rather than OK, is what passes the advanced category's
                // defaults on.
                Assert.Equal(DialogResult.Retry, selection.DialogResult);
                var config = Assert.IsType<NutStrobeBalancingConfig>(((IBalanceDialog)selection).Config);
                // The config is the category's Defaults element, with NumberOfPositions 6 as given
                // in the XML.
                Assert.Equal(6, config.NumberOfPositions);
            }
        }
    }
}
