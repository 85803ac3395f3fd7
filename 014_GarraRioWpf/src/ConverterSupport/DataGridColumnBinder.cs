/*
 * Bundles the DataGrid, binding, lookup converter and text-alignment callback used for one column
 * binding, so they can be passed around and released together. Values are set only in the
 * constructor, without null checks, and Dispose clears all four.
 */
#region

using System;
using System.Windows.Controls;
using System.Windows.Data;

using Velbebex.Common.Types.DataPresentation;
using GarraRio.Wpf.Controls.Table;

#endregion

namespace ConverterSupport
{
    /// <summary>
    /// Holds a DataGrid together with its binding, lookup converter and text alignment callback.
    /// </summary>
    internal sealed class DataGridColumnBinder : IDisposable
    {
        #region Constructors

        public DataGridColumnBinder(DataGrid targetDataGrid, Binding columnBinding, ILookupConverter lookupConverter, Action<TextAlignment[]> textAlignmentCallback)
        {
            TargetDataGrid = targetDataGrid;
            ColumnBinding = columnBinding;
            LookupConverter = lookupConverter;
            TextAlignmentCallback = textAlignmentCallback;
        }

        #endregion

        #region Properties

        internal DataGrid TargetDataGrid { get; private set; }

        internal Binding ColumnBinding { get; private set; }

        internal ILookupConverter LookupConverter { get; private set; }

        internal Action<TextAlignment[]> TextAlignmentCallback { get; private set; }

        #endregion

        #region Public Methods

        public void Dispose()
        {
            // Only drops the references; nothing is detached from the grid or the binding.
            // Afterwards every property returns null, and repeated calls have no further effect.
            TargetDataGrid = null;
            ColumnBinding = null;
            LookupConverter = null;
            TextAlignmentCallback = null;
        }

        #endregion
    }
}
