namespace Velbebex.MVVM.IoC
{
    /// <summary>
    /// The names the container's registrations answer to (a registration answers to the name of its
    /// implementing type).
    /// </summary>
    public static class ContainerNames
    {
        public const string IViewLocator = "ViewLocator";
    }
}
