using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using MelnoZa.Common.Properties;

namespace Velbebex.Common
{
    public static class VehicleLibrary
    {
        #region Constants
        /// <summary>
        /// Version written by Save unless a 2.x file was loaded; a loaded 1.x file must match it
        /// exactly to stay writable.
        /// </summary>
        private static readonly Version _currentFileVersion = new Version(1, 0, 0, 0);
        #endregion

        #region Static Fields
        /// <summary>
        /// The single store behind every handle type. Load_1 and Load_2 replace this reference with
        /// a freshly built list, and Load_0 fills the existing one, so code must reach the entries
        /// through this field rather than keep its own copy of the list.
        /// </summary>
        private static List<InternalMake> _makes = new List<InternalMake>();
        private static Version _loadedFileVersion;
        #endregion

        #region Static Properties
        /// <summary>
        /// A single instance whose members all read _makes, so it stays valid across loads without
        /// being recreated.
        /// </summary>
        public static MakeCollection Makes { get; } = new MakeCollection();
        /// <summary>
        /// Once set, Save becomes a no-op. Each Load resets it to false before parsing.
        /// </summary>
        public static bool Readonly { get; private set; } = false;
        #endregion

        #region Load/Save Methods
        /// <summary>
        /// The file is parsed in full before any backup is made, and the loaded version is recorded
        /// only after the backup step succeeds. If Load throws, _loadedFileVersion keeps its value
        /// from the previous Load, while _makes has already been cleared.
        /// </summary>
        public static void Load(string filename, bool saveBackupFileIfLoadingAnOldFileVersion)
        {
            // Both resets come before the reader opens, so a file that fails to open leaves an
            // empty, writable library.
            _makes.Clear();
            Readonly = false;

            Version loadedFileVersion;
            bool loadedFileWasAnOldVersion = false;
            using (XmlTextReader reader = new XmlTextReader(filename))
            {
                // Read moves onto the first node and MoveToContent steps past the XML declaration,
                // comments and whitespace, so the root check below sees the document element.
                reader.Read();
                reader.MoveToContent();
                if (!reader.IsStartElement("vehiclelibrary"))
                    throw new Exception("Expected element: vehiclelibrary");

                loadedFileVersion = new Version(0, 0, 0, 0);
                if (reader.MoveToAttribute("version"))
                {
                    loadedFileVersion = new Version(reader.ReadContentAsString());
                    reader.MoveToElement();
                }

                if (loadedFileVersion == new Version(0, 0, 0, 0))
                {
                    // Any parse failure is absorbed: the library stays as far as the reader got
                    // (empty for all three readers, since each publishes its result only at the
                    // end) and becomes read-only, so Save cannot overwrite the file with partial
                    // data.
                    try {
                        Load_0(reader);
                    } catch (Exception) {
                        Readonly = true;
                    }
                    loadedFileWasAnOldVersion = saveBackupFileIfLoadingAnOldFileVersion;
                }
                else if (loadedFileVersion.Major == 1)
                {
                    try {
                        Load_1(reader);
                        if (loadedFileVersion != new Version(1, 0, 0, 0))
                            Readonly = true;
                    } catch (Exception) {
                        Readonly = true;
                    }
                }
                else if (loadedFileVersion.Major == 2)
                {
                    try {
                        Load_2(reader);
                        if (loadedFileVersion != new Version(2, 0, 0, 0))
                            Readonly = true;
                    } catch (Exception) {
                        Readonly = true;
                    }
                }

                else
                {
                    // Readonly is set before throwing, so a caller that catches the exception
                    // still cannot save over a file in an unknown format.
                    Readonly = true;
                    throw new Exception($"{Resources.MessagePart_Version} {loadedFileVersion} {Resources.MessagePart_IsNotSupported}");
                }
            }

            // File.Exists guards against the file having been removed after reading. File.Copy
            // with overwrite false throws when "<name>.backup" already exists, so a second load of
            // the same old file fails here with the wrapped message.
            if (loadedFileWasAnOldVersion && File.Exists(filename))
            {
                try {
                    File.Copy(filename, filename + ".backup", false);
                }
                catch (Exception ex)
                {
                    throw new Exception(Resources.ExceptionMessage_CouldNotBackup, ex);
                }
            }
            // Recorded only when no exception escaped above, so Save chooses its writer from a
            // version whose Load completed.
            _loadedFileVersion = loadedFileVersion;
        }

        /// <summary>
        /// Silently does nothing while Readonly is set, so callers can't tell from a return value
        /// whether anything was written. Errors from either writer are rewrapped with the target
        /// filename attached.
        /// </summary>
        public static void Save(string filename)
        {
            if (Readonly)
                return;

            try
            {
                if (_loadedFileVersion != null && _loadedFileVersion.Major == 2)
                    Save_2_0_0_0(filename);
                else
                    Save_1_0_0_0(filename);
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception, so the underlying IO or
                // XML cause stays available.
                throw new Exception(Resources.ExceptionMessage_CouldNotSaveVehicleLib + " " + filename, ex);
            }
        }
        #endregion

        #region Class Methods
        /// <summary>
        /// Resolves a combined "make model" string to a Model handle, returning the first match in
        /// list order or null. For example "  Ford Focus " is trimmed to "ford focus", make "Ford"
        /// matches as a prefix, and "Ford" + " " + "Focus" equals it ignoring case, giving Model(x,
        /// y).
        /// </summary>
        public static Model FindModel(string str)
        {
            // Trimming matters: leading or trailing spaces would defeat both the prefix test and
            // the exact comparison below. The lower-casing has no effect on the result, because
            // both comparisons ignore case.
            str = str.Trim().ToLower();

            for (int x = 0; x < _makes.Count; x++)
            {
                // The prefix test only narrows which makes are searched. A make "Ford" is also
                // checked for input "fordson tractor", where no model will match.
                if (str.StartsWith(_makes[x].Name, StringComparison.CurrentCultureIgnoreCase) ==
                    true)
                {
                    for (int y = 0; y < _makes[x].Models.Count; y++)
                    {
                        // The joined name must match the whole input with exactly one space
                        // between make and model, so "Ford  Focus" with two spaces is not found.
                        if ((_makes[x].Name + " " + _makes[x].Models[y].Name).Equals(str, StringComparison.CurrentCultureIgnoreCase) ==
                            true)
                        {
                            return new Model(x, y);
                        }
                    }
                }
            }

            return null;
        }
        #endregion

        #region Class Methods - Load
        /// <summary>
        /// Reads the 2.0 layout: a makes element of make elements, each holding models (with engine
        /// name references) and engines (with typed property elements), all names carried in
        /// attributes. The result replaces _makes only after the whole root element is parsed.
        /// </summary>
        private static void Load_2(XmlTextReader reader)
        {
            List<InternalMake> makesList = new List<InternalMake>();

            // A self-closing root yields an empty library; the else branch just steps past it.
            if (!reader.IsEmptyElement)
            {
                reader.Read();
                reader.MoveToContent();

                // The loop runs until the reader lands on the root's end tag, which ReadEndElement
                // after the loop then consumes.
                while (reader.Name != "vehiclelibrary")
                {
                    #region Makes
                    if (reader.Name == "makes")
                    {
                        if (!reader.IsStartElement("makes"))
                        {
                            throw new Exception($"{Resources.MessagePart_Expected} <makes> {Resources.MessagePart_AtLine} {reader.LineNumber} pos {reader.LinePosition}");
                        }

                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            reader.MoveToContent();
                            while (reader.Name == "make")
                            {
                                if (reader.IsStartElement("make"))
                                {
                                    #region Make
                                    // WillSave is set to true because entries read from the file
                                    // belong to the library and must be written back by Save.
                                    InternalMake currentMake = new InternalMake() { WillSave = true };

                                    // The make name is read straight after MoveToAttribute without
                                    // checking that the attribute was found, unlike the model and
                                    // engine names below.
                                    reader.MoveToAttribute("name");
                                    currentMake.Name = reader.ReadContentAsString();
                                    // MoveToElement returns the reader from the attribute to the
                                    // element, so IsEmptyElement and Read act on the make element
                                    // itself.
                                    reader.MoveToElement();

                                    if (!reader.IsEmptyElement)
                                    {
                                        reader.Read();
                                        reader.MoveToContent();
                                        // Child sections are read until the reader reaches the
                                        // make's end tag; ReadEndElement after the loop consumes
                                        // that tag.
                                        while (reader.Name != "make")
                                        {
                                            switch (reader.Name)
                                            {
                                                #region Model
                                                // Each model element holds its name attribute and
                                                // zero or more engine elements naming make-level
                                                // engines.
                                                case "models":
                                                    {
                                                        if (!reader.IsStartElement("models"))
                                                        {
                                                            throw new Exception($"{Resources.MessagePart_Expected} <models> {Resources.MessagePart_AtLine} {reader.LineNumber} pos {reader.LinePosition}");
                                                        }

                                                        if (!reader.IsEmptyElement)
                                                        {
                                                            reader.Read();
                                                            reader.MoveToContent();
                                                            while (reader.Name == "model")
                                                            {
                                                                if (reader.IsStartElement("model"))
                                                                {
                                                                    InternalModel currentModel = new InternalModel() { WillSave = true };

                                                                    reader.MoveToAttribute("name");
                                                                    // The node-type check matters because
                                                                    // MoveToAttribute leaves the reader on the element
                                                                    // when the attribute is missing; in that case the
                                                                    // model keeps the empty name from its default
                                                                    // constructor.
                                                                    if (reader.NodeType == XmlNodeType.Attribute && reader.Name == "name")
                                                                        currentModel.Name = reader.ReadContentAsString();
                                                                    reader.MoveToElement();

                                                                    if (!reader.IsEmptyElement)
                                                                    {
                                                                        reader.Read();
                                                                        reader.MoveToContent();
                                                                        // IsStartElement calls MoveToContent, which is what
                                                                        // steps the reader over whitespace inside this loop;
                                                                        // the loop ends once that lands on the model's end
                                                                        // tag.
                                                                        while (reader.Name != "model")
                                                                        {
                                                                            if (reader.IsStartElement("engine"))
                                                                            {
                                                                                reader.MoveToAttribute("name");
                                                                                if (reader.NodeType == XmlNodeType.Attribute && reader.Name == "name")
                                                                                    currentModel.Engines.Add(reader.ReadContentAsString());
                                                                                reader.MoveToElement();
                                                                                // A non-empty engine reference may hold only
                                                                                // whitespace: ReadStartElement enters it and
                                                                                // ReadEndElement, which skips whitespace first,
                                                                                // consumes the end tag.
                                                                                if (!reader.IsEmptyElement)
                                                                                {
                                                                                    reader.ReadStartElement();
                                                                                    reader.ReadEndElement();
                                                                                }
                                                                                else
                                                                                    reader.Read();
                                                                            }
                                                                        }
                                                                        // Consumes the model's end tag so the next
                                                                        // MoveToContent sees the following model or the end
                                                                        // of the models element.
                                                                        reader.ReadEndElement();
                                                                    }
                                                                    else
                                                                    {
                                                                        reader.Read();
                                                                    }
                                                                    currentMake.Models.Add(currentModel);
                                                                }
                                                                reader.MoveToContent();
                                                            }
                                                            reader.ReadEndElement();
                                                        }
                                                        else
                                                        {
                                                            reader.Read();
                                                        }
                                                        break;
                                                    }
                                                #endregion

                                                #region Engine
                                                // Make-level engines carry the data that the model's
                                                // engine names refer to: a name attribute plus
                                                // property children.
                                                case "engines":
                                                    {
                                                        if (!reader.IsStartElement("engines"))
                                                        {
                                                            throw new Exception($"{Resources.MessagePart_Expected} <engines> {Resources.MessagePart_AtLine} {reader.LineNumber} pos {reader.LinePosition}");
                                                        }

                                                        if (!reader.IsEmptyElement)
                                                        {
                                                            reader.Read();
                                                            reader.MoveToContent();
                                                            while (reader.Name == "engine")
                                                            {
                                                                if (reader.IsStartElement("engine"))
                                                                {
                                                                    InternalEngine currentEngine = new InternalEngine() { WillSave = true };

                                                                    reader.MoveToAttribute("name");
                                                                    currentEngine.Name = reader.ReadContentAsString();
                                                                    reader.MoveToElement();

                                                                    if (!reader.IsEmptyElement)
                                                                    {
                                                                        reader.Read();
                                                                        reader.MoveToContent();
                                                                        while (reader.Name != "engine")
                                                                        {
                                                                            // Each property becomes one dictionary entry; name,
                                                                            // type and value are attributes, and any of them may
                                                                            // be missing.
                                                                            if (reader.IsStartElement("property"))
                                                                            {
                                                                                string nameOfProperty = null;
                                                                                string typeOfProperty = null;
                                                                                object valueOfProperty = null;

                                                                                reader.MoveToAttribute("name");
                                                                                if (reader.NodeType == XmlNodeType.Attribute && reader.Name == "name")
                                                                                    nameOfProperty = reader.ReadContentAsString();
                                                                                // The type must be known before the value is read,
                                                                                // because it selects the typed read below.
                                                                                // MoveToAttribute finds attributes by name, so their
                                                                                // order in the file does not matter.
                                                                                reader.MoveToAttribute("type");
                                                                                if (reader.NodeType == XmlNodeType.Attribute && reader.Name == "type")
                                                                                    typeOfProperty = reader.ReadContentAsString();
                                                                                reader.MoveToAttribute("value");
                                                                                if (reader.NodeType == XmlNodeType.Attribute && reader.Name == "value")
                                                                                {
                                                                                    // "int" and "double" are parsed with the XML schema
                                                                                    // number format, so a value of "9.5" becomes a
                                                                                    // double and "4" an int. Any other or missing type
                                                                                    // keeps the raw string; a property with no value
                                                                                    // attribute stores null.
                                                                                    switch (typeOfProperty)
                                                                                    {
                                                                                        case "int":
                                                                                            valueOfProperty = reader.ReadContentAsInt();
                                                                                            break;
                                                                                        case "double":
                                                                                            valueOfProperty = reader.ReadContentAsDouble();
                                                                                            break;
                                                                                        default:
                                                                                            valueOfProperty = reader.ReadContentAsString();
                                                                                            break;
                                                                                    }
                                                                                }
                                                                                reader.MoveToElement();
                                                                                // Property elements, like engine references, may
                                                                                // hold only whitespace between their start and end
                                                                                // tags.
                                                                                if (!reader.IsEmptyElement)
                                                                                {
                                                                                    reader.ReadStartElement();
                                                                                    reader.ReadEndElement();
                                                                                }
                                                                                else
                                                                                    reader.Read();
                                                                                reader.MoveToContent();
                                                                                // Dictionary.Add throws on a repeated property name
                                                                                // within one engine, and on a missing name attribute
                                                                                // (a null key). Load turns either into a read-only
                                                                                // library.
                                                                                currentEngine.Properties.Add(nameOfProperty, valueOfProperty);
                                                                            }
                                                                        }
                                                                        reader.ReadEndElement();
                                                                    }
                                                                    else
                                                                    {
                                                                        reader.Read();
                                                                    }
                                                                    currentMake.Engines.Add(currentEngine);
                                                                }
                                                                reader.MoveToContent();
                                                            }
                                                            reader.ReadEndElement();
                                                        }
                                                        else
                                                        {
                                                            reader.Read();
                                                        }
                                                        break;
                                                    }
                                                #endregion

                                                // Skip steps over the whole unrecognised element,
                                                // including its children, so extra sections inside a
                                                // make are ignored rather than failing the load.
                                                default:
                                                    reader.Skip();
                                                    break;
                                            }
                                            reader.MoveToContent();
                                        }
                                        reader.ReadEndElement();
                                    }
                                    else
                                    {
                                        reader.Read();
                                    }
                                    // A make is kept even when it had no models or engines
                                    // section, or was written self-closing.
                                    makesList.Add(currentMake);
                                    #endregion
                                }
                                reader.MoveToContent();
                            }
                            reader.ReadEndElement();
                        }
                        else
                        {
                            reader.Read();
                        }
                    }
                    else
                    {
                        reader.Skip();
                    }
                    #endregion
                    reader.MoveToContent();
                }
                reader.ReadEndElement();
            }
            else
            {
                reader.Read();
            }
            // The finished list is published in one assignment, so a failure part way through
            // leaves _makes as Load cleared it.
            _makes = makesList;
        }
        /// <summary>
        /// Reads the 1.0 layout: makes carry a name attribute and a models element whose model
        /// elements hold the model name as text. There are no engines in this format, so every
        /// loaded model gets an empty engine list.
        /// </summary>
        private static void Load_1(XmlTextReader reader)
        {
            List<InternalMake> makesList = new List<InternalMake>();

            if (!reader.IsEmptyElement)
            {
                reader.Read();
                reader.MoveToContent();

                while (reader.Name != "vehiclelibrary")
                {
					#region Makes
					// Only the makes element is handled at this level.
					if (reader.Name == "makes")                    
					{
                        if (!reader.IsStartElement("makes"))
                        {
                            throw new Exception($"{Resources.MessagePart_Expected} <makes> {Resources.MessagePart_AtLine} {reader.LineNumber} pos {reader.LinePosition}");
                        }

                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            reader.MoveToContent();
                            while (reader.Name == "make")
                            {
                                if (reader.IsStartElement("make"))
                                {
                                    #region Make
                                    InternalMake currentMake = new InternalMake() { WillSave = true };

                                    reader.MoveToAttribute("name");
                                    currentMake.Name = reader.ReadContentAsString();
                                    reader.MoveToElement();

									// The make's start tag is left without checking for a
									// self-closing element; the loop then reads child sections
									// until the make's end tag.
									reader.Read();
									reader.MoveToContent();
									while (reader.Name != "make")
									{
										// Moving to content on each pass keeps whitespace between
										// sections from reaching the switch with an empty name.
										reader.MoveToContent();
										switch (reader.Name)
                                        {
                                            #region Model
                                            case "models":
                                                {
                                                    if (!reader.IsStartElement("models"))
                                                    {
                                                        throw new Exception($"{Resources.MessagePart_Expected} <models> {Resources.MessagePart_AtLine} {reader.LineNumber} pos {reader.LinePosition}");
                                                    }

                                                    if (!reader.IsEmptyElement)
                                                    {
                                                        reader.Read();
                                                        reader.MoveToContent();
                                                        while (reader.Name == "model")
                                                        {
                                                            if (reader.IsStartElement("model"))
                                                            {
                                                                InternalModel currentModel = new InternalModel() { WillSave = true };

                                                                // ReadString collects the element's text and leaves
                                                                // the reader on its end tag, so <model>Focus</model>
                                                                // gives "Focus" and ReadEndElement then consumes
                                                                // </model>.
                                                                currentModel.Name = reader.ReadString();

                                                                reader.ReadEndElement();
                                                                currentMake.Models.Add(currentModel);
                                                            }
                                                            reader.MoveToContent();
                                                        }
                                                        reader.ReadEndElement();
                                                    }
                                                    else
                                                    {
                                                        reader.Read();
                                                    }
                                                    break;
                                                }
                                            #endregion
                                        }
                                    }

                                    // Consumes the make's end tag before the make is added.
                                    reader.ReadEndElement();
									makesList.Add(currentMake);								    
									#endregion
								}
								reader.MoveToContent();
							}

                            reader.ReadEndElement();
						}
						else
						{
							reader.Read();
						}
                        reader.MoveToContent();
                    }
					#endregion
				}
                reader.ReadEndElement();
			}
			else
			{
				reader.Read();
			}
			// As in Load_2, the new list replaces _makes only after the whole file is read.
			_makes = makesList;
		}

        /// <summary>
        /// Reads the oldest layout, where makes and models are sibling lists linked by a number:
        /// each make has an id attribute and its name as text, and each model names its make's id
        /// in a make attribute.
        /// </summary>
        private static void Load_0(XmlTextReader reader)
        {
            Dictionary<int, InternalMake> makes = new Dictionary<int, InternalMake>();

            if (!reader.IsEmptyElement)
            {
                reader.Read();
                // The loop runs until the reader reaches the root end tag; MoveToContent inside it
                // skips whitespace between the two sections.
                while (reader.Name != "vehiclelibrary")
                {
                    reader.MoveToContent();

					#region Makes
					switch (reader.Name)
					{
						case "makes":
							{
								if (!reader.IsStartElement("makes"))
								{
									throw new Exception($"{Resources.MessagePart_Expected} <makes> {Resources.MessagePart_AtLine} {reader.LineNumber} pos {reader.LinePosition}");
								}

								if (!reader.IsEmptyElement)
								{
									reader.Read();
									reader.MoveToContent();
									while (reader.Name == "make")
									{
										if (reader.IsStartElement("make"))
										{
											#region Make
											InternalMake currentMake = new InternalMake() { WillSave = true };
											// ReadContentAsInt throws on a non-numeric id, which
											// Load turns into a read-only library.
											reader.MoveToAttribute("id");
											int id = reader.ReadContentAsInt();
											reader.MoveToElement();

											currentMake.Name = reader.ReadString();
											reader.ReadEndElement();
											// The id is only a join key for models; it is not
											// stored on the make. A repeated id makes Add throw.
											makes.Add(id, currentMake);
											#endregion
										}
										reader.MoveToContent();
									}

									reader.ReadEndElement();
								}
								else
								{
									reader.Read();
								}
								break;
							}
						#endregion
						#region Models
						case "models":
							{
								if (!reader.IsStartElement("models"))
								{
									throw new Exception($"{Resources.MessagePart_Expected} <models> {Resources.MessagePart_AtLine} {reader.LineNumber} pos {reader.LinePosition}");
								}

								if (!reader.IsEmptyElement)
								{
									reader.Read();
									reader.MoveToContent();
									while (reader.Name == "model")
									{
										if (reader.IsStartElement("model"))
										{
											#region Model
											InternalModel currentModel = new InternalModel() { WillSave = true };

											// The make attribute holds the id of the owning make,
											// so <model make="3">Golf</model> attaches "Golf" to
											// the make read with id 3.
											reader.MoveToAttribute("make");
											int make = reader.ReadContentAsInt();
											reader.MoveToElement();

											currentModel.Name = reader.ReadString();
											reader.ReadEndElement();
											// The indexer throws when no make with that id has
											// been read yet, so the makes section must come before
											// the models section for the file to load.
											makes[make].Models.Add(currentModel);
											#endregion
										}
										reader.MoveToContent();
									}

									reader.ReadEndElement();
								}
								else
								{
									reader.Read();
								}

								break;
							}
							#endregion
					}
				}
				reader.ReadEndElement();
			}
			else
			{
				reader.Read();
			}
			// Adds to the list that Load cleared, keeping only the makes in the dictionary's
			// enumeration order and dropping their ids.
			_makes.AddRange(makes.Values);
		}
		#endregion

		#region Methods - Save
		/// <summary>
		/// Writes the 2.0 layout read by Load_2, with all names, references and property values in
		/// attributes. With a null encoding the writer produces UTF-8, and the existing file is
		/// replaced.
		/// </summary>
		private static void Save_2_0_0_0(string filename)
        {
            Version fileVersion = new Version(2, 0, 0, 0);
            using (XmlTextWriter xtw = new XmlTextWriter(filename, null))
            {
                xtw.Formatting = Formatting.Indented;

                xtw.WriteStartDocument();
                xtw.WriteStartElement("vehiclelibrary");
                xtw.WriteStartAttribute("version");
                xtw.WriteString(fileVersion.ToString());
                xtw.WriteEndAttribute();

                xtw.WriteStartElement("makes");
                foreach (InternalMake make in _makes)
                {
                    // Makes with InLibrary cleared, such as those made by Make.Parse, are left
                    // out.
                    if (make.WillSave)
                    {
                        xtw.WriteStartElement("make");
                        xtw.WriteStartAttribute("name");
                        xtw.WriteString(make.Name);
                        xtw.WriteEndAttribute();

                        // The count includes unsaved models, so a make whose models all have
                        // WillSave false writes an empty models element, which Load_2 reads back
                        // as no models.
                        if (make.Models.Count > 0)
                        {
                            xtw.WriteStartElement("models");
                            foreach (InternalModel model in make.Models)
                            {
                                if (model.WillSave)
                                {
                                    xtw.WriteStartElement("model");
                                    xtw.WriteStartAttribute("name");
                                    xtw.WriteString(model.Name);
                                    xtw.WriteEndAttribute();

                                    // Model engine references are names only and are written
                                    // without a WillSave filter; after reload they resolve against
                                    // the make-level engines by exact name.
                                    foreach (string engine in model.Engines)
                                    {
                                        xtw.WriteStartElement("engine");
                                        xtw.WriteStartAttribute("name");
                                        xtw.WriteString(engine);
                                        xtw.WriteEndAttribute();
                                        xtw.WriteEndElement();
                                    }

                                    xtw.WriteEndElement();
                                }
                            }
                            xtw.WriteEndElement();
                        }

                        // Only engines with WillSave true are written; as with models, a make with
                        // only unsaved engines gets an empty engines element.
                        if (make.Engines.Count > 0)
                        {
                            xtw.WriteStartElement("engines");
                            foreach (InternalEngine engine in make.Engines)
                            {
                                if (engine.WillSave)
                                {
                                    xtw.WriteStartElement("engine");
                                    xtw.WriteStartAttribute("name");
                                    xtw.WriteString(engine.Name);
                                    xtw.WriteEndAttribute();

                                    foreach (KeyValuePair<string, object> pair in engine.Properties)
                                    {
                                        xtw.WriteStartElement("property");
                                        xtw.WriteStartAttribute("name");
                                        xtw.WriteString(pair.Key);
                                        xtw.WriteEndAttribute();
                                        xtw.WriteStartAttribute("type");
                                        // The type tag follows the stored runtime type: 4 is
                                        // tagged "int", 1.9 "double", and everything else,
                                        // including a bool or null, "string", so such values come
                                        // back from Load_2 as their text.
                                        if (pair.Value is int)
                                            xtw.WriteString("int");
                                        else if (pair.Value is double)
                                            xtw.WriteString("double");
                                        else
                                            xtw.WriteString("string");
                                        xtw.WriteEndAttribute();
                                        xtw.WriteStartAttribute("value");
                                        // Written with the invariant culture, so a double like 9.5 is
                                        // "9.5" as ReadContentAsDouble expects on load; a null
                                        // value is written as empty text.
                                        xtw.WriteString(Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
                                        xtw.WriteEndAttribute();
                                        xtw.WriteEndElement();
                                    }
                                    xtw.WriteEndElement();
                                }
                            }
                            xtw.WriteEndElement();
                        }

                        xtw.WriteEndElement();
                    }
                }

                xtw.WriteEndElement();

                xtw.WriteEndElement();
                xtw.WriteEndDocument();
            }
        }
        /// <summary>
        /// Writes the 1.0 layout read by Load_1: makes with a name attribute and models whose names
        /// are element text. Only saved makes and models are written; engines and their properties
        /// are not part of this layout.
        /// </summary>
        private static void Save_1_0_0_0(string filename)
        {
            using (XmlTextWriter xtw = new XmlTextWriter(filename, null))
            {
                xtw.Formatting = Formatting.Indented;

                xtw.WriteStartDocument();
                xtw.WriteStartElement("vehiclelibrary");
                xtw.WriteStartAttribute("version");
                xtw.WriteString(_currentFileVersion.ToString());
                xtw.WriteEndAttribute();

                xtw.WriteStartElement("makes");
                foreach (InternalMake make in _makes)
                {
                    if (make.WillSave)
                    {
                        xtw.WriteStartElement("make");
                        xtw.WriteStartAttribute("name");
                        xtw.WriteString(make.Name);
                        xtw.WriteEndAttribute();

                        // Every saved make gets a models element, even when it has no models,
                        // which Load_1 reads as a self-closing models element.
                        xtw.WriteStartElement("models");
						foreach (InternalModel model in make.Models)
                        {
							if (model.WillSave)
                            {
                                xtw.WriteStartElement("model");
                                // WriteValue puts the name in as escaped text, matching the
                                // ReadString call in Load_1.
                                xtw.WriteValue(model.Name);
                                xtw.WriteEndElement();
                            }
                        }

                        xtw.WriteEndElement();
                        xtw.WriteEndElement();
                    }
                }

                xtw.WriteEndElement();

                xtw.WriteEndElement();
                xtw.WriteEndDocument();
            }
        }        
        #endregion
        /// <summary>
        /// A handle over the make at one position of _makes. Every property reads the shared list
        /// when called, so renames and WillSave changes are visible through all handles for that
        /// position.
        /// </summary>
        public class Make : IComparable
		{
			#region Fields
			/// <summary>
			/// Position in _makes, not an id from the file; it is valid only while the list keeps
			/// an entry there.
			/// </summary>
			private readonly int _make;
			#endregion

			#region Constructors
			internal Make(int make)
			{
				_make = make;
			}
			#endregion

			#region Properties
			public String Name
			{
				get { return _makes[_make].Name; }
			}
			/// <summary>
			/// Each call builds a new view bound to this make's position; the view itself copies no
			/// data.
			/// </summary>
			public ModelCollection Models
			{
				get { return new ModelCollection(_make); }
			}
            public EngineCollection Engines
            {
                get { return new EngineCollection(_make); }
            }
			/// <summary>
			/// Maps to WillSave, so it decides whether Save writes this make. Clearing it on a make
			/// read from a file drops the make the next time the library is saved.
			/// </summary>
			public bool InLibrary
			{
				get { return _makes[_make].WillSave; }
				set { _makes[_make].WillSave = value; }
			}
			#endregion

			#region Methods
			/// <summary>
			/// Goes through Makes.Create, so an unknown name is added with InLibrary false and
			/// lives only in memory until InLibrary is set; an existing make is returned unchanged.
			/// </summary>
			public static Make Parse(string get)
			{
				return Makes.Create(get);
			}
			public override string ToString()
			{
				return _makes[_make].Name;
			}
			/// <summary>
			/// Two handles are equal when they point at the same position, so handles made
			/// separately for the same make compare equal.
			/// </summary>
			public override bool Equals(object obj)
			{
				Make make = obj as Make;

				if (make == null)
					return false;

				if (make._make != _make)
					return false;

				return true;
			}
			/// <summary>
			/// Orders by name using String.Compare with the current culture. Anything that is not a
			/// Make sorts before this one, returning -1 regardless of argument order.
			/// </summary>
			public int CompareTo(object obj)
			{
				if (!(obj is Make))
					return -1;

				return String.Compare(ToString(), obj.ToString());
			}
			/// <summary>
			/// Built only from the position, matching Equals so equal handles hash alike.
			/// </summary>
			public override int GetHashCode()
			{
				return -624540652 + _make.GetHashCode();
			}
			#endregion
		}
		/// <summary>
		/// Lookup and creation over the whole make list. It holds no state of its own, so the
		/// single instance in Makes keeps working after every Load.
		/// </summary>
		public sealed class MakeCollection
		{
			#region Constructors
			internal MakeCollection()
			{
			}
			#endregion

			#region Properties
			/// <summary>
			/// Static, like most members here, because it reads the shared list directly; it is
			/// reached through the type name, not through Makes.
			/// </summary>
			public static int Count
			{
				get { return _makes.Count; }
			}

			/// <summary>
			/// Exact, case-sensitive match on the name; the first match in list order wins and a
			/// missing name gives null.
			/// </summary>
			public Make this[string make]
			{
				get
				{
					for (int x = 0; x < _makes.Count; x++)
					{
						if (_makes[x].Name == make)
						{
							return new Make(x);
						}
					}
					return null;
				}
			}
			#endregion

			#region Methods
			/// <summary>
			/// Trims the input and compares ignoring case, so "  FORD " finds "Ford". Returns the
			/// first match or null.
			/// </summary>
			public static Make FindExact(string strMake)
			{
				strMake = strMake.Trim().ToLower();

				for (int x = 0; x < _makes.Count; x++)
				{
					if (strMake.Equals(_makes[x].Name, StringComparison.CurrentCultureIgnoreCase) == true)
					{
						return new Make(x);
					}
				}
				return null;
			}
			/// <summary>
			/// Lower-cases both sides and tests a culture-sensitive prefix, so "fo" returns "Ford"
			/// and "Fox". An empty string is a prefix of every name, so it returns all makes.
			/// </summary>
			public static Make[] StartsWith(string str)
			{
				string prefix = str.ToLower();
				List<Make> list = new List<Make>();

				for (int x = 0; x < _makes.Count; x++)
				{
					if (_makes[x].Name.ToLower().StartsWith(prefix) == true)
					{
						list.Add(new Make(x));
					}
				}
				return list.ToArray();
			}
			/// <summary>
			/// Returns one handle per entry in list order, including makes with InLibrary cleared.
			/// </summary>
			public static Make[] ToArray()
			{
				Make[] makes = new Make[_makes.Count];
				for (int x = 0; x < makes.Length; x++)
				{
					makes[x] = new Make(x);
				}
				return makes;
			}
			/// <summary>
			/// Uses an exact, case-sensitive comparison, so "ford" does not count as existing when
			/// "Ford" is stored, and Create or Add would then add a second entry.
			/// </summary>
			public static bool Exists(string strMake)
			{
				for (int x = 0; x < _makes.Count; x++)
				{
					if (_makes[x].Name == strMake)
					{
						return true;
					}
				}
				return false;
			}
            /// <summary>
            /// Adds an unknown make with WillSave false, so Save skips it unless InLibrary is set
            /// later. A make that already exists is returned with its flag untouched.
            /// </summary>
            public Make Create(string strMake)
            {
                if (Exists(strMake) == false)
                {
                    _makes.Add(new InternalMake(strMake));
                }
                return this[strMake];
            }
			/// <summary>
			/// Like Create, but a new make is added with WillSave true so it is written on the next
			/// Save. The lookup after the add always finds the name, because Exists uses the same
			/// exact comparison as the indexer.
			/// </summary>
			public Make Add(string strMake)
			{
				if (Exists(strMake) == false)
				{
					_makes.Add(new InternalMake(strMake, true));
				}
				return this[strMake];
			}
			#endregion
		}
		/// <summary>
		/// A handle over one model, addressed by the make's position in _makes and the model's
		/// position in that make's Models list.
		/// </summary>
		public class Model : IComparable
		{
			#region Fields
			private readonly int _make;
			/// <summary>
			/// -1 marks the empty "no model" result that ModelCollection.FindExact returns for
			/// blank input; Name and ToString turn it into an empty string instead of indexing the
			/// list.
			/// </summary>
			private readonly int _model;
			#endregion

			#region Constructors
			internal Model(int make, int model)
			{
				_make = make;
				_model = model;
			}
			#endregion

			#region Properties
			public String Name
			{
				get
				{
					if (_model == -1)
						return String.Empty;

					return _makes[_make].Models[_model].Name;
				}
			}
			public Make Make
			{
				get { return new Make(_make); }
			}

            public EngineCollection Engines
            {
                get { return new EngineCollection(_make, _model); }
            }
			#endregion

			#region Methods
			/// <summary>
			/// Adds the name to the make's models with WillSave true when it is not already there,
			/// then returns a handle for it.
			/// </summary>
			public static Model Parse(Make make, string get)
			{
				return make.Models.Add(get);
			}
			public override string ToString()
			{
				if (_model == -1)
					return String.Empty;

				return _makes[_make].Models[_model].Name;
			}
			public override bool Equals(object obj)
			{
				Model model = obj as Model;

				if (model == null)
					return false;

				if (model._make != _make)
					return false;

				if (model._model != _model)
					return false;

				return true;
			}
			/// <summary>
			/// Compares by model name only, so models with the same name under different makes
			/// compare as equal here while Equals still tells them apart.
			/// </summary>
			public int CompareTo(object obj)
			{
				if (!(obj is Model))
					return -1;

				return String.Compare(ToString(), obj.ToString());
			}
			public override int GetHashCode()
			{
				int hashCode = -1961127505;
				hashCode = hashCode * -1521134295 + _make.GetHashCode();
				hashCode = hashCode * -1521134295 + _model.GetHashCode();
				return hashCode;
			}
			#endregion
		}
		/// <summary>
		/// A view over the models of the make at one position; every member reads that make's
		/// Models list when it is called.
		/// </summary>
		public class ModelCollection
		{
			#region Fields
			private readonly int _make;
			#endregion

			#region Constructors
			public ModelCollection(int make)
			{
				_make = make;
			}
			#endregion

			#region Properties
			public int Count
			{
				get { return _makes[_make].Models.Count; }
			}

			/// <summary>
			/// Positions outside 0 to Count - 1 throw instead of returning null, unlike the name
			/// indexer below.
			/// </summary>
			public Model this[int index]
			{
				get
				{
					if (index >= 0 && index < _makes[_make].Models.Count)
						return new Model(_make, index);

					throw new ArgumentOutOfRangeException("index");					
				}
			}

			public Model this[string model]
			{
				get
				{
					for (int x = 0; x < _makes[_make].Models.Count; x++)
					{
						if (_makes[_make].Models[x].Name == model)
						{
							return new Model(_make, x);
						}
					}
					return null;
				}
			}
			#endregion

			#region Methods
			public bool Exists(string strModel)
			{
				for (int x = 0; x < _makes[_make].Models.Count; x++)
				{
					if (_makes[_make].Models[x].Name == strModel)
					{
						return true;
					}
				}
				return false;
			}
			/// <summary>
			/// A new model gets WillSave true so Save writes it; an existing exact-name match is
			/// returned unchanged.
			/// </summary>
			public Model Add(string strModel)
			{
				if (Exists(strModel) == false)
				{
					_makes[_make].Models.Add(new InternalModel(strModel, true));
				}
				return this[strModel];
			}
			/// <summary>
			/// Trims the input and matches ignoring case. Blank input, including all spaces, yields
			/// the -1 "no model" handle rather than null, while a name that matches nothing yields
			/// null.
			/// </summary>
			public Model FindExact(string strModel)
			{
				strModel = strModel.Trim().ToLower();

				if (strModel == string.Empty)
					return new Model(_make, -1);

				for (int x = 0; x < _makes[_make].Models.Count; x++)
				{
					if (_makes[_make].Models[x].Name.Equals(strModel, StringComparison.CurrentCultureIgnoreCase) == true)
					{
						return new Model(_make, x);
					}
				}
				return null;
			}
			/// <summary>
			/// An empty string returns every model; otherwise names are lower-cased and tested with
			/// a culture-sensitive prefix, so "gol" returns "Golf".
			/// </summary>
			public Model[] StartsWith(string str)
			{
				if (str == string.Empty)
					return ToArray();

				string prefix = str.ToLower();
				List<Model> list = new List<Model>();

				for (int x = 0; x < _makes[_make].Models.Count; x++)
				{
					if (_makes[_make].Models[x].Name.ToLower().StartsWith(prefix) == true)
					{
						list.Add(new Model(_make, x));
					}
				}
				return list.ToArray();
			}
			public Model[] ToArray()
			{
				Model[] models = new Model[_makes[_make].Models.Count];
				for (int x = 0; x < models.Length; x++)
				{
					models[x] = new Model(_make, x);
				}
				return models;
			}
			#endregion
		}
        /// <summary>
        /// A handle over one engine, addressed by the make's position and the engine's position in
        /// that make's Engines list, the same list that model engine names are resolved against.
        /// </summary>
        public class Engine : IComparable
        {
            #region Fields
            private readonly int _make;
            private readonly int _engine;
            #endregion

            #region Constructors
            internal Engine(int make, int engine)
            {
                _make = make;
                _engine = engine;
            }
            #endregion

            #region Properties
            public String Name
            {
                get
                {
                    // -1 gives an empty name without touching the list.
                    if (_engine == -1)
                        return String.Empty;

                    return _makes[_make].Engines[_engine].Name;
                }
            }
			public Make Make
			{
				get { return new Make(_make); }
			}
			#endregion

			#region Methods
			public override string ToString()
            {
                if (_engine == -1)
                    return String.Empty;

                return Name;
            }
            public override bool Equals(object obj)
            {
                Engine engine = obj as Engine;

                if (engine == null)
                    return false;

                if (engine._make != _make)
                    return false;

                if (engine._engine != _engine)
                    return false;

                return true;
            }
            public int CompareTo(object obj)
            {
                if (!(obj is Engine))
                    return -1;

                return String.Compare(ToString(), obj.ToString());
            }
            public override int GetHashCode()
            {
                int hashCode = 388444352;
                hashCode = hashCode * -1521134295 + _make.GetHashCode();
                hashCode = hashCode * -1521134295 + _engine.GetHashCode();
                return hashCode;
            }
            #endregion
        }
        /// <summary>
        /// A view over either a make's engines (model -1) or one model's engine references.
        /// Counting and positional access follow the chosen list; name lookup, Exists and Add
        /// always work on the make's engines.
        /// </summary>
        public class EngineCollection
        {
            #region Fields
            private readonly int _make;
            private readonly int _model;
            #endregion

            #region Constructors
            /// <summary>
            /// Chains to the two-argument constructor with -1, which selects the make-level engine
            /// list.
            /// </summary>
            public EngineCollection(int make) : this(make, -1)
            {
            }
            public EngineCollection(int make, int model)
            {
                _make = make;
                _model = model;
            }
            #endregion

            #region Properties
            /// <summary>
            /// For a model view this is the number of engine names on the model, which may differ
            /// from the make's engine count.
            /// </summary>
            public int Count
            {
                get
                {
                    if (_model != -1)
                    {
                        return _makes[_make].Models[_model].Engines.Count;
                    }
                    return _makes[_make].Engines.Count;
                }
            }

            /// <summary>
            /// A model view turns the position into a make-level engine by name: if the model lists
            /// "2.0 TDI" at index 0 and the make's engines are "1.6" and "2.0 TDI", index 0 gives
            /// Engine(make, 1). A name with no make-level engine of that exact name throws like an
            /// out-of-range position.
            /// </summary>
            public Engine this[int index]
            {
                get
                {
                    if (index < 0)
                        throw new ArgumentOutOfRangeException("index");

                    if (_model == -1)
                    {
                        if (index < _makes[_make].Engines.Count)
                            return new Engine(_make, index);
                    }
                    else
                    {
                        if (index < _makes[_make].Models[_model].Engines.Count)
                        {
                            string engine = _makes[_make].Models[_model].Engines[index];
                            for (int x = 0; x < _makes[_make].Engines.Count; x++)
                            {
                                if (_makes[_make].Engines[x].Name == engine)
                                {
                                    return new Engine(_make, x);
                                }
                            }
                        }
                    }
                    throw new ArgumentOutOfRangeException("index");
                }
            }

            /// <summary>
            /// Always searches the make's engines by exact name, even in a model view.
            /// </summary>
            public Engine this[string engine]
            {
                get
                {
                    for (int x = 0; x < _makes[_make].Engines.Count; x++)
                    {
                        if (_makes[_make].Engines[x].Name == engine)
                        {
                            return new Engine(_make, x);
                        }
                    }
                    return null;
                }
            }
            #endregion

            #region Mehods
            public bool Exists(string strEngine)
            {
                for (int x = 0; x < _makes[_make].Engines.Count; x++)
                {
                    if (_makes[_make].Engines[x].Name == strEngine)
                    {
                        return true;
                    }
                }
                return false;
            }
            /// <summary>
            /// Adds a make-level engine with WillSave true; in a model view the model's engine name
            /// list is not changed.
            /// </summary>
            public Engine Add(string strEngine)
            {
                if (Exists(strEngine) == false)
                {
                    _makes[_make].Engines.Add(new InternalEngine(strEngine, true));
                }
                return this[strEngine];
            }
            /// <summary>
            /// Works on the make's models, returning Model handles in the same way as
            /// ModelCollection.FindExact: blank input gives the -1 handle and an unmatched name
            /// gives null.
            /// </summary>
            public Model FindExact(string strModel)
            {
                strModel = strModel.Trim().ToLower();

                if (strModel == string.Empty)
                    return new Model(_make, -1);

                for (int x = 0; x < _makes[_make].Models.Count; x++)
                {
                    if (_makes[_make].Models[x].Name.Equals(strModel, StringComparison.CurrentCultureIgnoreCase) == true)
                    {
                        return new Model(_make, x);
                    }
                }
                return null;
            }
            /// <summary>
            /// Same prefix search over the make's models as ModelCollection.StartsWith, with an
            /// empty string returning all of them.
            /// </summary>
            public Model[] StartsWith(string str)
            {
                if (str == string.Empty)
                    return ToArray();

                string prefix = str.ToLower();
                List<Model> list = new List<Model>();

                for (int x = 0; x < _makes[_make].Models.Count; x++)
                {
                    if (_makes[_make].Models[x].Name.ToLower().StartsWith(prefix) == true)
                    {
                        list.Add(new Model(_make, x));
                    }
                }
                return list.ToArray();
            }
            public Model[] ToArray()
            {
                Model[] models = new Model[_makes[_make].Models.Count];
                for (int x = 0; x < models.Length; x++)
                {
                    models[x] = new Model(_make, x);
                }
                return models;
            }
            #endregion
        }
		/// <summary>
		/// Storage record for one make. WillSave is true for makes read from a file or made with
		/// Add, and false for those made with Create.
		/// </summary>
		private class InternalMake
		{
            #region Constructors
            /// <summary>
            /// The parameterless path used by the loaders starts with an empty name and WillSave
            /// false; the loaders then set both.
            /// </summary>
            public InternalMake() : this(string.Empty)
            {
            }
			public InternalMake(string name) : this(name, false)
			{
			}
			internal InternalMake(string name, bool willSave)
			{
				Name = name;
				Models = new List<InternalModel>();
                Engines = new List<InternalEngine>();
				WillSave = willSave;
			}
			#endregion

			#region Auto Properties
			public bool WillSave { get; set; }
			public string Name { get; set; }
			public List<InternalModel> Models { get; set; }
            public List<InternalEngine> Engines { get; set; }
			#endregion

			#region Methods
			/// <summary>
			/// Writes a make element with the name as an attribute and each model straight under it
			/// through InternalModel.Save, without a models wrapper and without checking WillSave
			/// on the make or its models.
			/// </summary>
			public void Save(XmlTextWriter xtw)
			{
				xtw.WriteStartElement("make");
				xtw.WriteStartAttribute("name");
				xtw.WriteString(Name);
				xtw.WriteEndAttribute();

				foreach (InternalModel model in Models)
				{
					model.Save(xtw);
				}

				xtw.WriteEndElement();

			}
			public override string ToString()
			{
				return Name;
			}
			#endregion
		}
		/// <summary>
		/// Storage record for one model; it holds no reference to its make, only a place in that
		/// make's Models list.
		/// </summary>
		private class InternalModel
		{
			#region Constructors
			public InternalModel() : this(string.Empty)
			{
			}
			public InternalModel(string name) : this(name, false)
			{
			}
			internal InternalModel(string name, bool willSave)
			{
				Name = name;
				Engines = new List<string>();
				WillSave = willSave;
			}
			#endregion

			#region Auto Properties
			public string Name { get; set; }
			/// <summary>
			/// Engine names, not objects; EngineCollection resolves each one against the make's
			/// Engines by exact name.
			/// </summary>
			public List<string> Engines { get; set; }
			public bool WillSave { get; set; }
			#endregion

			#region Methods
			/// <summary>
			/// Writes the model name as element text, the same shape Save_1_0_0_0 produces for a
			/// model.
			/// </summary>
			public void Save(XmlTextWriter xtw)
			{
				xtw.WriteStartElement("model");
				xtw.WriteString(Name);
				xtw.WriteEndElement();
			}
			public override string ToString()
			{
				return Name;
			}
            #endregion
        }
        /// <summary>
        /// Storage record for one make-level engine: a name plus a bag of typed properties read
        /// from or written to the 2.0 layout.
        /// </summary>
        private class InternalEngine
        {
            #region Constructors
            public InternalEngine() : this(string.Empty)
            {
            }
            public InternalEngine(string name) : this(name, false)
            {
            }
            internal InternalEngine(string name, bool willSave)
            {
                Name = name;
                Properties = new Dictionary<string, object>();
                WillSave = willSave;
            }
            #endregion

            #region Auto Properties
            public string Name { get; set; }
            /// <summary>
            /// Values are boxed int, double or string as chosen by each property's type attribute
            /// in the file, or null when the value attribute was missing.
            /// </summary>
            public Dictionary<string, object> Properties { get; set; }
            #endregion

            #region Properties
            /// <summary>
            /// The key lookup is case-sensitive and throws when the property is absent. The cast is
            /// an unboxing, so it also throws when the stored type differs: a
            /// "cylinderdisplacement" stored with type "int" holds a boxed int, and casting that to
            /// double throws InvalidCastException.
            /// </summary>
            public int CylinderCount => (int)Properties["cylindercount"];
            public double CylinderDisplacement => (double)Properties["cylinderdisplacement"];
            public double CompressionRatio => (double)Properties["compressionratio"];
            public bool WillSave { get; set; }
            #endregion

            #region Methods
            /// <summary>
            /// Writes the engine name as the text of an element named "model".
            /// </summary>
            public void Save(XmlTextWriter xtw)
            {
                xtw.WriteStartElement("model");
                xtw.WriteString(Name);
                xtw.WriteEndElement();
            }
            public override string ToString()
            {
                return Name;
            }
            #endregion
        }
    }
}
