using System.Collections.Generic;
using System.Linq;

namespace Velbebex.Automotive.Iso22900
{
    /// <summary>
    /// Information about conflicts when creating communication links.
    /// </summary>
    public class ResourceConflict
    {
        private readonly Module conflictingModule;
        private readonly uint conflictingResourceId;

        /// <summary>
        /// Gets the module that has created a communication link with resources conflicting with the resource of the link to be created.
        /// </summary>
        public Module ConflictingModule => conflictingModule;

        /// <summary>
        /// Gets the resource found in a communication link that conflicts with the resource of the link to be created.
        /// </summary>
        public uint ConflictingResourceId => conflictingResourceId;

        internal ResourceConflict(IEnumerable<Module> modules, IdPair info)
        {
            // Single throws if no module, or more than one module, has the reported handle. The
            // modules given must therefore contain exactly one matching module.
            conflictingModule = modules.Single((Module a) => a.Information.Handle == info.Id);
            // In this pair, Length carries the resource id, not a length.
            conflictingResourceId = info.Length;
        }
    }
}
