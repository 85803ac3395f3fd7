using System.Windows.Controls;

namespace GarraRio.Wpf.Dialogs
{
    /// <summary>
    /// Shows view for validation confirmation sub error list item 
    /// </summary>
    internal sealed partial class ValidationConfirmationSubErrorView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationConfirmationSubErrorView" /> class.
        /// </summary>
        public ValidationConfirmationSubErrorView()
        {
            // The list item has no logic of its own; it is populated entirely through the data
            // context it is bound to.
            InitializeComponent();
        }
    }
}
