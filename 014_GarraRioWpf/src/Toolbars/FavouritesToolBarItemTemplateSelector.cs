/*
 * Chooses which DataTemplate renders each favourites toolbar item by matching the item's runtime
 * view model type against a fixed list. Each template sits in its own settable property, and
 * SelectTemplate returns the one paired with the matched type. Adding a toolbar view model means
 * adding both a property and a switch arm, because a type with no arm makes selection throw.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ConverterSupport;
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace GarraRio.Wpf.Toolbars
{
        internal sealed class FavouritesToolBarItemTemplateSelector : DataTemplateSelector
        {
                /// <summary>
                /// Each template property is a plain auto-property with no default value. One left
                /// unassigned makes SelectTemplate return null for its view model type.
                /// </summary>
                public DataTemplate AboutTemplate { get; set; }
                public DataTemplate SendFeedbackTemplate { get; set; }
                public DataTemplate SettingsTemplate { get; set; }
                public DataTemplate GuidedTestsTemplate { get; set; }
                public DataTemplate OpenDialogTemplate { get; set; }
                public DataTemplate PrintTemplate { get; set; }
                public DataTemplate CopyAsTextTemplate { get; set; }
                public DataTemplate CopyAsImageTemplate { get; set; }
                public DataTemplate ConnectDeviceTemplate { get; set; }
                public DataTemplate NotesTemplate { get; set; }
                public DataTemplate ConnectDetectTemplate { get; set; }
                public DataTemplate HelpTemplate { get; set; }
                public DataTemplate WaveformLibraryTemplate { get; set; }
                public DataTemplate AutoSetupTemplate { get; set; }
                public DataTemplate MathChannelsTemplate { get; set; }
                public DataTemplate MeasurementsTemplate { get; set; }
                public DataTemplate ReferenceWaveformTemplate { get; set; }
                /// <summary>
                /// Returned for ResetConfigurationToolbarViewModel, despite the shorter name.
                /// </summary>
                public DataTemplate ResetConfigTemplate { get; set; }
                public DataTemplate MasksTemplate { get; set; }
                public DataTemplate SerialDecodingTemplate { get; set; }
                public DataTemplate UnmappedTemplate { get; set; }
                public DataTemplate ViewportsTemplate { get; set; }
                public DataTemplate InstrumentsTemplate { get; set; }
                public DataTemplate RulersTemplate { get; set; }
                public DataTemplate VehicleDetailsTemplate { get; set; }
                /// <summary>
                /// Returned for SaveDialogToolbarViewModel, not for a type named after a save
                /// process.
                /// </summary>
                public DataTemplate SaveProcessTemplate { get; set; }
                public DataTemplate ChannelLabelsTemplate { get; set; }
                public DataTemplate FullscreenModeTemplate { get; set; }
                public DataTemplate ActionsTemplate { get; set; }
                public DataTemplate DeepMeasureTemplate { get; set; }
                public DataTemplate WaveformManagerTemplate { get; set; }
                public DataTemplate SetupByChannelLabelTemplate { get; set; }
                public DataTemplate SetupWizardTemplate { get; set; }


                /// <summary>
                /// The container argument is ignored and only the item's type decides the result.
                /// Items of the same view model type therefore get the same template wherever they
                /// appear, as long as the properties stay unchanged.
                /// </summary>
                public override DataTemplate SelectTemplate(object item, DependencyObject container)
                {
                        // Arms are tested from top to bottom and the first type pattern that
                        // matches wins. A view model that derives from a listed type would take
                        // the template of the earliest arm it matches. A null item matches no type
                        // pattern, so it reaches the discard arm like any unlisted type. That arm
                        // throws ArgumentOutOfRangeException with a message fetched from
                        // StringVault.
                        return item switch
                        {
                                AboutToolbarViewModel => AboutTemplate,
                                SendFeedbackToolbarViewModel => SendFeedbackTemplate,
                                SettingsToolbarViewModel => SettingsTemplate,
                                GuidedTestsToolbarViewModel => GuidedTestsTemplate,
                                OpenDialogToolbarViewModel => OpenDialogTemplate,
                                PrintToolbarViewModel => PrintTemplate,
                                CopyAsTextToolbarViewModel => CopyAsTextTemplate,
                                CopyAsImageToolbarViewModel => CopyAsImageTemplate,
                                ConnectDeviceToolbarViewModel => ConnectDeviceTemplate,
                                NotesToolbarViewModel => NotesTemplate,
                                ConnectDetectToolbarViewModel => ConnectDetectTemplate,
                                HelpToolbarViewModel => HelpTemplate,
                                WaveformLibraryToolbarViewModel => WaveformLibraryTemplate,
                                AutoSetupToolbarViewModel => AutoSetupTemplate,
                                MathChannelsToolbarViewModel => MathChannelsTemplate,
                                MeasurementsToolbarViewModel => MeasurementsTemplate,
                                ReferenceWaveformToolbarViewModel => ReferenceWaveformTemplate,
                                ResetConfigurationToolbarViewModel => ResetConfigTemplate,
                                MasksToolbarViewModel => MasksTemplate,
                                SerialDecodingToolbarViewModel => SerialDecodingTemplate,
                                ViewportsToolbarViewModel => ViewportsTemplate,
                                InstrumentsToolbarViewModel => InstrumentsTemplate,
                                RulersToolbarViewModel => RulersTemplate,
                                VehicleDetailsToolbarViewModel => VehicleDetailsTemplate,
                                SaveDialogToolbarViewModel => SaveProcessTemplate,
                                ChannelLabelsToolbarViewModel => ChannelLabelsTemplate,
                                FullscreenModeToolbarViewModel => FullscreenModeTemplate,
                                ActionsToolbarViewModel => ActionsTemplate,
                                DeepMeasureToolbarViewModel => DeepMeasureTemplate,
                                WaveformManagerToolbarViewModel => WaveformManagerTemplate,
                                SetupByChannelLabelToolbarViewModel => SetupByChannelLabelTemplate,
                                SetupWizardToolbarViewModel => SetupWizardTemplate,
                                _ => throw new ArgumentOutOfRangeException(StringVault.GetString(19447))
                        };
                }
        }
}
