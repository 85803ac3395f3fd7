/*
 * Pairs one ISO 15765 configuration with a single baud rate; both are fixed at construction and
 * can only be read afterwards.
 */
namespace Velbebex.Automotive.AdvancedConfiguration
{
    public class Iso15765ConfigurationWithSingleBaudRate
    {
        /// <summary>
        /// The configuration is held by reference, not copied, so later changes to that object are
        /// visible through Configuration.
        /// </summary>
        private readonly Iso15765.Iso15765ConfigurationBase _configuration;
        private readonly uint _baudRate;

        public Iso15765ConfigurationWithSingleBaudRate(Iso15765.Iso15765ConfigurationBase configuration, uint baudRate)
        {
            _configuration = configuration;
            _baudRate = baudRate;
        }

        public Iso15765.Iso15765ConfigurationBase Configuration
        {
            get { return _configuration; }
        }

        public uint BaudRate
        {
            get { return _baudRate; }
        }
    }

}
