/*
 * A list of PID requests that can be deep-copied, bulk-reset and round-tripped through XML, where
 * only ObdiiCustom entries are written and read back. DeepCopy builds a new list sized to Count
 * and fills it with each request's own DeepCopy, and Clone delegates to it. SaveAsXml wraps the
 * custom entries in one element whose name the caller picks. LoadXml empties the list first, then
 * rebuilds it from "ObdiiPid" child nodes and collects error details for nodes that fail to parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Velbebex.Automotive.OBD.Commands;
using NorleFen;
using BrivaVik.Units;

namespace Velbebex.Automotive.OBD
{
    public class ObdiiCommandList : List<IObdiiPidLowerRequest>, IDeepCopy<ObdiiCommandList>, ICloneable
    {
        public ObdiiCommandList()
        {
        }

        /// <summary>
        /// Pre-sizes the backing storage so that DeepCopy can add Count items without the list
        /// regrowing.
        /// </summary>
        private ObdiiCommandList(int capacity)
            : base(capacity)
        {
        }

        public ObdiiCommandList DeepCopy()
        {
            var copy = new ObdiiCommandList(Count);
            foreach (var request in this)
            {
                IObdiiPidLowerRequest requestCopy = request.DeepCopy();
                copy.Add(requestCopy);
            }
            return copy;
        }

        public object Clone()
        {
            return DeepCopy();
        }

        public void SetFailedResponsesPropertyToZeroForAllCommandObjects()
        {
            foreach (var request in this)
            {
                request.FailedResponseCount = 0;
            }
        }

        public void SetRoadSpeedUnitsForAllCommandObjects(UnitBase newUnits)
        {
            // Only ObdiiVehicleSpeed entries receive the units, and each one gets its own clone of
            // newUnits, so the entries never share one unit object.
            foreach (var request in this.OfType<ObdiiVehicleSpeed>())
            {
                request.Units = (UnitBase)newUnits.Clone();
            }
        }

        public void SaveAsXml(XmlWriter writer, string listElementName, ObdiiPropertySet propertiesToSave)
        {
            writer.WriteStartElement(listElementName);

            foreach (var request in this)
            {
                // Non-custom requests are skipped, so a save followed by a load drops them.
                if (request is ObdiiCustom customRequest)
                {
                    customRequest.SaveAsXml(writer, propertiesToSave);
                }
            }

            writer.WriteEndElement();
        }

        /// <remarks>
        /// Only custom pids can be saved with this function, so only custom pids can be loaded with this function.
        /// </remarks>
        public ObdiiPidXmlNodeErrorDetails[] LoadXml(XmlNode node, ObdiiPropertySet propertiesToLoad)
        {
            List<ObdiiPidXmlNodeErrorDetails> errorDetailsList = new List<ObdiiPidXmlNodeErrorDetails>();

            // Because the list is cleared first, a load with no nodes, or with only failing nodes,
            // leaves the list empty.
            Clear();
            var obdiiPidNodes = node.SelectNodes("ObdiiPid");
            if (obdiiPidNodes != null)
            {
                // ToArray takes a snapshot of the matched nodes before the loop starts.
                foreach (XmlNode obdiiPidNode in obdiiPidNodes.OfType<XmlNode>().ToArray())
                {
                    ObdiiCustom request = ObdiiCustom.CreateFromXml(obdiiPidNode, propertiesToLoad, out ObdiiPidXmlNodeErrorDetails errorDetails);
                    // A null result means the node could not become a request, so its error
                    // details are returned and the other nodes still load.
                    if (request == null)
                    {
                        errorDetailsList.Add(errorDetails);
                    }
                    else
                    {
                        Add(request);
                    }
                }
            }

            return errorDetailsList.ToArray();
        }
    }
}
