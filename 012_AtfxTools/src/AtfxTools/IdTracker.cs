/*
 * Hands out sequential IDs per element name, starting at 1. GetNextId returns and advances,
 * PreviewNextId only peeks, and ConsumeId advances only when given exactly the next ID, otherwise
 * throwing. For example, two GetNextId("unit") calls return 1 and 2; ConsumeId("unit", 3) then
 * succeeds, but ConsumeId("unit", 5) would throw.
 */
using System.Collections.Generic;

namespace AtfxTools
{
    public class IdTracker
    {
        /// <summary>
        /// Next unused ID per element name; a name not yet present means 1.
        /// </summary>
        private readonly Dictionary<string, int> _idMemory = new Dictionary<string, int>();

        public int GetNextId(string elementName)
        {
            int id = PreviewNextId(elementName);
            _idMemory[elementName] = id + 1;
            return id;
        }

        public int PreviewNextId(string elementName)
        {
            if (_idMemory.TryGetValue(elementName, out int val))
                return val;
            else
                return 1;
        }

        public void ConsumeId(string elementName, int elementId)
        {
            int id = PreviewNextId(elementName);

            if(id != elementId)
            {
                throw new AtfxWriterException("ID to consume was not the next in sequence for element: " + elementName);
            }

            _idMemory[elementName] = id + 1;
        }
    }
}
