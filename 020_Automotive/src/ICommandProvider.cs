/// <summary>
/// Exposes the IOCTL command that an implementing type stands for.
/// </summary>
internal interface ICommandProvider
{
    IoControlCommand Command { get; }
}
