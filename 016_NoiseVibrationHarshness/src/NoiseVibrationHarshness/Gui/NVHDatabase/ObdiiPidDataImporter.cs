/*
 * Imports custom OBD-II PID definitions from an exported XML file into a library list and a
 * capturing list that the caller owns. Import drives the whole flow: it picks a file, parses it,
 * reports per-entry loading errors, then narrows the loaded custom PIDs through protected,
 * duplicate and already-identical filters before collecting conflicts with existing entries. Each
 * conflict is resolved by the user through a dialog, and only then are the surviving PIDs written
 * into the shared lists. Any cancel along the way returns early and leaves both lists untouched.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using NoiseVibrationHarshness.Properties;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.Commands;

namespace NoiseVibrationHarshness.Gui.NVHDatabase
{
    public class ObdiiPidDataImporter
    {
        /// <summary>
        /// Both lists are the caller's own instances, stored by reference, so every import changes
        /// them in place.
        /// </summary>
        private readonly List<ObdiiBase<double>> _libraryList;
        private readonly List<ObdiiBase<double>> _capturingList;

        public ObdiiPidDataImporter(List<ObdiiBase<double>> libraryList,
                                    List<ObdiiBase<double>> capturingList)
        {
            _libraryList = libraryList;
            _capturingList = capturingList;
        }

        /// <summary>
        /// A Yes-to-all or No-to-all answer latches for the rest of the loop. For example, with
        /// three conflicts and No-to-all chosen on the first, all three get
        /// ReplaceWithPidFromExportFile set to false without showing further dialogs.
        /// </summary>
        public static void AskUserToResolveEachConflict(PidImportConflict[] conflicts, out bool userCancelled)
        {
            userCancelled = false;
            bool yesToAll = false;
            bool noToAll = false;

            foreach (var conflict in conflicts)
            {
                var dialogResult = noToAll ? ConflictDialogResponse.No :
                                            yesToAll ? ConflictDialogResponse.Yes :
                                                       PidImportConflictResolutionDialog.ShowDialog(conflict);
                switch (dialogResult)
                {
                    // Cancel returns at once, so later conflicts keep their default flag, which
                    // reads as keep-existing.
                    case ConflictDialogResponse.Cancel: userCancelled = true; return;
                    // The latching answers are turned into plain Yes or No so that the assignments
                    // below handle the current conflict as well.
                    case ConflictDialogResponse.YesToAll: yesToAll = true; dialogResult = ConflictDialogResponse.Yes; break;
                    case ConflictDialogResponse.NoToAll: noToAll = true; dialogResult = ConflictDialogResponse.No; break;
                }

                if (dialogResult == ConflictDialogResponse.Yes)
                    conflict.ReplaceWithPidFromExportFile = true;

                if (dialogResult == ConflictDialogResponse.No)
                    conflict.ReplaceWithPidFromExportFile = false;
            }
        }

        /// <summary>
        /// Every loaded PID that is a duplicate of a conflict's imported PID is removed when the
        /// user chose to keep the existing one, so it never reaches the import step.
        /// </summary>
        public static void RemovePidsFromListWhereTheUserHasChosenToKeepExisting(
                                    PidImportConflict[] conflicts, 
                                    List<ObdiiCustom> loadedCustomPids)
        {
            foreach (var conflict in conflicts)
            {
                if (conflict.KeepExistingPid)
                    loadedCustomPids.RemoveAll(loadedCustompid => loadedCustompid.IsDuplicate(conflict.PidToPossiblyImport));
            }
        }

        public static ObdiiCommandList LoadExportedPidLibrary(string filename, out ObdiiPidXmlNodeErrorDetails[] encounteredNodeErrorDetails)
        {
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return LoadExportedPidLibrary(fs, out encounteredNodeErrorDetails);
            }
        }

        /// <summary>
        /// Returns null if the stream is not well-formed XML or if the document root is not the
        /// expected element; in both cases the error array stays empty.
        /// </summary>
        public static ObdiiCommandList LoadExportedPidLibrary(Stream stream, out ObdiiPidXmlNodeErrorDetails[] encounteredNodeErrorDetails)
        {
            encounteredNodeErrorDetails = System.Array.Empty<ObdiiPidXmlNodeErrorDetails>();

            var xmlDocument = new XmlDocument();
            try
            {
                xmlDocument.Load(stream);
            }
            catch (XmlException)
            {
                return null;
            }

            var exportedObdiiPidConfigurationDataNode = xmlDocument.SelectSingleNode("ExportedObdiiPidConfigurationData");
            var obdiiCommandList = null as ObdiiCommandList;
            if (exportedObdiiPidConfigurationDataNode != null)
                obdiiCommandList = LoadExportedPidLibrary(exportedObdiiPidConfigurationDataNode, out encounteredNodeErrorDetails);

            return obdiiCommandList;
        }

        /// <summary>
        /// The node must itself be the export root element. Without a PidLibrary child the result
        /// is null. Otherwise the error details come straight from ObdiiCommandList.LoadXml.
        /// </summary>
        public static ObdiiCommandList LoadExportedPidLibrary(XmlNode xmlNode, out ObdiiPidXmlNodeErrorDetails[] encounteredNodeErrorDetails)
        {
            ObdiiCommandList result = null;

            encounteredNodeErrorDetails = System.Array.Empty<ObdiiPidXmlNodeErrorDetails>();
            if (xmlNode.Name == "ExportedObdiiPidConfigurationData")
            {
                var pidLibraryNode = xmlNode.SelectSingleNode("PidLibrary");
                if (pidLibraryNode != null)
                {
                    result = new ObdiiCommandList();
                    encounteredNodeErrorDetails = result.LoadXml(pidLibraryNode, ObdiiPropertySet.Definition);
                }
            }

            return result;
        }

        /// <summary>
        /// Only one of the type checks can match a given entry. A MissingPidValue entry with a null
        /// Pid gets no message here, because ShowSkippedPidsSummary counts those entries instead.
        /// When there is no message, the out flag is false and no box is shown.
        /// </summary>
        private static void ShowPidLoadingError(ObdiiPidXmlNodeErrorDetails errorDetails, out bool stopLoadingAndCancel)
        {
            string message = null;

            if (errorDetails.Type == ObdiiCustomXmlErrorType.MissingNameOrValue)
                message = string.Format(Resources.ImportXmlNodeErrorToUser, errorDetails.Pid);

            if (errorDetails.Type == ObdiiCustomXmlErrorType.ValueOutOfRange)
                message = string.Format(Resources.ImportXmlNodeErrorToUser2, errorDetails.Pid);

            if (errorDetails.Type == ObdiiCustomXmlErrorType.MissingPidValue && errorDetails.Pid != null)
                message = string.Format(Resources.ImportXmlNodeErrorToUser3, errorDetails.Pid);

            if (errorDetails.Type == ObdiiCustomXmlErrorType.InvalidFormula)
                message = string.Format(Resources.ImportXmlNodeErrorToUser4, errorDetails.Pid, errorDetails.Formula);

            stopLoadingAndCancel = message != null && MessageBox.Show(message, null, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel;
        }

        /// <summary>
        /// Entries with a missing PID value and a null Pid count as skipped. Entries with a
        /// non-null Pid were already shown one by one. If both kinds exist, the first pair of
        /// messages is used; if only null-Pid entries exist, the second pair is used; if only
        /// non-null-Pid entries exist, no summary appears. For example, three null-Pid entries and
        /// no others yield ImportMissingPidEntriesCountSkipped formatted with 3.
        /// </summary>
        private static void ShowSkippedPidsSummary(ObdiiPidXmlNodeErrorDetails[] details, out bool stopLoadingAndCancel)
        {
            var conflicts = details.Count(d => d.Type == ObdiiCustomXmlErrorType.MissingPidValue && d.Pid == null);
            var invalids  = details.Count(d => d.Type == ObdiiCustomXmlErrorType.MissingPidValue && d.Pid != null);

            var isThereAConflict = conflicts > 0;
            var isThereInvalid   = invalids  > 0;

            string     errorMessage = null;
            if (isThereInvalid)
            {
                if (isThereAConflict)
                    errorMessage = conflicts == 1 ? Resources.ImportMissingPidOneEntrySkipped
                                                  : string.Format(Resources.ImportMissingPidEntriesSkipped, conflicts);
            }
            else
            if (isThereAConflict)
                errorMessage = conflicts == 1 ? Resources.ImportMissingPidSingleEntrySkipped
                                              : string.Format(Resources.ImportMissingPidEntriesCountSkipped, conflicts);

            stopLoadingAndCancel = (errorMessage != null && MessageBox.Show(errorMessage, null, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel);
        }

        /// <summary>
        /// Messages are shown in document order, and the first Cancel stops before the summary.
        /// </summary>
        private static void ShowPidLoadingErrors(ObdiiPidXmlNodeErrorDetails[] details, out bool stopLoadingAndCancel)
        {
            stopLoadingAndCancel = false;

            foreach (var errorDetails in details)
            {
                ShowPidLoadingError(errorDetails, out stopLoadingAndCancel);
                if (stopLoadingAndCancel)
                    return;
            }

            ShowSkippedPidsSummary(details, out stopLoadingAndCancel);
        }

        /// <summary>
        /// FileName is read even when the dialog is dismissed, so callers must use it only after an
        /// OK result.
        /// </summary>
        public static DialogResult ShowImportDialog(out string filename)
        {
            using (var openFileDialog = new OpenFileDialog
            {
                AddExtension            = true,
                AutoUpgradeEnabled      = true,
                CheckFileExists         = true,
                CheckPathExists         = false,
                DefaultExt              = "pdpid",
                DereferenceLinks        = true,
                Filter                  = Resources.ImportExportDialogFilter,
                Title                   = Resources.ImportPidDialogTitle,
                FilterIndex             = 1,
                Multiselect             = false,
                ReadOnlyChecked         = false,
                RestoreDirectory        = false,
                ShowHelp                = false,
                ShowReadOnly            = false,
                SupportMultiDottedExtensions = false,
                ValidateNames           = true,
            })
            {
                var result = openFileDialog.ShowDialog();
                filename = openFileDialog.FileName;

                return result;
            }
        }

        /// <summary>
        /// Each PID is compared with every PID already kept, so the first occurrence wins. For
        /// example, the input A, B, A2, where A2 duplicates A, returns A and B with discardedPids
        /// set to 1.
        /// </summary>
        public static ObdiiCustom[] KeepOnlyFirstPidForAnyGivenPidValueAndFormula(ObdiiCustom[] pids, out int discardedPids)
        {
            var x = new List<ObdiiCustom>(pids.Length);
            discardedPids = 0;
            foreach (var pid in pids)
            {
                if (x.Any(xx => pid.IsDuplicate(xx)))
                    discardedPids += 1; // We already have a pid with this value (value and formula are the same)
                else
                    x.Add(pid);
            }

            return x.ToArray();
        }

        /// <summary>
        /// The flag is true when the file dialog is not confirmed, when the user cancels a
        /// loading-error message, or when the user cancels conflict resolution.
        /// </summary>
        public void Import(out bool userCancelledOrLoadingErrorOccurred)
        {
            userCancelledOrLoadingErrorOccurred = false;
            if (ShowImportDialog(out string filename) == DialogResult.OK)
            {
                var commandList = LoadExportedPidLibrary(filename, out var pidLoadingDetails);

                if (commandList == null)
                {
                    MessageBox.Show(Resources.ImportUnableToLoadFile, null, MessageBoxButtons.OK,MessageBoxIcon.Error);
                    return;
                }

                // Loading errors are reported before any filtering, so cancelling here leaves both
                // lists unchanged.
                ShowPidLoadingErrors(pidLoadingDetails, out userCancelledOrLoadingErrorOccurred);
                if (userCancelledOrLoadingErrorOccurred)
                    return;

                // The filters run in a fixed order. Protected and identical definitions go first,
                // then duplicates inside the file, then library matches. Conflicts are computed
                // only on what remains.
                var customPids = commandList.OfType<ObdiiCustom>().ToArray();
                customPids = FilterOutAnyPidsThatWouldConflictWithProtectedReadOnlyPids(customPids);
                customPids = KeepOnlyFirstPidForAnyGivenPidValueAndFormula(customPids, out var discardedPids);
                customPids = FilterOutAnyPIdsThatAlreadyHaveIdenticalDefinitionsInTheLibraryOrCaptureLists(customPids);
                var conflicts   = GetPidImportConflicts(customPids);

                AskUserToResolveEachConflict(conflicts, out userCancelledOrLoadingErrorOccurred);
                if (userCancelledOrLoadingErrorOccurred)
                    return;

                // The same customPids array used to find conflicts is passed on, so the
                // keep-existing choices line up with the PIDs they name.
                ImportLoadedPidConfigurationData(customPids, conflicts);
            }
            else
                userCancelledOrLoadingErrorOccurred = true;
        }

        public ObdiiCustom[] FilterOutAnyPIdsThatAlreadyHaveIdenticalDefinitionsInTheLibraryOrCaptureLists(ObdiiCustom[] pidsToFilter)
        {
            // A PID is dropped only when it Equals an entry already in the library list.
            return pidsToFilter.Where(a => !_libraryList.Any(b => a.Equals(b))).ToArray();
        }

        public ObdiiCustom[] FilterOutAnyPidsThatWouldConflictWithProtectedReadOnlyPids(ObdiiCustom[] pidsToFilter)
        {
            return pidsToFilter.Where(a => !ProtectedPidDefinitionExistsThatConflictsWithThisOne(a)).ToArray();
        }

        /// <summary>
        /// The conflicts are applied to a copy of the loaded array, so the caller's array is not
        /// changed.
        /// </summary>
        public void ImportLoadedPidConfigurationData(ObdiiCustom[] loadedPids, PidImportConflict[] conflicts)
        {
            var filteredList = loadedPids.ToList();
            RemovePidsFromListWhereTheUserHasChosenToKeepExisting(conflicts, filteredList);
            ImportLoadedPidConfigurationData(filteredList);
        }

        public void ImportLoadedPidConfigurationData(List<ObdiiCustom> loadedPids, bool retainReplacedPidsLocation = true)
        {
            foreach (var loadedPid in loadedPids)
                ImportLoadedPid(loadedPid, retainReplacedPidsLocation);
        }

        /// <summary>
        /// The protected check repeats here because this public overload can be called without the
        /// Import filters. All duplicates are removed from the library before one deep copy is
        /// added.
        /// </summary>
        public void ImportLoadedPid(ObdiiCustom loadedPid, bool retainReplacedPidsLocation)
        {
            if (ProtectedPidDefinitionExistsThatConflictsWithThisOne(loadedPid))
                return;

            _libraryList.RemoveAll(pid => pid.IsDuplicate(loadedPid));

            // A PID that replaced an entry in the capturing list is appended to its end as a
            // second, separate deep copy, so the two lists never share an instance.
            var replacedCapturedPid = _capturingList.RemoveAll(pid => pid.IsDuplicate(loadedPid)) > 0;
            _libraryList.Add(loadedPid.DeepCopy() as ObdiiCustom);

            if (retainReplacedPidsLocation && replacedCapturedPid)
                _capturingList.Add(loadedPid.DeepCopy() as ObdiiCustom);
        }

        /// <summary>
        /// The capturing list is searched first, so a PID with duplicates in both lists yields a
        /// single conflict marked CapturingList. PIDs with no duplicate produce no conflict and are
        /// imported directly.
        /// </summary>
        public PidImportConflict[] GetPidImportConflicts(ObdiiCustom[] loadedList)
        {
            var conflicts = new List<PidImportConflict>();

            foreach (var loadedPid in loadedList)
            {
                var existingPidInCaptureList = _capturingList.OfType<ObdiiCustom>()
                                                            .FirstOrDefault(p => p.IsDuplicate(loadedPid));

                if (existingPidInCaptureList != null)
                    conflicts.Add(new PidImportConflict(loadedPid, existingPidInCaptureList, ExistingPidsLocation.CapturingList));
                else
                {
                    var existingPidInLibrary = _libraryList.OfType<ObdiiCustom>()
                                                          .FirstOrDefault(p => p.IsDuplicate(loadedPid));

                    if (existingPidInLibrary != null)
                        conflicts.Add(new PidImportConflict(loadedPid, existingPidInLibrary, ExistingPidsLocation.Library));
                }
            }

            return conflicts.ToArray();
        }

        /// <summary>
        /// A PID equal to the VehicleSpeed constant is always treated as protected, and so is any
        /// PID that Equals an existing library entry.
        /// </summary>
        public bool ProtectedPidDefinitionExistsThatConflictsWithThisOne(ObdiiCustom obdiiCustom)
        {
            const int VehicleSpeed = 13;

            return obdiiCustom.Pid == VehicleSpeed ||
                   _libraryList.Any(d => d.Equals(obdiiCustom));
        }
    }

    /// <summary>
    /// Holds one user decision between an imported PID and the existing duplicate it would replace.
    /// </summary>
    public class PidImportConflict
    {
        private ObdiiCustom _pidToPossiblyImport;
        private ObdiiCustom _pidToPossiblyReplace;

        /// <summary>
        /// The location is fixed at construction because its setter is private.
        /// </summary>
        private ExistingPidsLocation _existingPidsLocation;
        private bool _replaceWithPidFromExportFile;

        public PidImportConflict(ObdiiCustom pidToPossiblyImport,
                                 ObdiiCustom pidToPossiblyReplace,
                                 ExistingPidsLocation existingPidsLocation)
        {
            PidToPossiblyImport = pidToPossiblyImport;
            PidToPossiblyReplace = pidToPossiblyReplace;
            ExistingPidsLocation = existingPidsLocation;
        }

        public ObdiiCustom PidToPossiblyImport
        {
            get { return _pidToPossiblyImport; }
            set { _pidToPossiblyImport = value; }
        }

        public ObdiiCustom PidToPossiblyReplace
        {
            get { return _pidToPossiblyReplace; }
            set { _pidToPossiblyReplace = value; }
        }

        public ExistingPidsLocation ExistingPidsLocation
        {
            get { return _existingPidsLocation; }
            private set { _existingPidsLocation = value; }
        }

        public bool ReplaceWithPidFromExportFile
        {
            get { return _replaceWithPidFromExportFile; }
            set { _replaceWithPidFromExportFile = value; }
        }

        /// <summary>
        /// The replace flag defaults to false, so a conflict the user never answers counts as
        /// keep-existing.
        /// </summary>
        public bool KeepExistingPid => !ReplaceWithPidFromExportFile;
    }
}
