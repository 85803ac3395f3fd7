/*
 * Backs the engine editor by offering engine configurations, engine positions and cylinder counts
 * as pick lists and writing each selection back to the powertrain's engine. Configurations come
 * from the engine database, and the cylinder counts offered are limited to database engines with
 * the selected configuration. Generated change hooks push selections into the engine, and the
 * engine's EngineChanged event pulls its values back into the selections. Changing the
 * configuration rebuilds the cylinder list and may move the selected count to the first one
 * offered.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using QuavoRix;
using MelnoZa.Common.Security;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.Vibrations.EngineSpeed;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using VehicleDetails = NoiseVibrationHarshness.VehicleDetails;

namespace NoiseVibrationHarshness.ViewModels.PowertrainEditor
{
    public partial class EngineEditorViewModel : ObservableObject
    {
        private readonly VehicleDetails.IEngine engine;

        /// <summary>
        /// Setting the generated property writes the position through to the engine in
        /// OnSelectedEnginePositionChanged.
        /// </summary>
        [ObservableProperty]
        private NoiseVibrationHarshness.VehicleDetails.EnginePosition selectedEnginePosition;

        [ObservableProperty]
        private EngineConfiguration selectedEngineConfiguration;

        [ObservableProperty]
        private int selectedCylinderCount;

        /// <summary>
        /// Read-only view over engineConfigurationItems; each pair holds a configuration and its
        /// localized label.
        /// </summary>
        private readonly ReadOnlyObservableCollection<KeyValuePair<EngineConfiguration?, string>> engineConfigurations;

        private readonly ReadOnlyCollection<KeyValuePair<VehicleDetails.EnginePosition, string>> enginePositions;

        /// <summary>
        /// Wraps cylinderCountItems, which UpdateCylinderCounts clears and refills whenever the
        /// configuration changes.
        /// </summary>
        private readonly BindingList<int> userFilteredCylinderCounts;

        private readonly ObservableCollection<KeyValuePair<EngineConfiguration?, string>> engineConfigurationItems = new ObservableCollection<KeyValuePair<EngineConfiguration?, string>>();

        private readonly ObservableCollection<int> cylinderCountItems = new ObservableCollection<int>();

        /// <summary>
        /// Read once at construction from the feature lookup, with true passed as the fallback
        /// argument.
        /// </summary>
        private readonly bool enginePositionVisible = FeaturesLookup.GetInstance().GetFeatureBool("EnableEnginePosition", true);

        public EngineEditorViewModel(VehicleDetails.IPowertrain powertrain)
        {
            engine = powertrain.Engine;

            this.engineConfigurations = new ReadOnlyObservableCollection<KeyValuePair<EngineConfiguration?, string>>(engineConfigurationItems);
            // Distinct compares whole pairs, so a configuration shared by several database engines
            // appears once as long as its label is the same each time.
            engineConfigurationItems.AddRange(EngineManager.Current.Engines.Values
                .Select((DatabaseEngine databaseEngine) => new KeyValuePair<EngineConfiguration?, string>(databaseEngine.EngineConfiguration, EngineConfigurationHelper.GetLocalizedString(databaseEngine.EngineConfiguration)))
                .Distinct());
            this.userFilteredCylinderCounts = new BindingList<int>(cylinderCountItems);
            // Fields are set directly here rather than through the properties, so the change hooks
            // do not write back to the engine during construction.
            selectedEngineConfiguration = engine.Configuration;
            selectedCylinderCount = engine.CylinderCount;
            Velbebex.Common.EnumToResourceString resourceStrings = Velbebex.Common.EnumToResourceString.AutoGenerate(NoiseVibrationHarshness.Properties.Resources.Manager, typeof(NoiseVibrationHarshness.VehicleDetails.EnginePosition));
            List<KeyValuePair<VehicleDetails.EnginePosition, string>> positions = new List<KeyValuePair<VehicleDetails.EnginePosition, string>>();
            // Gives one entry per enum value, each labelled with its resource string.
            foreach (VehicleDetails.EnginePosition position in Enum.GetValues(typeof(VehicleDetails.EnginePosition)))
                positions.Add(new KeyValuePair<VehicleDetails.EnginePosition, string>(position, resourceStrings.GetResource(position)));
            this.enginePositions = new ReadOnlyCollection<KeyValuePair<VehicleDetails.EnginePosition, string>>(positions);
            // Fills the cylinder list for the starting configuration; if the engine's count is not
            // offered, the first offered count is selected and written to the engine.
            UpdateCylinderCounts();
            OnEngineChanged(this, EventArgs.Empty);
            powertrain.Engine.EngineChanged += new EventHandler(OnEngineChanged);
        }
        public ReadOnlyObservableCollection<KeyValuePair<EngineConfiguration?, string>> EngineConfigurations => engineConfigurations;

        public ReadOnlyCollection<KeyValuePair<VehicleDetails.EnginePosition, string>> EnginePositions => enginePositions;

        public BindingList<int> UserFilteredCylinderCounts => userFilteredCylinderCounts;

        public bool EnginePositionVisible => enginePositionVisible;

        private void OnEngineChanged(object? sender, EventArgs e)
        {
            // The count is taken first, so the configuration's fallback to the first offered count
            // does not overwrite the engine's own.
            SelectedCylinderCount = engine.CylinderCount;
            SelectedEngineConfiguration = engine.Configuration;
            SelectedEnginePosition = engine.Position;
        }
        private void UpdateCylinderCounts()
        {
            // The query is lazy, so AddRange and Contains each enumerate the database engines
            // again.
            IEnumerable<int> cylinderCounts = EngineManager.Current.Engines.Values.Where(new Func<DatabaseEngine, bool>(MatchesSelectedConfiguration)).Select((DatabaseEngine databaseEngine) => databaseEngine.CylinderCount).Distinct();
            cylinderCountItems.Clear();
            cylinderCountItems.AddRange(cylinderCounts);
            OnPropertyChanged("UserFilteredCylinderCounts");
            // Example: switching to a configuration whose engines offer 4 and 6 while 8 is
            // selected picks 4, the first in database order. An empty list leaves the count alone.
            if (!cylinderCounts.Contains(SelectedCylinderCount) && UserFilteredCylinderCounts.Count > 0)
                SelectedCylinderCount = UserFilteredCylinderCounts.First();
        }
        partial void OnSelectedEnginePositionChanged(NoiseVibrationHarshness.VehicleDetails.EnginePosition value)
        {
            engine.Position = value;
        }
        partial void OnSelectedEngineConfigurationChanged(EngineConfiguration value)
        {
            // The engine gets the new configuration before the list is rebuilt, so any fallback
            // count is written to an engine that already has that configuration.
            engine.Configuration = value;
            UpdateCylinderCounts();
        }
        partial void OnSelectedCylinderCountChanged(int value)
        {
            engine.CylinderCount = value;
        }

        private bool MatchesSelectedConfiguration(DatabaseEngine databaseEngine)
        {
            return databaseEngine.EngineConfiguration == SelectedEngineConfiguration;
        }

    }
}
