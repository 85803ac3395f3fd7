namespace Velbebex.Common.Types.SetupWizard
{
    /// <summary>
    /// The guided interactive tests.
    /// </summary>
    public enum TestType
    {
        None,
        Battery,
        Starter,
        Charging,
        Compression,
    }

    /// <summary>
    /// The parts of a test's texts (a key is bundle::test::part).
    /// </summary>
    public enum TestItemType
    {
        Title,
        Summary,
        Steps,
    }

    /// <summary>
    /// The parts of a test's steps.
    /// </summary>
    public enum StepSectionType
    {
        Heading,
    }
}
