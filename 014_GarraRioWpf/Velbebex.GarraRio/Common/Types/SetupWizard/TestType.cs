namespace Velbebex.Common.Types.SetupWizard
{
    /// <summary>
    /// The guided tests the setup wizard sets the scope up for (ViewModels/SetupWizard/Tests.xml holds their
    /// setups).
    /// </summary>
    public enum TestType
    {
        RelativeCompression,
        StarterMotor,
        AlternatorRipple,
    }

    /// <summary>
    /// The texts of a guided test, as the keys of its texts name them.
    /// </summary>
    public enum TestItemType
    {
        Title,
        Summary,
        Steps,
    }

    /// <summary>
    /// The parts of the steps' section.
    /// </summary>
    public enum StepSectionType
    {
        Heading,
    }
}
