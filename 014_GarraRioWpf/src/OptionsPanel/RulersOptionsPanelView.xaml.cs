/*
 * Loads the rulers options panel from XAML and gives it a localized Title read through the shared
 * localizer.
 */
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.Resources.Enums;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.OptionsPanel
{
    /// <summary>
    /// Interaction logic for RulersOptionsPanelView.xaml
    /// </summary>
    internal sealed partial class RulersOptionsPanelView : OptionPanelControl
    {
        /// <summary>
        /// This static field is shared by every rulers panel and is resolved once, under the name
        /// "localizer", when the type is initialized.
        /// </summary>
        protected static Localizer PanelLocalizer = VelbebexIoC.Default.Resolve<Localizer>("localizer");

        #region Init & Cleanup
        
        public RulersOptionsPanelView() : base()
        {
            InitializeComponent();

            Title = PanelLocalizer.GetString("OptionsPanelRulersHeader");
        }
        #endregion
    }
}
