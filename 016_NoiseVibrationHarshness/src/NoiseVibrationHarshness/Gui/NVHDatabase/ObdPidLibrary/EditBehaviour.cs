using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Velbebex.Automotive.OBD.Commands;

namespace NoiseVibrationHarshness.Gui.NVHDatabase.ObdPidLibrary
{
    /// <summary>
    /// Edit mode: the fields start with the edited PID's values, and the changed PID is checked against both
    /// existing lists without the edited PID itself (the mirror of <see cref="AddBehaviour"/>).
    /// </summary>
    public class EditBehaviour : IAddEditBehaviour
    {
        private readonly ObdiiCustom m_oldPid;
        private readonly List<ObdiiBase<double>> m_libraryList;
        private readonly List<ObdiiBase<double>> m_capturingList;

        public EditBehaviour(ObdiiCustom oldPid, List<ObdiiBase<double>> libraryList, List<ObdiiBase<double>> capturingList)
        {
            m_oldPid = oldPid;
            m_libraryList = libraryList;
            m_capturingList = capturingList;
        }

        public string Title => Properties.Resources.EditBehaviourTitle;

        public string Pid => m_oldPid.Pid.ToString("X2", CultureInfo.InvariantCulture);

        public string Description => m_oldPid.Name;

        public string Formula => m_oldPid.Formula;

        public string Units => m_oldPid.Units?.Symbol ?? string.Empty;

        public bool FoundDuplicate(ObdiiCustom pid)
        {
            return m_capturingList.Union(m_libraryList, new PidDuplicateEqualityComparer())
                                  .Where(p => !ReferenceEquals(p, m_oldPid))
                                  .Any(p => p.IsDuplicate(pid));
        }
    }
}
