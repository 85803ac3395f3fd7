/*
 * Builds an ATFX document (ASAM ODS XML) from an NvhData measurement and writes it to disk
 * together with a supplemental data file. Save opens both output streams and passes the
 * supplemental stream to GetXDocument. GetXDocument creates every instance element through
 * GetInstanceData and links the elements to each other by id, all drawn from one shared IdTracker.
 * Each element is rendered with BuildCheckedXml against a shared declarations manager and
 * attribute checker. Application elements named in relations are then declared until no new ones
 * appear, and all checker and instance errors are raised together as one AtfxWriterException
 * before anything is saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using AtfxTools.AtfxElements;
using AtfxTools.AtfxEnums;
using AtfxTools.RelationsAndAttributes;
using AtfxTools.WriterInput;

namespace AtfxTools
{
    // this class provides basic configuration to create a minimal atfx file from a C# measurement object
    public class AtfxFileWriter
    {
        /// <summary>
        /// Visible to the whole assembly; GetFilesTag pairs this identifier with the supplemental
        /// file name.
        /// </summary>
        internal const string ComponentName = "component_1";
        /// <summary>
        /// Written as the version attribute of the root atfx_file element.
        /// </summary>
        private const string AtfxFileVersion = "atfx_file: V1.3.1";

        /// <summary>
        /// Path.GetDirectoryName returns null for a root path and an empty string for a bare file
        /// name. A null or empty result is skipped, so CreateDirectory is not called.
        /// </summary>
        public static void CreateParentDirectoryIfNecessary(string filename)
        {
            var parentDir = Path.GetDirectoryName(filename);
            if (!String.IsNullOrEmpty(parentDir))
            {
                Directory.CreateDirectory(parentDir);
            }
        }

        /// <summary>
        /// FileMode.Create creates or truncates both files before any content is built. Parent
        /// directories are created first so that nested output paths work. The XML is written to
        /// the ATFX stream only after GetXDocument returns, so an AtfxWriterException from the
        /// checks leaves the ATFX file empty.
        /// </summary>
        public static void Save(AtfxFilenames filenames, NvhData nvhData, AtfxFileMetaData fileMetaData)
        {
            var aftxFilename = filenames.AftxFilename;
            var supplementalDataFilename = filenames.SupplementalDataFilename;

            CreateParentDirectoryIfNecessary(aftxFilename);
            CreateParentDirectoryIfNecessary(supplementalDataFilename);

            using (var aftxStream = new FileStream(aftxFilename, FileMode.Create))
            {
                // The supplemental stream stays open for all of GetXDocument, because element
                // construction receives it.
                using (var supplementalFileStream = new FileStream(supplementalDataFilename, FileMode.Create, FileAccess.Write))
                {
                    var file = GetXDocument(supplementalDataFilename, supplementalFileStream, nvhData, fileMetaData);
                    file.Save(aftxStream);
                }
            }
        }

        private static XElement GetXDocument(string supplementalDataFilename, FileStream fileStream, NvhData nvhData,
            AtfxFileMetaData fileMetaData)
        {
            // Current local time, emitted as export_date_time in the documentation tag.
            var stopWatch = DateTime.Now;

            // This empty application_model element is handed to the declarations manager, and the
            // checker is built on that manager, so all three share state for the rest of this
            // method.
            var modelDeclarations = AltxXElement("application_model");
            var declarationsManager = new AtfxDeclarationsManager(modelDeclarations);
            var attributeChecker = new AttributeChecker(declarationsManager);

            // Every element constructor in GetInstanceData receives this same tracker.
            var idTracker = new IdTracker();

            var documentationTag = GetDocumentationTag(stopWatch, fileMetaData);
            // Only the file name, without its directory, is recorded in the files tag.
            var filesTag = GetFilesTag(Path.GetFileName(supplementalDataFilename));
            var baseModelVersionTag = AltxXElement("base_model_version", "asam32");

            var instanceErrors = new List<string>();

            // GetInstanceData runs here, but Select is lazy: BuildCheckedXml runs only when the
            // XElement on the next statement enumerates this sequence as content. So every element
            // is rendered, and may add to instanceErrors, before DeclareReferencedElements and the
            // final check run.
            var instanceDataElements = GetInstanceData(nvhData, fileStream, idTracker, fileMetaData.ExporterVersion).Select(e => e.BuildCheckedXml(declarationsManager, attributeChecker, instanceErrors));

            // modelDeclarations has no parent yet, so LINQ to XML inserts that same object rather
            // than a copy, and anything attached to it later is part of the returned document.
            var document = AltxXElement("atfx_file",
                new XAttribute("version", AtfxFileVersion),
                new XAttribute("xmlns", "http://www.asam.net/ODS/5.3.1/Schema"),
                documentationTag, baseModelVersionTag, filesTag, modelDeclarations,
                AltxXElement("instance_data", instanceDataElements));

            // Runs after all BuildCheckedXml calls, so the list of referred element names read
            // from the checker is taken after rendering is complete.
            DeclareReferencedElements(declarationsManager, attributeChecker);
            // Checking comes last so that declarations generated in the previous step are
            // included.
            ThrowIfAttributeCheckFails(attributeChecker, instanceErrors);

            return document;
        }

        /// <summary>
        /// Calls CheckAttributes once and throws a single AtfxWriterException that combines the
        /// checker's error text with the instance errors. Nothing happens when the check succeeds
        /// and the list is empty.
        /// </summary>
        private static void ThrowIfAttributeCheckFails(AttributeChecker attributeChecker, List<string>instanceErrors)
        {
            var attributeCheckSucceeded = attributeChecker.CheckAttributes();
            var noErrorsDetectedInInstance = (instanceErrors.Count == 0);
            if (!attributeCheckSucceeded || !noErrorsDetectedInInstance)
            {
                var err = new StringBuilder();
                if (!attributeCheckSucceeded)
                {
                    err.AppendLine("Relations checking reported errors:");
                    err.AppendLine();
                    err.AppendLine(attributeChecker.Errors);
                }
                if (!noErrorsDetectedInInstance)
                {
                    err.AppendLine("(Primarily) instance errors detected:");
                    // Repeated messages, such as the same problem reported by several elements,
                    // are printed once.
                    foreach (var e in instanceErrors.Distinct())
                    {
                        err.AppendLine(e);
                    }
                }

                // Trim removes the trailing line break left by the last AppendLine.
                throw new AtfxWriterException(err.ToString().Trim());
            }
        }

        /// <summary>
        /// Passes over every element name referred to in relations and repeats until a full pass
        /// declares nothing new. Generating a declaration receives the checker and may add further
        /// referenced names, which a later pass then picks up. Names with no known definition are
        /// skipped.
        /// </summary>
        private static void DeclareReferencedElements(AtfxDeclarationsManager declarationsManager,
            AttributeChecker attributeChecker)
        {
            bool anyDeclarationGenerated;
            do
            {
                anyDeclarationGenerated = false;
                foreach (var elementName in attributeChecker.GetListOfAllElementsReferredToInRelations())
                {
                    var elementDefinition = AtfxDeclarationsManager.FindElementDefinitionByName(elementName);
                    if (elementDefinition != null)
                    {
                        var generated = declarationsManager.GenerateApplicationElementDeclarationIfNotAlreadyDeclared(
                            elementDefinition.TargetType, attributeChecker);
                        // The |= keeps the flag set once any name in this pass has produced a
                        // declaration.
                        anyDeclarationGenerated |= generated;
                    }
                }
            } while (anyDeclarationGenerated);
        }

        /// <summary>
        /// Routes every element through AtfxHelper.NewXElement, which places it in the ODS
        /// namespace and drops null content.
        /// </summary>
        private static XElement AltxXElement(string elementName, params object[] content)
        {
            return AtfxHelper.NewXElement(elementName, content);
        }

        /// <summary>
        /// Declares the one supplemental data file as the component named ComponentName.
        /// </summary>
        private static XElement GetFilesTag(string filename)
        {
            return AltxXElement("files",
                AltxXElement("component",
                    AltxXElement("identifier", ComponentName),
                    AltxXElement("filename", filename)));
        }


        /// <summary>
        /// Creates every instance element, links them by id and returns them in the order they are
        /// written under instance_data. Fixed elements come first, then the per-data-set local
        /// columns, measurement quantities, channels and OBDII PIDs. List-valued back-references
        /// are set only after the loop, once all lists are complete.
        /// </summary>
        private static List<ElementBase> GetInstanceData(NvhData nvhData, FileStream fileStream,
            IdTracker idTracker, string exporterVersion)
        {
            // Stays null unless the scan tool name is non-blank; every later step that uses it
            // checks for null.
            ObdiiScanToolElement obdiiScanTool = null;

            var channels = new List<ChannelElement>();
            var measurementQuantities = new List<MeasurementQuantityElement>();
            var localColumns = new List<LocalColumnElement>();
            var nvhBoxes = new List<ElementBase>();
            var obdiiPids = new List<ObdiiPidElement>();
            var quantities = new List<ElementBase>();
            
            var environment = new EnvironmentElement("VelbebexDiagnostics", null, null, "GMT", idTracker);
            var vehicle = new VehicleElement("Vehicle", nvhData.Vehicle, idTracker);
            var engineRpm = new EngineRpmElement(nvhData.TachInputType.GetAtfxName(),
                nvhData.TachInputType, idTracker);
            var scope = new ScopeElement(nvhData.Scope, idTracker);
            var testEquipment = new TestEquipmentElement("Test Equipment", idTracker);
            var measurement = new MeasurementElement("NVH Measurement", idTracker);
            var customerDetails = new CustomerDetailsElement("Customer Details", nvhData.CustomerDetails, idTracker);
            // Each gear ratio element points back to the vehicle through vehicle.Id.
            var gearRatios = GetGearRatioElements(nvhData.Vehicle.GearRatios, vehicle.Id, idTracker);
            var nvhTest = new NvhTestElement(nvhData.TestNotes, idTracker);
            var timeDomainData = new TimeDomainDataElement("Time Domain Data", idTracker);
            var submatrix = new SubmatrixElement("basic",
                idTracker, exporterVersion);
            // Six fixed attributes, each tied to the submatrix; their ids become
            // submatrix.ApplicationAttributeIds below.
            var applicationAttributes = new List<ElementBase>
            {
                new ApplicationAttributeElement("nvh_type", OdsDataType.String, "equidistant", idTracker)
                    {SubmatrixId = submatrix.Id},
                new ApplicationAttributeElement("acquisition/calculation method", OdsDataType.String, "undefined", idTracker)
                    {SubmatrixId = submatrix.Id},
                new ApplicationAttributeElement("emphasis", OdsDataType.Boolean, "false", idTracker)
                    {SubmatrixId = submatrix.Id},
                new ApplicationAttributeElement("amplitude scaling", OdsDataType.String, "0-peak", idTracker)
                    {SubmatrixId = submatrix.Id},
                new ApplicationAttributeElement("acoustical weighting", OdsDataType.String, "linear", idTracker)
                    {SubmatrixId = submatrix.Id},
                new ApplicationAttributeElement("filter type", OdsDataType.String, "none", idTracker)
                    {SubmatrixId = submatrix.Id}
            };
            if (!String.IsNullOrWhiteSpace(nvhData.ObdiiScanTool))
            {
                obdiiScanTool = new ObdiiScanToolElement(nvhData.ObdiiScanTool, idTracker);
                // Scan tool and test equipment reference each other in both directions.
                testEquipment.ObdiiScanTool = obdiiScanTool.Id;
                obdiiScanTool.TestEquipmentId = testEquipment.Id;
            }

            // Units are built once from the distinct descriptions of all data sets, so data sets
            // that share a description share one UnitElement.
            var distinctUnitsDescriptions = GetDistinctUnitsDescriptions(nvhData.RecordedDataSets);
            var measurementQuantityAndQuantity = GetMeasurementQuantityAndQuantity(distinctUnitsDescriptions,
                nvhData, idTracker);

            // This and the later Select assignments are lazy queries over the element lists,
            // evaluated when read.
            vehicle.GearRatioIds = gearRatios.Select(e => e.Id);
            measurement.VehiclesUnderTestCount = environment.Position = vehicle.Id;
            // The chained assignment gives the submatrix, time domain data, test equipment and
            // vehicle the measurement's id, and that id is also the only entry in the test's
            // measurement list.
            nvhTest.MeasurementIds = new[]
            {
                submatrix.MeasurementId = timeDomainData.MeasurementId = testEquipment.Measurement = vehicle.MeasurementId = measurement.Id
            };
            nvhTest.CustomerDetailsId = customerDetails.Id;
            // Both the measurement and the customer details point to the test.
            measurement.NvhTestId = customerDetails.NvhTest = nvhTest.Id;
            vehicle.SequenceNumber = environment.Id;
            testEquipment.EngineRpm = engineRpm.Id;
            measurement.ParameterSetIds = new List<int> {submatrix.Id};
            measurement.TestEquipmentId = scope.TestEquipmentId = engineRpm.TestEquipment = testEquipment.Id;
            testEquipment.Scope = scope.Id;
            submatrix.ApplicationAttributeIds = applicationAttributes.Select(i => i.Id);

            foreach (var recordedDataSet in nvhData.RecordedDataSets)
            {
                var quantityAndQuantityDescriptions =
                    GetMeasurementQuantityAndQuantity(recordedDataSet.ComponentData, fileStream, idTracker,
                        recordedDataSet.IndependentFlag,
                        recordedDataSet.AxisType, measurementQuantityAndQuantity, recordedDataSet.UnitType);

                // Every distinct unit description of this data set must equal the Description of
                // one of the units built from distinctUnitsDescriptions; otherwise a plain
                // Exception is thrown.
                foreach (var measurementSeries in recordedDataSet.GetDistinctUnitsDescriptions())
                {
                    if (!measurementQuantityAndQuantity.Channels.Any(u => u.Description == measurementSeries))
                    {
                        throw new Exception("ATFX unit has not been defined.");
                    }
                }

                // The overload returns local columns as Channels, measurement quantities as
                // ChannelGroups, channels as Measurements and OBDII PIDs as Parameters.
                var currentLocalColumns = quantityAndQuantityDescriptions.Channels;
                var currentMeasurementQuantities = quantityAndQuantityDescriptions.ChannelGroups;
                var currentChannels = quantityAndQuantityDescriptions.Measurements;
                var currentObdiiPids = quantityAndQuantityDescriptions.Parameters;

                foreach (var localColumn in currentLocalColumns)
                {
                    // All local columns belong to the single time domain data element.
                    localColumn.SubMatrixIds = new[] {timeDomainData.Id};
                }

                localColumns.AddRange(currentLocalColumns);

                // One quantity per data set; every measurement quantity of the data set points to
                // it.
                var quantity = new QuantityElement(recordedDataSet.QuantityName,
                    recordedDataSet.QuantityDescription, idTracker);

                NvhBoxElement nvhBox = null;
                // A box is created only for a non-blank box name; without one, the data set's
                // channels get no scope or box link.
                if (!String.IsNullOrWhiteSpace(recordedDataSet.NvhBoxName))
                {
                    nvhBox = new NvhBoxElement(recordedDataSet, idTracker);
                }

                foreach (var currentMeasurementQuantity in currentMeasurementQuantities)
                {
                    currentMeasurementQuantity.ParameterSetIds = new List<int> {submatrix.Id};
                    currentMeasurementQuantity.MeasurementId = measurement.Id;
                    currentMeasurementQuantity.QuantityId = quantity.Id;
                }

                measurementQuantities.AddRange(currentMeasurementQuantities);

                if (nvhBox != null)
                {
                    foreach (var c in currentChannels)
                    {
                        // Each channel of a boxed data set points to the shared scope and to this
                        // box, which lists those channels in turn.
                        c.Scope = scope.Id;
                        c.NvhBox = nvhBox.Id;
                    }

                    nvhBox.ScopeId = scope.Id;
                    nvhBox.ChannelIds = currentChannels.Select(i => i.Id);
                    nvhBox.TestEquipmentId = testEquipment.Id;

                    nvhBoxes.Add(nvhBox);
                }

                channels.AddRange(currentChannels);

                // PIDs get a scan tool id only when a scan tool exists, but they are collected in
                // either case.
                if (obdiiScanTool != null)
                {
                    foreach (var currentObdiiPid in currentObdiiPids)
                    {
                        currentObdiiPid.ObdiiScanToolId = obdiiScanTool.Id;
                    }
                }

                obdiiPids.AddRange(currentObdiiPids);

                quantities.Add(quantity);
            }

            if (obdiiScanTool != null)
            {
                // Set after the loop so that it covers the PIDs from every data set.
                obdiiScanTool.ObdiiPidIds = obdiiPids.Select(i => i.Id);
            }

            // The same lazy query object is assigned to both properties.
            scope.NvhBoxIds = testEquipment.NvhBoxes = nvhBoxes.Select(i => i.Id);
            scope.ChannelIds = channels.Select(i => i.Id);
            // Highest zero-based row index over all local columns: columns of 1000 and 800 items
            // give 999. With no local columns at all, Max throws InvalidOperationException, so at
            // least one component in total is needed.
            timeDomainData.MaxDataIndex = localColumns.Select(i => i.DataItemCount).Max() - 1;
            timeDomainData.LocalColumnIds = localColumns.Select(i => i.Id);
            // Submatrix and measurement share one query over the measurement quantities of all
            // data sets.
            submatrix.MeasurementQuantityIds = measurement.MeasurementQuantityIds = measurementQuantities.Select(i => i.Id);
            measurement.SubMatrixIds = new[] {timeDomainData.Id};

            // Each unit collects the channels, measurement quantities and PIDs whose unit id
            // equals its own. measurementQuantityAndQuantity.Channels holds the UnitElements from
            // the first overload.
            foreach (var u in measurementQuantityAndQuantity.Channels)
            {
                u.Channels = channels.Where(c => c.Unit == u.Id).Select(c => c.Id);
                u.MeasurementQuantities = measurementQuantities.Where(m => m.UnitId == u.Id).Select(m => m.Id);
                u.ObdiiPids = obdiiPids.Where(p => p.UnitId == u.Id).Select(p => p.Id);
            }

            // The order of this list is the order of elements under instance_data.
            var instanceData = new List<ElementBase>();
            instanceData.Add(environment);
            instanceData.Add(nvhTest);
            instanceData.Add(measurement);
            instanceData.Add(vehicle);
            instanceData.Add(customerDetails);
            instanceData.Add(testEquipment);
            instanceData.Add(engineRpm);
            instanceData.Add(scope);
            instanceData.Add(submatrix);

            if (obdiiScanTool != null)
            {
                instanceData.Add(obdiiScanTool);
            }

            instanceData.AddRange(nvhBoxes);
            instanceData.AddRange(channels);
            instanceData.AddRange(obdiiPids);
            instanceData.AddRange(localColumns);
            instanceData.Add(timeDomainData);
            instanceData.AddRange(measurementQuantities);
            instanceData.AddRange(quantities);
            // Units come first, followed by their EntryInfo physical-dimension elements from
            // ImportResult.Entries.
            instanceData.AddRange(measurementQuantityAndQuantity.Channels);
            instanceData.AddRange(measurementQuantityAndQuantity.Entries);
            instanceData.AddRange(gearRatios);
            instanceData.AddRange(applicationAttributes);

            return instanceData;
        }

        /// <summary>
        /// Flattens the descriptions of all data sets and removes duplicates using
        /// UnitsDescription's equality. Two descriptions that compare different therefore produce
        /// two units.
        /// </summary>
        private static UnitsDescription[] GetDistinctUnitsDescriptions(IEnumerable<RecordedDataSet> recordedDataSets)
        {
            var dUd = new List<UnitsDescription>();
            foreach (var recordedDataSet in recordedDataSets)
            {
                var distinctUnitsDescriptions = recordedDataSet.GetDistinctUnitsDescriptions();
                dUd.AddRange(distinctUnitsDescriptions);
            }

            return dUd.Distinct().ToArray();
        }

        /// <summary>
        /// Makes one UnitElement and one EntryInfo for each distinct description. For the six fixed
        /// unit types, the short name, factor and offset come from the matching NvhData unit info.
        /// OBDII PID units use factor 1 and offset 0, with a name built from symbol and PID: symbol
        /// kPa and PID 11 give "kPa (OBDII PID 11)". Descriptions of any other UnitType get no unit
        /// and are skipped.
        /// </summary>
        private static ImportResult GetMeasurementQuantityAndQuantity(
            UnitsDescription[] distinctUnitsDescriptions,
            NvhData nvhData, IdTracker idTracker)
        {
            var units = new List<UnitElement>();
            var scalings = new List<EntryInfo>();

            foreach (var unitsDescription in distinctUnitsDescriptions)
            {
                UnitElement unit = null;
                EntryInfo structScaling = null;

                var dim = unitsDescription.UnitType;
                if (dim == UnitType.Acceleration)
                {
                    var c = nvhData.AccelerationUnitInfo;
                    unit = new UnitElement(c.UnitShortName, c.Factor, c.Offset, unitsDescription,
                        idTracker);
                    structScaling = new EntryInfo("Acceleration", idTracker, 1, 0, -2, 0, 0, 0, 0, 0);
                }
                else if (dim == UnitType.Rpm)
                {
                    var c = nvhData.RpmUnitInfo;
                    unit = new UnitElement(c.UnitShortName, c.Factor, c.Offset, unitsDescription,
                        idTracker);
                    structScaling = new EntryInfo("RPM", idTracker, 0, 0, -1, 0, 0, 0, 0, 1);
                }
                else if (dim == UnitType.SoundPressure)
                {
                    var c = nvhData.SoundPressureUnitInfo;
                    unit = new UnitElement(c.UnitShortName, c.Factor, c.Offset, unitsDescription,
                        idTracker);
                    structScaling = new EntryInfo("SoundPressure", idTracker, -1, 1, -2, 0, 0, 0, 0, 0);
                }
                else if (dim == UnitType.Speed)
                {
                    var c = nvhData.SpeedUnitInfo;
                    unit = new UnitElement(c.UnitShortName, c.Factor, c.Offset, unitsDescription,
                        idTracker);
                    structScaling = new EntryInfo("Speed", idTracker, 1, 0, -1, 0, 0, 0, 0, 0);
                }
                else if (dim == UnitType.Time)
                {
                    var c = nvhData.TimeUnitInfo;
                    unit = new UnitElement(c.UnitShortName, c.Factor, c.Offset, unitsDescription,
                        idTracker);
                    structScaling = new EntryInfo("Time", idTracker, 0, 0, 1, 0, 0, 0, 0, 0);
                }
                else if (dim == UnitType.Gear)
                {
                    var c = nvhData.GearUnitInfo;
                    unit = new UnitElement(c.UnitShortName, c.Factor, c.Offset, unitsDescription,
                        idTracker);
                    structScaling = new EntryInfo("Gear physical dimension", idTracker, 0, 0, 0, 0, 0, 0, 0, 0);
                }
                else if (dim == UnitType.ObdiiPid)
                {
                    unit = new UnitElement($"{unitsDescription.UnitsSymbol} (OBDII PID {unitsDescription.ObdiiPid})", 1,
                        0, unitsDescription, idTracker);
                    structScaling = new EntryInfo($"OBDII PID {unitsDescription.ObdiiPid} Physical Dimension",
                        idTracker, 0, 0, 0, 0, 0, 0, 0, 0);
                }

                // ReSharper disable once InvertIf
                if (unit != null)
                {
                    // Every branch that sets unit also sets structScaling. Each entry lists only
                    // its own unit, and the two are added as a pair, so units and scalings stay
                    // index-aligned.
                    structScaling.UnitIds = new[] {unit.Id};
                    unit.PhysicalDimension = unit.Id;
                    units.Add(unit);
                    scalings.Add(structScaling);
                }

            }

            return new ImportResult(units, scalings);
        }

        /// <summary>
        /// For each component, creates a local column and a measurement quantity linked both ways,
        /// and looks up its unit by description. It then adds an OBDII PID element when ObdiiPidId
        /// is set, otherwise a channel unless the component is time data. Time data gets neither,
        /// so its UsesObdiiPid and ChannelId keep their defaults. All lists keep component order.
        /// </summary>
        private static MeasurementLists GetMeasurementQuantityAndQuantity(
            IEnumerable<IComponentData> channelGroups1D,
            FileStream fileStream, IdTracker idTracker, IndependentFlag independentAxis,
            AxisType typeAxis, ImportResult measurementQuantityAndQuantity, UnitType unitType)
        {
            var localColumns = new List<LocalColumnElement>();
            var measurementQuantities = new List<MeasurementQuantityElement>();
            var channels = new List<ChannelElement>();
            var obdiiPids = new List<ObdiiPidElement>();

            foreach (var component in channelGroups1D)
            {
                // The local column receives the supplemental stream together with the axis
                // settings of the data set.
                var localColumn = new LocalColumnElement(component, fileStream, idTracker, independentAxis, typeAxis);
                var measurementQuantity = new MeasurementQuantityElement(component, idTracker);

                var unitSymbol = component.GetUnitsDescription(unitType);

                // Throws when no unit from the first overload has this description; the ?? throw
                // guarantees that unit is non-null below.
                var unit = measurementQuantityAndQuantity.Channels.FirstOrDefault(mqUnit =>
                               mqUnit.Description == unitSymbol) ??
                           throw new Exception("ATFX unit has not been defined.");

                measurementQuantity.UnitId = unit.Id;

                if (component.ObdiiPidId != null)
                {
                    measurementQuantity.UsesObdiiPid = true;

                    var obdiiPid = new ObdiiPidElement(component, idTracker)
                    {
                        UnitId = unit.Id
                    };

                    // For a PID-backed quantity, ChannelId holds the PID element's id rather than
                    // a channel's.
                    measurementQuantity.ChannelId = obdiiPid.Id;
                    obdiiPid.MeasurementQuantityId = measurementQuantity.Id;
                    obdiiPids.Add(obdiiPid);
                }
                else
                {
                    if (!component.IsTimeData)
                    {

                        measurementQuantity.UsesObdiiPid = false;
                        var channel = new ChannelElement(component.Name, idTracker)
                        {
                            Unit = unit.Id
                        };

                        measurementQuantity.ChannelId = channel.Id;
                        channel.MeasurementQuantity = measurementQuantity.Id;
                        channels.Add(channel);
                    }
                }

                localColumn.MeasurementQuantityId = measurementQuantity.Id;
                measurementQuantity.LocalColumnId = localColumn.Id;

                localColumns.Add(localColumn);
                measurementQuantities.Add(measurementQuantity);
            }

            return new MeasurementLists(localColumns, measurementQuantities, channels,
                obdiiPids);
        }

        /// <summary>
        /// Numbers gears from 1 in input order: ratios {3.5, 2.1} give GearRatio1 with number 1 and
        /// GearRatio2 with number 2, each linked to unitUnderTestId. An empty sequence yields an
        /// empty list.
        /// </summary>
        private static List<ElementBase> GetGearRatioElements(IEnumerable<double> gearRatios, int unitUnderTestId,
            IdTracker idTracker)
        {

            var list = new List<ElementBase>();

            // Reuses the array when given one; otherwise materializes the sequence once so that
            // Length and indexing work.
            var ratios = gearRatios as double[] ?? gearRatios.ToArray();
            for (var i = 0; i < ratios.Length; i++)
            {
                var i1 = i + 1;
                var ratio = ratios[i];
                var nameVal = $"GearRatio{i1}";

                list.Add(new GearRatioElement(nameVal, i1, ratio, idTracker) {VehicleId = unitUnderTestId});
            }

            return list;
        }

        /// <summary>
        /// Each optional field is left out when null or empty. export_date_time is always present,
        /// converted by AtfxTypeConversion, and the children keep this fixed order.
        /// </summary>
        private static XElement GetDocumentationTag(DateTime dateTime, AtfxFileMetaData metaData)
        {
            var elements = new List<object>();

            if (!String.IsNullOrEmpty(metaData.ExportedBy))
            {
                elements.Add(AtfxHelper.NewXElement("exported_by", metaData.ExportedBy));
            }

            if (!String.IsNullOrEmpty(metaData.Exporter))
            {
                elements.Add(AtfxHelper.NewXElement("exporter", metaData.Exporter));
            }

            elements.Add(AtfxHelper.NewXElement("export_date_time", AtfxTypeConversion.ConvertDateTimeToTDate(dateTime)));

            if (!String.IsNullOrEmpty(metaData.ExporterVersion))
            {
                elements.Add(AtfxHelper.NewXElement("exporter_version", metaData.ExporterVersion));
            }

            if (!String.IsNullOrEmpty(metaData.ShortDescription))
            {
                elements.Add(AtfxHelper.NewXElement("short_description", metaData.ShortDescription));
            }

            if (!String.IsNullOrEmpty(metaData.LongDescription))
            {
                elements.Add(AtfxHelper.NewXElement("long_description", metaData.LongDescription));
            }

            return AltxXElement("documentation", elements.ToArray());
        }
    }
}
