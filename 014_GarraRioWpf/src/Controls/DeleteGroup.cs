/*
 * Rebinds touch handling on each template application by disposing the prior behavior, finding the
 * DeleteButton part and subscribing a new behavior, which is also disposed on unload.
 */
using System.Windows.Controls;

using ConverterSupport;

namespace GarraRio.Wpf.Controls {

    sealed partial class DeleteGroup : ContentControl {

        const string DeleteButtonName = "DeleteButton";

        TouchCommandBehavior _inputElementBinder;

        public override void OnApplyTemplate() {
            _inputElementBinder?.Dispose();
            var deleteButton = VisualTreeSearch.FindDescendantByName<Button>(this, DeleteButtonName);
            Unloaded += (s, e) => _inputElementBinder?.Dispose();
            // The lambdas read the command and parameter at call time, so later rebinding is
            // picked up.
            _inputElementBinder = new TouchCommandBehavior(deleteButton, () => DeleteCommand, () => DeleteCommandParameter);
            _inputElementBinder.SubscribeHandlers();
        }
    }
}
