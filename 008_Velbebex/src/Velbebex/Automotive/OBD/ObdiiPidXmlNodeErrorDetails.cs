/*
 * Data holder for one ObdiiPid XML node that failed to load: an error type plus the pid, formula,
 * units, description and visibility, all as strings.
 */
namespace Velbebex.Automotive.OBD
{
    public class ObdiiPidXmlNodeErrorDetails
    {
        public ObdiiCustomXmlErrorType Type { get; set; }

        public string Pid { get; set; }

        public string Formula { get; set; }

        public string Units { get; set; }

        public string Description { get; set; }

        public string IsVisible { get; set; }
    }
}
