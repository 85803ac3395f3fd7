/*
 * Holds the bindable state of one detailed vibration table (header, description, colour,
 * visibility and the table data) and raises PropertyChanged when one of them changes.
 * SelectVibrationType stores the type, which recolours the table, marks the table active and
 * rebuilds it at once from the settings' current results set. Later Update calls rebuild it only
 * while it is active, and Hide clears both the active flag and visibility. Each rebuild goes
 * through VibrationAggregation.CreateDetailedTable, and assigning the result to DetailedTableData
 * then recomputes header and description. SetVibrationSettings must come before
 * SelectVibrationType, because RefreshFromSettings reads vibrationSettings without a null check.
 */
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Gui.Diagram;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.Vibrations;

internal class DiagramTableViewModel : INotifyPropertyChanged
{
    internal DiagramTableViewModel(VibrationAggregation aggregation)
    {
        vibrationAggregation = aggregation;
    }

    public event PropertyChangedEventHandler PropertyChanged;


    public DetailedTableData DetailedTableData
    {
        get => detailedTableData;
        private set
        {
            // When the new value compares equal, nothing is raised and header and description are
            // not recomputed.
            if (detailedTableData == value) return;
            detailedTableData = value;
            OnPropertyChanged(nameof(DetailedTableData));

            // Header and description are derived from the stored table, so they run after the
            // field is assigned.
            UpdateHeader();

            UpdateDescription();
        }
    }

    public string VibrationTableHeader
    {
        get { return vibrationTableHeader; }
        private set
        {
            if (vibrationTableHeader == value) return;
            vibrationTableHeader = value;
            OnPropertyChanged(nameof(VibrationTableHeader));
        }
    }

    public string VibrationTableDescription
    {
        get { return vibrationTableDescription; }
        private set
        {
            if (vibrationTableDescription == value) return;
            vibrationTableDescription = value;
            OnPropertyChanged(nameof(VibrationTableDescription));
        }
    }

    public Color VibrationTableColor
    {
        get { return vibrationTableColor; }
        private set
        {
            if (vibrationTableColor == value) return;
            vibrationTableColor = value;
            OnPropertyChanged(nameof(VibrationTableColor));
        }
    }

    /// <summary>
    /// This setter raises no PropertyChanged of its own. Listeners see a new type only through
    /// VibrationTableColor, and only when the new type maps to a different colour.
    /// </summary>
    public VibrationType SelectedVibrationType
    {
        get => selectedVibrationType;
        private set
        {
            if (selectedVibrationType == value) return;
            selectedVibrationType = value;
            UpdateColor();
        }
    }

    internal bool Visible
    {
        get => visible;
        private set
        {
            if (visible == value) return;
            visible = value;
            OnPropertyChanged(nameof(Visible));
        }
    }

    public void SetVibrationSettings(IVibrationSettings settings)
    {
        vibrationSettings = settings;
    }

    internal void SelectVibrationType(VibrationType vibrationType)
    {
        SelectedVibrationType = vibrationType;
        // The flag is set before the refresh and stays set, so later Update calls keep rebuilding
        // for this type until Hide runs.
        isActive = true;

        RefreshFromSettings();
    }

    internal void Hide()
    {
        // The last table data, header and description are kept. Only visibility drops, and Update
        // stops rebuilding.
        isActive = false;
        Visible = false;
    }

    internal void Update(VibrationAnalyserAllChannelResults results)
    {
        if (isActive) ShowResults(results);
    }

    void UpdateHeader()
    {
        // An empty vibration list or an empty display name leaves the previous header in place
        // rather than blanking it.
        var vibrationType = detailedTableData.Vibrations.FirstOrDefault()?.DisplayName;
        if (!string.IsNullOrEmpty(vibrationType))
        {
            VibrationTableHeader = vibrationType;
        }
    }

    void UpdateDescription()
    {
        VibrationTableDescription = detailedTableData.Information;
    }

    void UpdateColor()
    {
        VibrationTableColor = VibrationColors.GetColorFor(selectedVibrationType);
    }

    void ShowResults(VibrationAnalyserAllChannelResults results)
    {
        var vibrationTableData = VibrationAggregation.CreateDetailedTable(SelectedVibrationType,
            results);

        // Visibility is raised before the new data, and a table with no rows is still assigned,
        // only hidden.
        Visible = vibrationTableData.HasRows;

        DetailedTableData = vibrationTableData;
    }

    /// <summary>
    /// Each caller passes nameof explicitly, so the CallerMemberName default is not relied on.
    /// </summary>
    void OnPropertyChanged([CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    void RefreshFromSettings()
    {
        VibrationAnalyserAllChannelResults results = vibrationSettings.CurrentResultsSet;
        // Before any results set exists the call does nothing, so visibility and data keep their
        // previous values.
        if (results == null) return;
        ShowResults(results);
    }

    readonly VibrationAggregation vibrationAggregation;
    DetailedTableData detailedTableData;
    IVibrationSettings vibrationSettings;
    Color vibrationTableColor;
    string vibrationTableHeader;
    VibrationType selectedVibrationType;
    bool visible;
    string vibrationTableDescription;
    bool isActive;
}
