/// <summary>
/// Two-value toggle state where Off is 0 and On is 1.
/// </summary>
internal enum ToggleState
{
    Off = 0,
    On = 1
}
