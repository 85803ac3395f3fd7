/*
 * Defines an image button that repeats a command while the mouse is held, by wrapping the bound
 * command in a repeat-input service. Setting RepeatCommand drives the setup. The change callback
 * detaches from the previous command and disposes its service. It then builds a new service, seeds
 * CommandCanExecute and subscribes to CanExecuteChanged so that the flag keeps up with the
 * command. Mouse down starts the service and mouse up stops it. On unload the handler detaches
 * itself and, when a DataContext is present, drops the command subscription and disposes the
 * service.
 */
using System.Windows;
using System.Windows.Input;
using ConverterSupport;
using Velbebex.MVVM.Extensions;
using Velbebex.Services.Definitions;
using Velbebex.Services.RepeatInput;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal sealed partial class ZoomButton : ImageButton
    {
        #region Dependency Properties.
        /// <summary>
        /// Only this property has a change callback. Assigning RepeatService directly builds
        /// nothing and hooks no command.
        /// </summary>
        public static readonly DependencyProperty RepeatCommandProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<ZoomButton>(button => button.RepeatCommand),
            typeof(ICommand),
            typeof(ZoomButton),
            new PropertyMetadata(null, OnRepeatCommandOrServiceChanged));

        public static readonly DependencyProperty RepeatServiceProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<ZoomButton>(button => button.RepeatService),
            typeof(RepeatInputService),
            typeof(ZoomButton));
        
        /// <summary>
        /// Mirrors the result of the command's CanExecute(null). It stays false until a command is
        /// set.
        /// </summary>
        public static readonly DependencyProperty CommandCanExecuteProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<ZoomButton>(button => button.CommandCanExecute),
            typeof(bool),
            typeof(ZoomButton),
            new PropertyMetadata(false));
        #endregion // Dependency Properties.
        
        
        #region Static Methods.
        /// <summary>
        /// If obj is not a ZoomButton, the cleanup is skipped and the method returns before setup,
        /// so neither step acts.
        /// </summary>
        private static void OnRepeatCommandOrServiceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is ZoomButton service)
            {
                // Unsubscribes from the previous RepeatCommand and disposes the old service before
                // a new one is built. The property already holds the new value, so the old
                // command is taken from the change arguments.
                if (e.OldValue is ICommand oldCommand)
                {
                    oldCommand.CanExecuteChanged -= service.OnRepeatCommandCanExecuteChanged;
                    // The old service is disposed before OnRepeatServiceSet replaces
                    // RepeatService, so the service tied to the old command is released rather
                    // than left running.
                    service.RepeatService?.Dispose();
                }
            }

            if (!(obj is ZoomButton zoomButton))
            {
                return;
            }

            // This runs even when the old value was null, so the first command assigned also gets
            // a service.
            zoomButton.OnRepeatServiceSet();
        }
        #endregion // Static Methods.
        
        
        #region Properties.
        public ICommand RepeatCommand
        {
            get => (ICommand) GetValue(RepeatCommandProperty);
            set => SetValue(RepeatCommandProperty, value);
        }
        
        public RepeatInputService RepeatService
        {
            get => (RepeatInputService) GetValue(RepeatServiceProperty);
            set => SetValue(RepeatServiceProperty, value);
        }
        
        public bool CommandCanExecute
        {
            get => (bool) GetValue(CommandCanExecuteProperty);
            set => SetValue(CommandCanExecuteProperty, value);
        }
        #endregion // Properties.


        #region Constructor.
        public ZoomButton()
        {
            ImageMargin = new Thickness(Dimensions.Three);
            ImageHeight = Dimensions.Nine;
            CornerRadius = new CornerRadius(CornerRadii.CornerRadiusCircle);
            SnapsToDevicePixels = true;
            // The handler is hooked once here and removes itself, so a later reload will not run
            // the cleanup again.
            Unloaded += OnUnloaded;
        }
        #endregion Constructor.


        #region Event Handlers.
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= OnUnloaded;
            // With no DataContext, the subscription and the service are left as they are.
            if (DataContext == null)
            {
                return;
            }
            Dispose();
        }
        #endregion // Event Handlers.
        
        
        #region Methods.
        private void Dispose()
        {
            // This returns early with no command. OnRepeatServiceSet keeps RepeatService null
            // whenever the command is null, so in that case there is usually nothing to dispose.
            if (RepeatCommand == null)
            {
                return;
            }

            RepeatCommand.CanExecuteChanged -= OnRepeatCommandCanExecuteChanged;

            RepeatInputService service = RepeatService;
            service?.Dispose();
        }
        
        private void OnRepeatServiceSet()
        {
            if (RepeatCommand == null)
            {
                // Clearing the service when the command becomes null means later mouse presses
                // start and stop nothing.
                RepeatService = null;
                return;
            }

            // The flag is seeded from CanExecute before subscribing, so it is correct even if the
            // command never raises CanExecuteChanged.
            RepeatService = new RepeatInputService(RepeatCommand);
            CommandCanExecute = RepeatCommand.CanExecute(null);
            RepeatCommand.CanExecuteChanged += OnRepeatCommandCanExecuteChanged;
        }

        private void OnRepeatCommandCanExecuteChanged(object sender, System.EventArgs e)
        {
            // This falls back to false if the command has been cleared by the time the event
            // arrives.
            CommandCanExecute = RepeatCommand?.CanExecute(null) ?? false;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Base handling runs first and then the repeat starts. With no service, a press does
            // only the normal button work.
            base.OnMouseDown(e);
            RepeatInputService service = RepeatService;
            service?.Start();
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // Stopping on mouse up ends the repeat begun in OnMouseDown, and the null check makes
            // it a no-op when no command is set.
            base.OnMouseUp(e);
            RepeatInputService service = RepeatService;
            service?.Stop();
        }
        #endregion // Methods.
    }
}
