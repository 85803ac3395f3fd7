#region

using System;

using NorleFen.Table;

#endregion

namespace ConverterSupport
{
    /// <summary>
    /// Store which creates a DataGridTableBackend for each requested id.
    /// </summary>
    internal sealed class DefaultTableBackendStore : TableBackendStore<DataGridTableBackend>
    {
        #region Override Methods


        /// <summary> 
        /// Creates the backend for the given id
        /// </summary> 
        /// <param name="id"></param> 
        /// <returns></returns> 
        protected override DataGridTableBackend CreateTableBackend(Guid id)
        {
            // A new backend is built on every call with the given id; any caching or reuse of
            // backends per id is left to the base store.
            return new DataGridTableBackend(id);
        }


        #endregion
    }
}
