/*
 * Keeps an observable list of powertrains in step with an XML car database file at
 * UserPath.ShardUserDatabaseFilename. Load reads that file and compares its stored
 * ContainingDatabase hashes with PowertrainCollectionLoader.ComputeHash. When no hash matches, it
 * merges in the built-in powertrains and rewrites the file. When the file is missing or is not
 * valid XML, it builds the list from the built-in loader, stored pulley data and a default entry.
 * Query methods return distinct, sorted code strings for each level of make, model, engine and
 * transmission. The tire and pulley writers edit matching Car nodes in place and then save the
 * file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.IO;
using System.Linq;
using System.Xml;
using Velbebex.Common;
using QuavoRix;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.Gui.NVHDatabase;

namespace NoiseVibrationHarshness.VehicleDetails
{
   public class PowertrainCollection : ObservableCollection<IPowertrain>
   {
      /// <summary>
      /// Writes the front tire size to database.
      /// Note this is only avaliable in the local database therefore no wait handel is required
      /// </summary>
      /// <param name="powertrain">The powertrain.</param>
      public static void WriteFrontTireSize(IPowertrain powertrain)
      {
         // The file is loaded before the try block, so a missing or unreadable file throws to the
         // caller instead of being logged.
         XmlDocument xmlDoc = new XmlDocument();
         xmlDoc.Load(UserPath.ShardUserDatabaseFilename);
         try
         {
            XmlNodeList powertrainsNodes = GetXmlNodes(xmlDoc);
            ModelEngineTransmissionComparer hashProvider = new ModelEngineTransmissionComparer();
            foreach (XmlNode xmlNode in powertrainsNodes)
            {
               // The Car node's HashCode attribute is compared with the powertrain's
               // ModelEngineTransmissionComparer hash. A node without that attribute makes
               // GetNamedItem return null, which throws and jumps to the catch, ending the scan.
               int node = Convert.ToInt32(xmlNode.Attributes.GetNamedItem("HashCode").InnerText);
               // Every node with a matching hash is written, not only the first one, and no write
               // happens when FrontTire is null.
               if (node == hashProvider.GetHashCode(powertrain))
               {
                  if (powertrain.FrontTire != null)
                  {
                     powertrain.FrontTire.WriteSingleTireXml(xmlNode,TirePosition.Front);
                  }
               }
            }
         }
         catch (Exception)
         {
            
            Tracer.WriteLine(TraceLevel.Info, "Error writing powertrain database",true);
         }
         finally
         {
            // Because the save is in finally, the document is written back even after an
            // exception, so any nodes edited before the failure are kept.
            xmlDoc.Save(UserPath.ShardUserDatabaseFilename);
         }
      }

      /// <summary>
      /// Writes the rear tire size to database.
      /// </summary>
      /// <param name="powertrain">The powertrain.</param>
      public static void WriteRearTireSize(IPowertrain powertrain)
      {
         // Follows the same load, match, write and save sequence as WriteFrontTireSize, but for
         // the rear tire.
         XmlDocument xmlDoc = new XmlDocument();
         xmlDoc.Load(UserPath.ShardUserDatabaseFilename);
         try
         {
            XmlNodeList powertrainsNodes = GetXmlNodes(xmlDoc);
            ModelEngineTransmissionComparer hashProvider = new ModelEngineTransmissionComparer();
            foreach (XmlNode xmlNode in powertrainsNodes)
            {
               int node = Convert.ToInt32(xmlNode.Attributes.GetNamedItem("HashCode").InnerText);
               if (node == hashProvider.GetHashCode(powertrain))
               {
                  if (powertrain.RearTire != null)
                  {
                     powertrain.RearTire.WriteSingleTireXml(xmlNode,TirePosition.Rear);
                  }
               }
            }
         }
         catch (Exception)
         {
            
            Tracer.WriteLine(TraceLevel.Info, "Error writing powertrain database",true);
         }
         finally
         {
            xmlDoc.Save(UserPath.ShardUserDatabaseFilename);
         }
      }

      /// <summary>
      /// Load  Powertraintype from an XML file
      /// </summary>
      /// <param name="filename"></param>
      /// <param name="tireCorrectionFactorsLookup"></param>
      /// <returns>Powertrain array</returns>
      public static IPowertrain[] LoadXml(string filename, TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
      {
         XmlDocument xmlDoc = new XmlDocument();
         // XmlDocument.Load throws for a missing file or malformed XML, and this overload does not
         // handle either case.
         xmlDoc.Load(filename);

         return LoadXml(xmlDoc, tireCorrectionFactorsLookup);
      }

      /// <summary>
      /// Load the powertrains from the Xml document
      /// </summary>
      /// <param name="xmlDocument">The XML document.</param>
      /// <param name="tireCorrectionFactorsLookup">The tire correction factors lookup.</param>
      /// <returns>NoiseVibrationHarshness.VehicleDetails.IPowertrain[].</returns>
      public static IPowertrain[] LoadXml(XmlDocument xmlDocument, TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
      {
         // Needs a CarDatabase element somewhere in the document. Each of its direct Car children
         // becomes one Powertrain, kept in document order.
         XmlNodeList powertrainsNodes = GetXmlNodes(xmlDocument);
         List<IPowertrain> powertrainsLoaded = new List<IPowertrain>();
         foreach (XmlElement powertrainNode in powertrainsNodes)
         {
            powertrainsLoaded.Add(new Powertrain(powertrainNode, tireCorrectionFactorsLookup));
         }

         return powertrainsLoaded.ToArray();
      }

      /// <summary>
      /// Load this instance.
      /// </summary>
      public void Load(TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
      {
         // A missing file or an XmlException rebuilds the list from built-in data and saves it.
         // Any other exception propagates out of Load.
         if (File.Exists(UserPath.ShardUserDatabaseFilename))
         {
            try
            {
               XmlDocument doc = new XmlDocument();
               // The loaded powertrains are appended with AddRange, and Load never calls Clear on
               // the existing items first.
               doc.Load(UserPath.ShardUserDatabaseFilename);
               // First add powertrains that are in the shared database
               this.AddRange(LoadXml(doc, tireCorrectionFactorsLookup));
               
               // Check whether the database was created from the current built-in powertrains
               int[] hashes = GetContainingDatabaseHashes(doc);
               // The file records, under ContainingDatabase/HASH, the hash of the built-in set it
               // was written from. For example, stored [123] with a current hash of 456 means the
               // file is out of date, so a merge runs.
               int hashCode = PowertrainCollectionLoader.ComputeHash();
               if (IsUpdated(hashCode, hashes) == false)
               {   
                  // so the database was created with a difference set of  hardcoded powertrains, 
                  // we need to  update the powertrains with the most recent Database values
                  System.Globalization.CultureInfo previous = System.Threading.Thread.CurrentThread.CurrentCulture;
                  // Switches the thread to the invariant culture so that numeric text in the
                  // built-in data is parsed the same way on every machine. The finally block
                  // restores the previous culture.
                  System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
                  try
                  {
                  // New keys are added. For an existing key with the same runtime type, only the
                  // GearType is copied over. For a key whose type differs, the old entry is
                  // replaced.
                  AddDistinctPowertains(PowertrainCollectionLoader.Load(tireCorrectionFactorsLookup));
                 
                  // Update the database to the new values
                  SaveXml();
                  }
                  finally
                  {
                     System.Threading.Thread.CurrentThread.CurrentCulture = previous;
                  }
               }
            }
            catch (XmlException)
            {
               CreateBasePowertrains(tireCorrectionFactorsLookup);
            }
         }
         else
         {
            CreateBasePowertrains(tireCorrectionFactorsLookup);
         }
      }

      public IEnumerable<string> GetMakes()
      {
         // The identity Select has no effect. Distinct and OrderBy use the default string
         // comparer, and the query runs lazily, so it reflects the collection as it is when
         // enumerated.
         return Items.Cast<IPowertrain>().Select(p => p.Model.Make).Select(p => p).Distinct().OrderBy(p => p);
      }

      public IEnumerable<string> GetModels(string make)
      {
         return this.Cast<IPowertrain>().Where(p => p.Model.Make == make).Select(p => p.Model.Name).
             Select(p => p).Distinct().OrderBy(p => p);
      }

      public IEnumerable<string> GetModelCodes(string make, string model)
      {
         return this.Cast<IPowertrain>().Where(p => p.Model.Make == make && p.Model.Name == model).Select(p => p.Model.Code).Select(p => p).Distinct().OrderBy(p => p);
      }

      /// <summary>
      /// Filters by model code and model name only. Make is not checked, so the same code and name
      /// under two makes would be merged.
      /// </summary>
      public IEnumerable<string> GetEngineCodes(string modelCode, string model)
      {
         return this.Cast<IPowertrain>().Where(p => p.Model.Code == modelCode && p.Model.Name == model).Select(p => p.Engine.Code).Select(p => p).Distinct().OrderBy(p => p);
      }

      /// <summary>
      /// Filters by engine code together with model code, so the same engine code in other models
      /// does not add transmissions.
      /// </summary>
      public IEnumerable<string> GetTransmissionCodes(string engineCode, string modelCode)
      {
         return this.Cast<IPowertrain>().Where(p => p.Engine.Code == engineCode && p.Model.Code == modelCode).Select(p => p.Transmission.Code).Select(p => p).Distinct().OrderBy(p => p);
      }


      /// <summary>
      /// Finds the specified make.
      /// </summary>
      /// <param name="make">The make.</param>
      /// <param name="model">The model.</param>
      /// <param name="modelCode">The model code.</param>
      /// <param name="engineType">Type of the engine.</param>
      /// <param name="gearBoxCode">The gear box code.</param>
      /// <returns>The powertrain</returns>
      public IPowertrain Find(string make, string model, string modelCode, string engineType, string gearBoxCode)
      {
         // String == compares ordinally and case-sensitively. The result is the first powertrain
         // matching all five fields, or null if none does.
         return this.Cast<IPowertrain>().FirstOrDefault(powertrain => powertrain.Model.Make == make &&
                                                                 powertrain.Model.Name == model &&
                                                                 powertrain.Model.Code == modelCode &&
                                                                 powertrain.Engine.Code == engineType &&
                                                                 powertrain.Transmission.Code == gearBoxCode);
      }

      public IPowertrain Find(string make)
      {
         // Returns the first powertrain of that make in collection order, or null.
         return this.FirstOrDefault(powertrain => powertrain.Model.Make == make);
      }

      public IPowertrain Find(int code)
      {
         // Uses ModelEngineComparer, not the ModelEngineTransmissionComparer that produces the XML
         // HashCode attributes. The pulley file stores codes of this kind.
         ModelEngineComparer codeProvider = new ModelEngineComparer();
         return this.Cast<IPowertrain>().FirstOrDefault(powertrain => codeProvider.GetHashCode(powertrain) == code);
      }

      /// <summary>
      /// Add To Collection
      /// </summary>
      /// <param name="powertrain"></param>
      public bool AddDistinct(IPowertrain powertrain)
      {
         // The five fields make and model name, model code, engine code and transmission code form
         // the identity key for deciding duplicates.
         var duplicatePowertrain = Find(
            powertrain.Model.Make,
            powertrain.Model.Name,
            powertrain.Model.Code,
            powertrain.Engine.Code,
            powertrain.Transmission.Code);

         // With the same key but a different runtime type, the existing entry is removed so the
         // incoming one takes its place. With the same type, the existing entry stays and nothing
         // is added.
         if ((duplicatePowertrain != null) &&
             (duplicatePowertrain.GetType() != powertrain.GetType()))
         {
            //remove the powertrain so the new powertrain (including any gear type adjustments
            //from the database update) replaces it
            Remove(duplicatePowertrain);
            duplicatePowertrain = null;
         }

         if (duplicatePowertrain == null)
         {
            Tracer.WriteLine(TraceLevel.Info, $"Adding Powertrain {powertrain}",true);
            Add(powertrain);
         }

         // Returns true when the powertrain was added, whether as a new key or as a replacement,
         // and false when an equivalent entry of the same type was kept.
         return duplicatePowertrain == null;
      }

      /// <summary>
      /// Save the user powertrain data if the file exists
      /// </summary>
      public void SaveXml()
      {
         // Only ArgumentNullException and InvalidOperationException are logged. IO exceptions from
         // creating the file reach the caller.
         try
         {
            Tracer.WriteLine(TraceLevel.Info, "SaveXml::Init",true);
            WritePowerTrainData(UserPath.ShardUserDatabaseFilename);
         }
         catch (ArgumentNullException)
         {
            Tracer.WriteLine(TraceLevel.Info, "SaveXml::ArgumentNullException",true);
         }
         catch (InvalidOperationException)
         {
            Tracer.WriteLine(TraceLevel.Info, "SaveXml::SaveXml", true);
         }
         finally
         {
            Tracer.WriteLine(TraceLevel.Info, "SaveXml::Complete",true);
         }
      }

      public void UpdateDatabase()
      {
         XmlDocument xmlDoc = new XmlDocument();
         xmlDoc.Load(UserPath.ShardUserDatabaseFilename);
         try
         {
            XmlNodeList powertrainsNodes = GetXmlNodes(xmlDoc);
            ModelEngineTransmissionComparer hashProvider = new ModelEngineTransmissionComparer();
            // Only powertrains whose PulleyValues.Changed flag is set are written. Each one
            // updates at most one node, because the loop breaks at the first hash match.
            foreach (var powertrain in Items.Cast<IPowertrain>())
            {
               if (powertrain.Engine.PulleyValues.Changed)
               {
                  foreach (XmlNode xmlNode in powertrainsNodes)
                  {
                     int node = Convert.ToInt32(xmlNode.Attributes.GetNamedItem("HashCode").InnerText);
                     if (node == hashProvider.GetHashCode(powertrain))
                     {
                        powertrain.Engine.PulleyValues.UpdateParametersXml(xmlNode);
                        break;
                     }
                  }
               }
            }
         }
         catch (Exception e)
         {
            Tracer.WriteLine(TraceLevel.Info, "Exception = " + e, true);
         }
         finally
         {
            // The save runs even when an exception was logged, so updates made before it are
            // persisted.
            xmlDoc.Save(UserPath.ShardUserDatabaseFilename);
         }        
      }

      /// <summary>
      /// Because of Conditional("DEBUG"), calls to this method are removed unless DEBUG is defined
      /// where it is called.
      /// </summary>
      [Conditional("DEBUG")]
      public void Validate(IPowertrain[] powertrains)
      {
         int i = 0;
         Dictionary<int, IPowertrain> hashToPowetrain = new Dictionary<int, IPowertrain>();
         ModelEngineTransmissionComparer hashCodeProvider = new ModelEngineTransmissionComparer();
         foreach (IPowertrain powertrain in powertrains)
         {
            try
            {
               int hashCode = hashCodeProvider.GetHashCode(powertrain);
               Console.WriteLine(@"Hash=["+hashCode+@"]");
               // Dictionary.Add throws on a repeated key. The catch below therefore prints each
               // input powertrain whose hash collides with an earlier one, numbered by a running
               // index.
               hashToPowetrain.Add(hashCode, powertrain);
            }
            catch (Exception )
            {
               
               Console.WriteLine($"[{i++}]={powertrain}");
            }
        }

         i = 0;
         foreach (IPowertrain powertrain in Items.Cast<IPowertrain>())
         {
            
            // This second pass prints collection items whose hash does not appear in the supplied
            // array.
            if (hashToPowetrain.ContainsKey(hashCodeProvider.GetHashCode(powertrain))==false)
            {
               Console.WriteLine("["+i+++"]="+ powertrain);
            }
         }
      }

     
      #region Private Functions

      private static XmlNodeList GetXmlNodes(XmlNode xmlDoc)
      {
         // "//CarDatabase" finds the element at any depth, while "Car" selects only its direct
         // children. A missing root makes root null, and the next call throws.
         XmlNode root = xmlDoc.SelectSingleNode("//CarDatabase");
         return root.SelectNodes("Car");
      }

      private static  int[] GetContainingDatabaseHashes(XmlDocument xmlDoc)
      {
         XmlNode root = xmlDoc.SelectSingleNode("//CarDatabase");
         XmlNode containernode = root.SelectSingleNode("ContainingDatabase");
         // If ContainingDatabase is missing, containernode is null and this call throws
         // NullReferenceException. That is not an XmlException, so Load does not turn it into a
         // rebuild. Non-numeric HASH text makes Convert.ToInt32 throw FormatException.
         XmlNodeList hashnodes =  containernode.SelectNodes("HASH");
         List<int> hashes = new List<int>();
         foreach (XmlNode hashnode in hashnodes)
         {
            hashes.Add(Convert.ToInt32(hashnode.InnerText));
         }
         return hashes.ToArray();
      }


      /// <summary>
      /// Linear search that returns true when the current hash equals any stored hash. An empty
      /// list gives false, which triggers a merge.
      /// </summary>
      private static bool IsUpdated(int hashCode, IEnumerable<int> testHashes)
      {
         bool found = false;
         foreach (int hash in testHashes)
         {
            if (hashCode ==hash )
            {
               found = true;
               break;
            }            
         }
         return found;
      }

      private void WritePowerTrainData(string filename)
      {
         // XmlWriter.Create creates the file or overwrites an existing one. Disposing the writer
         // flushes and closes it.
         using (XmlWriter xmlWriter = XmlWriter.Create(filename))
         {
            WriteXml(xmlWriter);
         }
      }

      /// <summary>
      /// Create a base database
      /// This asume the the collection of Powertrains is empty
      /// </summary>
      private void CreateBasePowertrains(TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
      {
         // The table must be loaded with the invariant culture so that numbers are parsed correctly.
         System.Globalization.CultureInfo previous = System.Threading.Thread.CurrentThread.CurrentCulture;
         System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
         // The order matters. Built-in powertrains must already be present before the pulley data
         // is applied, because it is matched to entries through Find(int). The default entry is
         // added next, and SaveXml then writes the whole set together with the current hash.
         this.AddRange(PowertrainCollectionLoader.Load(tireCorrectionFactorsLookup));
         LoadPullyDataFromFile();
         AddDefaultPowertrainWithNoFactors(tireCorrectionFactorsLookup);
         SaveXml();
         System.Threading.Thread.CurrentThread.CurrentCulture = previous;
         
      }

      /// <summary>
      /// Adds the distinct powertains to the collection.
      /// </summary>
      /// <param name="powertrains">The powertrains.</param>
      private void AddDistinctPowertains(IPowertrain[] powertrains)
      {
         foreach (var powertrain in powertrains)
         {
            if (AddDistinct(powertrain) == false)
            {
               // AddDistinct returns false only when an entry with the same key and type is kept.
               // This lookup finds that entry so it can take the incoming GearType.
               var existing = Find(powertrain.Model.Make, powertrain.Model.Name, powertrain.Model.Code, powertrain.Engine.Code, powertrain.Transmission.Code);
               if (existing != null)
               {
                  existing.Transmission.GearType = powertrain.Transmission.GearType;                 
               }

            }
         }

      }

      private void AddDefaultPowertrainWithNoFactors(TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
      {
         // Adds one powertrain built only from the lookup, using Powertrain's lookup-only
         // constructor.
         Add(new Powertrain(tireCorrectionFactorsLookup));
      }

      /// <summary>
      /// Writes the powertrain data to the Xml writer
      /// </summary>
      /// <param name="writer">The writer.</param>
      private void WriteXml(XmlWriter writer)
      {
         Tracer.WriteLine(TraceLevel.Info, "Save Powertrain Database to XML", true);
         // Writes a CarDatabase root, a ContainingDatabase element holding one HASH, and then one
         // element per powertrain. This layout must match what GetXmlNodes and
         // GetContainingDatabaseHashes read back.
         writer.WriteStartDocument(); 
         writer.WriteStartElement("CarDatabase");
         writer.WriteStartElement("ContainingDatabase");
         writer.WriteElementString("HASH", PowertrainCollectionLoader.ComputeHash().ToString());
        
         writer.WriteEndElement();
         // Each powertrain writes its own element, in collection order.
         foreach (IPowertrain powertrain in this)
         {
            powertrain.WriteXml(writer);
         }
         writer.WriteEndElement();
         writer.WriteEndDocument();
      }

      private void LoadPullyDataFromFile()
      {
         string filepath = UserPath.UserPulleyDataPath;
         if (File.Exists(filepath))
         {
            // The binary layout is an Int32 count followed by that many records, each read by
            // PulleyValues.Load.
            using (FileStream stream = File.Open(filepath, FileMode.Open))
            {
               using (BinaryReader reader = new BinaryReader(stream))
               {
                  try
                  {
                     // A count of zero or less reads nothing further. A file too short to hold the
                     // count throws, and the outer catch logs it.
                     int count = reader.ReadInt32();
                     if (count > 0)
                     {
                        for (int i = 0; i < count; i++)
                        {
                           try
                           {
                              // Each record gives a pair. Its Value is a ModelEngineComparer code
                              // used to find the powertrain, and its Key holds the pulley values
                              // copied into that powertrain's engine.
                              var param = PulleyValues.Load(reader);
                              // A code with no matching powertrain is skipped by the
                              // null-conditional operator. A failing record is logged and the loop
                              // goes on to the next one.
                              Find(param.Value)?.Engine.PulleyValues.CopyFrom(param.Key);
                           }
                           catch (Exception)
                           {
                              // The setting file was corrupt.
                              Tracer.WriteLine(TraceLevel.Info, "Error the settings file is corrupt",true);
                           }
                        }
                     }
                  }
                  catch (Exception error)
                  {
                     // Catches failures outside the per-record try, such as reading the count, and
                     // logs the exception text.
                     Tracer.WriteLine(TraceLevel.Info, "Error Loading pully data "+error,true);
                  }
               }
            }
         }
      }
      #endregion Private Functions
   }
}
