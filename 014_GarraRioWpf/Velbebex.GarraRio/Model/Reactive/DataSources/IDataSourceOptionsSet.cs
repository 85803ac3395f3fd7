using NorleFen.Reactive.Options;

namespace Velbebex.GarraRio.Reactive.DataSources
{
    /// <summary>
    /// The options of a data source, such as a serial decoder's: the name it is shown under.
    /// </summary>
    public interface IDataSourceOptionsSet
    {
        /// <summary>The data source's name, e.g. "A" for a decoder shown as "Decoder A".</summary>
        IValueOption<string> NameOption { get; }
    }
}
