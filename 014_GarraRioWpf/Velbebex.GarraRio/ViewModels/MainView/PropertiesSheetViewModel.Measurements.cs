/*
 * Keeps four entries of the properties sheet in step with their areas: masks, maths channels, deep
 * measure and reference waveforms. Each entry is built once, holding the command that presses its
 * tool's button in the tools panel. ShowWhile then adds the entry to its group while a condition
 * holds and removes it when the condition fails. The condition is read once straight away and
 * again after every event on the area's change stream, so the group follows the masks collection,
 * the maths channels, deep measure's Enabled flag and the reference list. The subscriptions last
 * as long as this view model, through ShouldDispose.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.DeepMeasure;
using Velbebex.ViewModels.Masks;
using Velbebex.ViewModels.MathsChannels;
using Velbebex.ViewModels.Measurements;
using Velbebex.ViewModels.MoreTools;
using Velbebex.ViewModels.MoreTools.ToolsPanel;
using Velbebex.ViewModels.ReferenceWaveforms;
using Velbebex.ViewModels.Toolbars;
using Velbebex.ViewModels.ViewModels.MainView.Properties;

namespace Velbebex.ViewModels.ViewModels.MainView
{
    /// <summary>
    /// The measurement entries in the sheet: the masks (each mask's lozenge), the maths channels, deep measure and the
    /// reference waveforms, each while its area has one to show; clicking an entry shows the area's panel, as its tool does.
    /// </summary>
    public sealed partial class PropertiesSheetViewModel
    {
        private void ShowAreaGroups(ToolsPanelViewModel toolsPanel)
        {
            // Single throws unless the panel's Tools holds exactly one tool of the type, so each
            // of these four tool panel view models must appear there once; the command is read
            // now, when the entry is built.
            ICommand Press<TTool>() where TTool : MoreToolsViewModelBase => toolsPanel.Tools.OfType<TTool>().Single().PressButton;
            var masks = VelbebexIoC.Default.Resolve<MasksViewModel>();
            var maths = VelbebexIoC.Default.Resolve<MathsChannelsViewModel>();
            var references = VelbebexIoC.Default.Resolve<ReferenceWaveformAddSectionViewModel>();
            // The masks entry is re-checked on every add, remove, move, replace or reset of the
            // masks collection, and is shown while it holds at least one mask.
            ShowWhile(MasksGroupProperties, new MaskGroupViewModel(masks.Masks, Press<MasksToolsPanelViewModel>()), () => masks.Masks.Count > 0,
                Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(h => masks.Masks.CollectionChanged += h, h => masks.Masks.CollectionChanged -= h));
            // Only a channel whose Active equals true counts, whether it comes from the library or
            // from the channel list; one such channel is enough to show the entry.
            ShowWhile(MathsChannelProperties, new MathsChannelGroupViewModel(Press<MathChannelsToolsPanelViewModel>()),
                () => maths.Library.Concat(maths.Channels).Any(channel => channel.Active == true), Observable.FromEventPattern(h => maths.Changed += h, h => maths.Changed -= h));
            var deepMeasure = VelbebexIoC.Default.Resolve<DeepMeasureViewModel>();
            // Only changes to Enabled are passed on, so other property changes of deep measure
            // never re-check the entry.
            ShowWhile(DeepMeasureProperties, new DeepMeasureGroupViewModel(Press<DeepMeasureToolsPanelViewModel>()), () => deepMeasure.Enabled,
                Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(h => deepMeasure.PropertyChanged += h, h => deepMeasure.PropertyChanged -= h)
                    .Where(change => change.EventArgs.PropertyName == nameof(DeepMeasureViewModel.Enabled)));
            ShowWhile(ReferenceWaveformProperties, new ReferenceWaveformGroupViewModel(Press<ReferenceWaveformsToolsPanelViewModel>()),
                () => references.References.Count > 0, Observable.FromEventPattern(h => references.Changed += h, h => references.Changed -= h));
        }

        /// <summary>Puts <paramref name="entry"/> in <paramref name="group"/> while <paramref name="shown"/>, checked at each change.</summary>
        private void ShowWhile(PropertiesGroupViewModel group, PanelGroupViewModelBase entry, Func<bool> shown, IObservable<object> changes)
        {
            void Update()
            {
                // Remove does nothing when the entry is absent, and the Contains check keeps it
                // from being added twice; an entry shown again goes to the end of the group.
                if (!shown())
                    group.Items.Remove(entry);
                else if (!group.Items.Contains(entry))
                    group.Items.Add(entry);
            }

            // Running once before subscribing shows the entry at once if its area already has
            // content, without waiting for a first change.
            Update();
            ShouldDispose(changes.Subscribe(change => Update()));
        }
    }
}
