/*
 * Supports adding a new custom PID: the fields start empty, the title comes from resources, and a
 * candidate PID is checked against both the capturing list and the library list. Both lists are
 * kept as the references passed in, so each duplicate check sees their contents at call time.
 */
using System.Collections.Generic;
using System.Linq;
using Velbebex.Automotive.OBD.Commands;

namespace NoiseVibrationHarshness.Gui.NVHDatabase.ObdPidLibrary
{
    public class AddBehaviour : IAddEditBehaviour
    {
        private readonly List<ObdiiBase<double>> m_capturingList;
        private readonly List<ObdiiBase<double>> m_libraryList;
        private string m_pid;
        private string m_description;
        private string m_formula;
        private string m_units;

        public AddBehaviour(List<ObdiiBase<double>> libraryList, List<ObdiiBase<double>> capturingList)
        {
            m_libraryList = libraryList;
            m_capturingList = capturingList;
            // All four fields start as empty strings, not null.
            Pid = Description = Formula = Units = string.Empty;
        }

        public string Title => Properties.Resources.AddBehaviourTitle;

        public string Pid { get => m_pid; private set => m_pid = value; }

        public string Description { get => m_description; private set => m_description = value; }

        public string Formula { get => m_formula; private set => m_formula = value; }

        public string Units { get => m_units; private set => m_units = value; }

        public bool FoundDuplicate(ObdiiCustom pid)
        {
            // Union merges the two lists and drops entries the comparer treats as equal. The
            // result is true when any remaining entry reports IsDuplicate for the candidate, and
            // false when both lists are empty.
            var found = m_capturingList.Union(m_libraryList, new PidDuplicateEqualityComparer())
                                       .Any(p => p.IsDuplicate(pid));

            return found;
        }
    }
}
