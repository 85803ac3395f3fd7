using NorleFen.Viewports.Enums;
using Velbebex.ViewModels.SerialDecoding.Table;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.SerialDecoding
{
    /// <summary>
    /// The header of a serial decoding table's view, titled with the table's (the decoder's) name.
    /// </summary>
    public sealed partial class SerialDecodingTableMemberHeaderViewModel : UtilityViewportViewModelBase
    {
        public SerialDecodingTableMemberHeaderViewModel(SerialDecodingTableViewModel table)
            : base(ViewportMemberType.SerialDecodingTable, table.Name, table)
        {
            Table = table;
        }

        public SerialDecodingTableViewModel Table { get; }
    }
}
