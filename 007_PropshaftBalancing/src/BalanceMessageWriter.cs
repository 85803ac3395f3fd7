/*
 * Builds the step-by-step operator text for a propshaft balancing run by writing localized
 * resource strings, line by line, into an IBalanceUIControl. Most Show methods first clear the
 * text area and then add their lines in a fixed order, so each call replaces the previous screen
 * instead of appending to it. ShowResourceMessageBox only raises a message box and leaves the text
 * area alone. An optional licence string, given at construction, is printed with a separator line
 * on the result screens through ShowLicence. Caller-supplied values such as imbalance and weight
 * text arrive already formatted and are inserted as they are.
 */
using System;
using MelnoZa.Common.Security;
using Velbebex.Common;
using Velbebex.Devices;
using PropshaftBalancing.Controls;
using PropshaftBalancing.WeightPlacement;
using Rs = PropshaftBalancing.Properties.Resources;

internal class BalanceMessageWriter
{
    /// <summary>
    /// Underlying value of OemType that IsOemTypeTwo compares against.
    /// </summary>
    private const int OemTypeTwo = 2;

    /// <summary>
    /// Stays null when the single-argument constructor is used, which makes ShowLicence print
    /// nothing.
    /// </summary>
    private readonly string _licenceString;
    IBalanceUIControl _ui;
    /// <summary>
    /// Chains to the UI-only constructor, so _ui is assigned before the licence text.
    /// </summary>
    public BalanceMessageWriter(IBalanceUIControl ui, string licenceString): this(ui)
    {
        _licenceString = licenceString;
    }

    public BalanceMessageWriter(IBalanceUIControl ui)
    {
        _ui = ui;
    }

    public static bool IsOemTypeTwo
    {
        get
        {
            // The feature is read again on every access, with no caching. If it is missing or does
            // not parse, TryParse leaves oemType at its zero value, so the property returns false.
            // A numeric string such as "2" parses to value 2 even without a named member.
            Enum.TryParse(FeaturesLookup.GetInstance().GetFeature("OemType"), out OemType oemType);
            return (int)oemType == OemTypeTwo;
        }
    }

    public void ShowSetupInstructions(IWeightPlacement weightPlacement)
    {
        _ui.ClearText();
        _ui.AddText(AppResources.GetString("Message_Ready_To_Begin", true, false));
        _ui.AddText(string.Empty);
        _ui.AddText(AppResources.GetString("Message_Setup", true, false));
        _ui.AddText(AppResources.GetString("Message_Place_Reflective_Strip", true, false));

        // The remove-weights step is listed only when the OEM type is two.
        if (IsOemTypeTwo)
        {
            _ui.AddText(AppResources.GetString("Message_Remove_All_Balance_Weights", true, false));
        }
        
        _ui.AddText(AppResources.GetString("Message_Place_Vibration_Sensor", true, false));
        _ui.AddText(string.Empty);

        // Placement-specific setup lines, followed by a blank spacer, go between the sensor step
        // and the ready prompt, but only when the placement supplies any.
        var setupText = weightPlacement.SetupText;

        if (setupText != null)
        {
            _ui.AddText(setupText);
            _ui.AddText(string.Empty);
        }

        _ui.AddText(AppResources.GetString("Message_Ready_To_Run", true, false));
    }

    public void ShowBaseLineCalibration()
    {
        _ui.ClearText();
        _ui.AddText(AppResources.GetString("Message_Base_Line_Cal", true, false));
        _ui.AddText(string.Empty);
        _ui.AddText(AppResources.GetString("Message_Select_High_Gear", true, false));
        _ui.AddText(AppResources.GetString("Message_Accelerate_Engine", true, false));
    }

    /// <summary>
    /// Unlike the other result screens, this one puts the licence block before the stop-engine
    /// line.
    /// </summary>
    public void ShowCalibrationStop(string shortInstruction)
    {
        _ui.ClearText();
        ShowLicence();
        _ui.AddText(AppResources.GetString("Message_Stop_Engine", true, false));
        _ui.AddText(string.Empty);
        _ui.AddText(shortInstruction);
        _ui.AddText(AppResources.GetString("Message_Calibration_Extra", true, false));
    }

    public void ShowWeightCalibration()
    {
        _ui.ClearText();
        _ui.AddText(AppResources.GetString("Message_Weight_Calibration", true, false));
        _ui.AddText(string.Empty);
        _ui.AddText(AppResources.GetString("Message_Select_High_Gear", true, false));
        _ui.AddText(AppResources.GetString("Message_Accelerate_Engine", true, false));
    }
    
    public void ShowInitialImbalance(string imbalance)
    {
        _ui.ClearText();
        _ui.AddText(AppResources.GetString("Message_Stop_Engine", true, false));
        _ui.AddText(string.Empty);
        ShowLicence();
        _ui.AddText(string.Format(AppResources.GetString("Instructions_Initial_Imbalance_of_X", true, false), imbalance));
        _ui.AddText(AppResources.GetString("Message_Warning_Imbalance_Exceeds", true, false));
    }

    /// <summary>
    /// actualdescription must not be null, because Contains is called on it.
    /// </summary>
    public void ShowNoBalanceRequired(string actualWeightText, string imbalanceTooLow, string setupWeightText, string actualdescription)
    {
        _ui.ClearText();
        _ui.AddText(AppResources.GetString("Message_Stop_Engine", true, false));
        _ui.AddText(string.Empty);
        ShowLicence();
        _ui.AddText(string.Format(AppResources.GetString("PropshaftBalancingPlugin_CurrentImbalanceBelowMinimum", true, false), actualWeightText, imbalanceTooLow));
        _ui.AddText(AppResources.GetString("Message_No_Balancing_Required", true, false));
        
        var noWeightsRequiredText = AppResources.GetString("NutWeightPlacement_WeightPlacementDescription_No_weights_required", true, false);
        
        // When the description already says that no weights are required, the screen ends after
        // the no-balancing message and the optional weight lines are skipped.
        if (actualdescription.Contains(noWeightsRequiredText))
        {
            return;
        }
        
        _ui.AddText(string.Format(AppResources.GetString("Vector_OptionalWeight", true, false)));
        _ui.AddText(actualdescription);
        _ui.AddText(setupWeightText);
    }
    
    /// <summary>
    /// The description is added to the text area even when it is empty, but the confirmation box is
    /// shown only for a non-empty description, which also serves as the box text.
    /// </summary>
    public void ShowRemoveWeightsPrompt(string weightPlacementDescription, string imbalance, string skippedWeightText)
    {
        _ui.ClearText();
        _ui.AddText(AppResources.GetString("Message_Stop_Engine", true, false));
        _ui.AddText(string.Empty);
        ShowLicence();
        _ui.AddText(string.Format(AppResources.GetString("Instructions_Initial_Imbalance_of_X", true, false), imbalance));
        _ui.AddText(skippedWeightText);
        _ui.AddText(weightPlacementDescription);
        
        if (!string.IsNullOrEmpty(weightPlacementDescription))
        {
            _ui.ShowMessageBox(weightPlacementDescription, AppResources.GetString("MessageBox_RemoveConfirmationRequired", true, false));
        }
    }

    /// <summary>
    /// Shows a message box without clearing or changing the text area.
    /// </summary>
    public void ShowResourceMessageBox()
    {
        _ui.ShowMessageBox(Rs.InconclusiveResultsHigherWeightInstruction, Rs.MessageFail);
    }

    public void ShowAccelerateEngine()
    {
        _ui.ClearText();
        _ui.AddText(AppResources.GetString("Message_Accelerate_Engine", true, false));
    }

    /// <summary>
    /// AddStopMessage clears the screen and writes the final imbalance, then the minimum weight is
    /// appended in brackets after the message, e.g. "&lt;message&gt; (10 g)".
    /// </summary>
    public void ShowBelowMinimumWeight(string actualWeightText, string minWeightText)
    {
        AddStopMessage(actualWeightText);
        _ui.AddText(string.Format("{0} ({1})", AppResources.GetString("Message_Bellow_Minimum_Weight", true, false), minWeightText));
    }


    public void ShowVerificationFailed(string actualWeightText)
    {
        AddStopMessage(actualWeightText);
        _ui.AddText(AppResources.GetString("Message_VerificationFailed", true, false));
        _ui.AddText(AppResources.GetString("Message_Imbalance_Above_Threshold", true, false));
    }

    public void ShowAccelerateEngineOnly()
    {
        _ui.ClearText();
        _ui.AddText(AppResources.GetString("Message_Accelerate_Engine", true, false));
    }

    /// <summary>
    /// The final-imbalance line and its spacer are left out when resultVibrationText is null or
    /// empty. The closing line's first placeholder gets the increased or reduced word, chosen by
    /// increased, and its second gets resultText.
    /// </summary>
    public void ShowFinalImbalance(string resultVibrationText, string resultText, bool increased)
    {
        _ui.ClearText();
        _ui.AddText(AppResources.GetString("Message_Stop_Engine", true, false));
        _ui.AddText(string.Empty);

        if (!string.IsNullOrEmpty(resultVibrationText))
        {
            _ui.AddText(string.Format(AppResources.GetString("BalanceProcedure_FinalImbalance", true, false), resultVibrationText));
            _ui.AddText(string.Empty);
        }

        _ui.AddText(string.Format(AppResources.GetString("PropshaftBalancingPlugin_TheImbalance", true, false), increased ? AppResources.GetString("Message_Increased", true, false) : AppResources.GetString("Message_Reduced", true, false), resultText));
    }

    /// <summary>
    /// Shared opening for screens that report a final imbalance: clears the text, then writes the
    /// stop-engine line and the formatted final imbalance, each followed by a blank line.
    /// </summary>
    private void AddStopMessage(string actualWeightText)
    {
        _ui.ClearText();
        _ui.AddText(AppResources.GetString("Message_Stop_Engine", true, false));
        _ui.AddText(string.Empty);
        _ui.AddText(string.Format(AppResources.GetString("BalanceProcedure_FinalImbalance", true, false), actualWeightText));
        _ui.AddText(string.Empty);
    }

    /// <summary>
    /// Prints nothing when no licence string was given, so screens built without one carry no
    /// separator either.
    /// </summary>
    private void ShowLicence()
    {
        if (!string.IsNullOrEmpty(_licenceString))
        {
            _ui.AddText(_licenceString);
            _ui.AddText("------------------------------------------");
        }
    }
}
