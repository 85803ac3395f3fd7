namespace Velbebex.ViewModels.Services.Lifetime
{
    /// <summary>
    /// The program's lifetime, as the view models see it.
    /// </summary>
    public interface IApplicationModel
    {
        /// <summary>
        /// Closes the program.
        /// </summary>
        void Exit();

        /// <summary>
        /// Releases what the program holds; called once, as it exits.
        /// </summary>
        void Shutdown();
    }
}
