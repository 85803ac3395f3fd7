namespace Velbebex.GarraRio
{
    /// <summary>
    /// Keeps files from being loaded one on top of another: after a load, loading stays off until the program
    /// is idle again. The program gives its own through <see cref="LoadingThrottleProvider"/>.
    /// </summary>
    public abstract class RapidLoadingAnticrashHackBase
    {
        public abstract void DisallowLoadingUntilNextIdlePeriod();

        public abstract bool LoadingEnabled { get; }
    }

    /// <summary>
    /// The throttle the scope's file loading asks (<see cref="Reactive.SaveLoad.Loading.ProgressiveScopeFileModel"/>);
    /// null lets every load through.
    /// </summary>
    public static class LoadingThrottleProvider
    {
        public static RapidLoadingAnticrashHackBase Throttle { get; set; }
    }
}
