/*
 * Keeps a cascade of make, model, model code, engine code and transmission code pick lists in step
 * with a shared powertrain and a powertrain database. Choosing a value reloads the next list from
 * the database and selects its first entry, which sets off the next step. Each step then tries to
 * copy the matching database entry into the shared powertrain. Change events from the powertrain
 * run the other way, pushing its values back into the selections, cylinder count and year.
 * Database changes reselect a make, and the public lists are read-only wrappers over private
 * collections that only this class fills.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using QuavoRix;

using MelnoZa.Common.Interfaces;

using Microsoft.Extensions.DependencyInjection;

using Velbebex;

using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.VibrationSettings;

namespace NoiseVibrationHarshness.ViewModels.Wizard;

public partial class VehicleInformationStageViewModel : ObservableObject
{
    /// <summary>
    /// Source of every pick list and of the entries copied into the shared powertrain, and the
    /// store that NewPowertrain adds to and saves.
    /// </summary>
    private readonly PowertrainCollection powertrainDatabase;

    /// <summary>
    /// Shared powertrain that matched entries are copied into; its change events feed values back
    /// into the selections.
    /// </summary>
    private readonly IPowertrain powertrain;

    [ObservableProperty]
    private string? selectedTransmissionCode;

    [ObservableProperty]
    private string? selectedEngineCode;

    [ObservableProperty]
    private string? selectedModelCode;

    [ObservableProperty]
    private string? selectedModel;

    [ObservableProperty]
    private string? selectedMake;

    [ObservableProperty]
    private int cylinderCount;

    private IVibrationSettings vibrationSettings;

    private readonly ObservableCollection<string> makes = new ObservableCollection<string>();

    private readonly ObservableCollection<string> models = new ObservableCollection<string>();

    private readonly ObservableCollection<string> modelCodes = new ObservableCollection<string>();

    private readonly ObservableCollection<string> engineCodes = new ObservableCollection<string>();

    private readonly ObservableCollection<string> transmissionCodes = new ObservableCollection<string>();

    private readonly ReadOnlyObservableCollection<string> readOnlyMakes;

    private readonly ReadOnlyObservableCollection<string> readOnlyModels;

    private readonly ReadOnlyObservableCollection<string> readOnlyModelCodes;

    private readonly ReadOnlyObservableCollection<string> readOnlyEngineCodes;

    private readonly ReadOnlyObservableCollection<string> readOnlyTransmissionCodes;

    /// <summary>
    /// Decides whether the matched database entry already equals the shared powertrain, so
    /// UpdatePowertrainFromDatabase copies only when they differ.
    /// </summary>
    private readonly ModelEngineTransmissionComparer comparer = new ModelEngineTransmissionComparer();

    [ObservableProperty]
    private int year = 2009;

    /// <summary>
    /// Resolves the three dependencies from the container; GetRequiredService throws if any of them
    /// is not registered.
    /// </summary>
    internal VehicleInformationStageViewModel(IServiceProvider serviceProvider) 
        : this(serviceProvider.GetRequiredService<PowertrainCollection>(),
               serviceProvider.GetRequiredService<IPowertrain>(),
               serviceProvider.GetRequiredService<IVibrationSettings>())
    {
    }

    internal VehicleInformationStageViewModel(PowertrainCollection powertrainDatabase, IPowertrain powertrain, IVibrationSettings vibrationSettings)
    {
        this.powertrainDatabase = powertrainDatabase;
        this.powertrain = powertrain;
        VibrationSettings = vibrationSettings;
        
        readOnlyMakes = new ReadOnlyObservableCollection<string>(makes);
        readOnlyModels = new ReadOnlyObservableCollection<string>(models);
        readOnlyModelCodes = new ReadOnlyObservableCollection<string>(modelCodes);
        readOnlyEngineCodes = new ReadOnlyObservableCollection<string>(engineCodes);
        readOnlyTransmissionCodes = new ReadOnlyObservableCollection<string>(transmissionCodes);
        
        // Seeds the selections, year and cylinder count from the powertrain's current state before
        // the handlers below are attached, so these calls do not receive the powertrain's own
        // events.
        OnModelChanged(this, EventArgs.Empty);
        OnEngineChanged(this, EventArgs.Empty);

        // Subscribed only after seeding; from here on every model, engine or transmission change
        // in the powertrain is mirrored back into this view model.
        this.powertrain.Model.ModelChanged += OnModelChanged;
        this.powertrain.Engine.EngineChanged += OnEngineChanged;
        this.powertrain.Transmission.TransmissionChanged += OnTransmissionChanged;

        powertrainDatabase.CollectionChanged += PowertrainDatabaseChanged;
        makes.AddRange(powertrainDatabase.GetMakes());
        // Selecting the first make starts the cascade through OnSelectedMakeChanged, and Makes[0]
        // throws if the database yields no makes. If this make equals the one already seeded, the
        // ObservableProperty setter raises no change and the cascade does not run again.
        SelectedMake = Makes[0];
    }

    [Obsolete("Don't use this, make this private after refactoring New Vehicle dialog.")]
    public PowertrainCollection PowertrainDatabase
    {
        get => powertrainDatabase;
    }

    public IVibrationSettings VibrationSettings
    {
        get => vibrationSettings;
        set => vibrationSettings = value;
    }

    public ReadOnlyObservableCollection<string> Makes
    {
        get => readOnlyMakes;
    }

    public ReadOnlyObservableCollection<string> Models
    {
        get => readOnlyModels;
    }

    public ReadOnlyObservableCollection<string> ModelCodes
    {
        get => readOnlyModelCodes;
    }

    public ReadOnlyObservableCollection<string> EngineCodes
    {
        get => readOnlyEngineCodes;
    }

    public ReadOnlyObservableCollection<string> TransmissionCodes
    {
        get => readOnlyTransmissionCodes;
    }

    /// <summary>
    /// Recomputed on every read; OnEngineChanged raises its change notice so bound views read it
    /// again.
    /// </summary>
    public string EngineConfiguration
    {
        get => powertrain.Engine.Configuration.GetLocalizedString();
    }

    public string TransmissionDriveType
    {
        get => powertrain.Transmission.DriveType.GetLocalizedString();
    }

    /// <summary>
    /// Enabled only when no database entry shares the argument's make, model name, model code,
    /// engine code and transmission code. Running it adds and saves the entry before loading it
    /// into the shared powertrain.
    /// </summary>
    [RelayCommand(CanExecute = nameof(PowertrainDoesNotExist))]
    private void NewPowertrain(IPowertrain p)
    {
        powertrainDatabase.AddDistinct(p);
        powertrainDatabase.SaveXml();
        powertrain.CopyFrom(p);
    }

    private bool PowertrainDoesNotExist(IPowertrain p)
    {
        return powertrainDatabase.Find(p.Model.Make, p.Model.Name, p.Model.Code, p.Engine.Code, p.Transmission.Code) == null;
    }

    partial void OnSelectedTransmissionCodeChanged(string? value)
    {
        UpdatePowertrainFromDatabase();
    }

    partial void OnSelectedEngineCodeChanged(string? value)
    {
        transmissionCodes.Clear();
        transmissionCodes.AddRange(powertrainDatabase.GetTransmissionCodes(SelectedEngineCode, SelectedModelCode));
        // Selecting the first transmission code runs the transmission handler;
        // TransmissionCodes[0] throws if the database lists none for this engine and model code.
        SelectedTransmissionCode = TransmissionCodes[0];
        UpdatePowertrainFromDatabase();
    }

    partial void OnSelectedModelCodeChanged(string? value)
    {
        engineCodes.Clear();
        engineCodes.AddRange(powertrainDatabase.GetEngineCodes(SelectedModelCode, SelectedModel));
        // Selecting the first engine code cascades down to transmissions before the lookup below
        // runs, so by then the transmission selection already belongs to the new engine.
        SelectedEngineCode = EngineCodes[0];
        UpdatePowertrainFromDatabase();
    }

    partial void OnSelectedModelChanged(string? value)
    {
        // The model is mirrored into the shared "vehicle.model" option only when such an option is
        // registered.
        ICommonOptions options = SimpleIoC.Current.Resolve<ICommonOptions>();
        if (options.Contains("vehicle.model"))
        {
            options.Option("vehicle.model")!.Value = SelectedModel;
        }

        modelCodes.Clear();
        modelCodes.AddRange(powertrainDatabase.GetModelCodes(SelectedMake, SelectedModel));
        SelectedModelCode = ModelCodes[0];
        UpdatePowertrainFromDatabase();
    }

    partial void OnSelectedMakeChanged(string? value)
    {
        ICommonOptions options = SimpleIoC.Current.Resolve<ICommonOptions>();
        if (options.Contains("vehicle.make"))
        {
            options.Option("vehicle.make")!.Value = SelectedMake;
        }
        models.Clear();
        models.AddRange(powertrainDatabase.GetModels(SelectedMake));
        // Example: choosing a new make reloads models and picks the first. If that model differs
        // from the old one, model codes, engine codes and transmission codes each reload and pick
        // their first entry in turn. The lookup runs at every level and can only match once all
        // five selections are set.
        SelectedModel = Models[0];
        UpdatePowertrainFromDatabase();
    }

    partial void OnCylinderCountChanged(int value)
    {
        // Writes straight through to the powertrain. OnEngineChanged writes the value back, and
        // the setter's equality check stops the loop once both values agree.
        powertrain.Engine.CylinderCount = value;
    }

    partial void OnYearChanged(int value)
    {
        powertrain.Model.Year = value;
    }

    [SuppressMessage("Style", "IDE0060:Remove unused parameter")]
    private void OnModelChanged(object? sender, System.EventArgs args)
    {
        // Each assignment starts its own cascade, so the make's cascade may pick a first model and
        // code before the powertrain's own model and code are applied in the next lines.
        SelectedMake = powertrain.Model.Make;
        SelectedModel = powertrain.Model.Name;
        SelectedModelCode = powertrain.Model.Code;
        // Years are held at 2009 or later. A model year of 2005 shows as 2009 and, if the shown
        // year changes, OnYearChanged writes 2009 back to the powertrain; 2015 stays 2015.
        Year = powertrain.Model.Year > 2009 ? powertrain.Model.Year : 2009;
    }

    [SuppressMessage("Style", "IDE0060:Remove unused parameter")]
    private void OnEngineChanged(object? sender, System.EventArgs args)
    {
        CylinderCount = powertrain.Engine.CylinderCount;
        OnPropertyChanged(nameof(EngineConfiguration));
    }

    [SuppressMessage("Style", "IDE0060:Remove unused parameter")]
    private void OnTransmissionChanged(object? sender, System.EventArgs args)
    {
        OnPropertyChanged(nameof(TransmissionDriveType));
        // As in the vehicle editor: the powertrain's own codes are selected where listed, the
        // transmission code read first, since the engine code's cascade may load another powertrain.
        string transmissionCode = powertrain.Transmission.Code;
        // A code missing from the currently loaded list is left unselected rather than forced into
        // the selection.
        if (engineCodes.Contains(powertrain.Engine.Code))
        {
            SelectedEngineCode = powertrain.Engine.Code;
        }
        if (transmissionCodes.Contains(transmissionCode))
        {
            SelectedTransmissionCode = transmissionCode;
        }
    }

    /// <summary>
    /// Returns early while any of the five selections is null or empty, leaving the shared
    /// powertrain untouched.
    /// </summary>
    private void UpdatePowertrainFromDatabase()
    {
        if (string.IsNullOrEmpty(SelectedMake))
        {
            return;
        }

        if (string.IsNullOrEmpty(SelectedModel))
        {
            return;
        }

        if (string.IsNullOrEmpty(SelectedModelCode))
        {
            return;
        }

        if (string.IsNullOrEmpty(SelectedEngineCode))
        {
            return;
        }

        if (string.IsNullOrEmpty(SelectedTransmissionCode))
        {
            return;
        }

        // The match compares make, model code, engine code and transmission code but not the model
        // name. With no match, the shared powertrain keeps its current values.
        IPowertrain? p = powertrainDatabase.FirstOrDefault((p) => p.Model.Make == SelectedMake && p.Model.Code == SelectedModelCode && p.Engine.Code == SelectedEngineCode && p.Transmission.Code == SelectedTransmissionCode);
        if (p != null)
        {
            if (!comparer.Equals(powertrain, p))
            {
                powertrain.CopyFrom(p);
            }
        }
    }

    private void PowertrainDatabaseChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        OnPropertyChanged(nameof(Makes));
        // On an add, the make of the first added entry is selected, found at the event's
        // NewStartingIndex. Any other change selects the first entry's make, which assumes the
        // database is not empty.
        if (e.Action == NotifyCollectionChangedAction.Add)
        {
            SelectedMake = powertrainDatabase[e.NewStartingIndex].Model.Make;
            return;
        }
        SelectedMake = powertrainDatabase.FirstOrDefault()!.Model.Make;
    }
}
