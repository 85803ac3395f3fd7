namespace Velbebex.GarraRio
{
    /// <summary>
    /// Starts the scope model: <see cref="PreRun"/> before the view models are registered,
    /// <see cref="CreateDeviceController"/> once the services are.
    /// </summary>
    public static class Bootstrap
    {
        /// <summary>
        /// The result of <see cref="PreRun"/>, for the registrations that need the model.
        /// </summary>
        public static BootstrapResult Result { get; private set; }

        public static BootstrapResult PreRun()
        {
            Result = new BootstrapResult();
            return Result;
        }

        /// <summary>
        /// Makes the device controller and its scope model into the result of <see cref="PreRun"/>.
        /// </summary>
        public static DeviceController CreateDeviceController()
        {
            Result.DeviceController = new DeviceController();
            return Result.DeviceController;
        }
    }

    /// <summary>
    /// What the start of the scope model gives the program.
    /// </summary>
    public sealed class BootstrapResult
    {
        public DeviceController DeviceController { get; internal set; }
    }
}
