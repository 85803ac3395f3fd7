using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ConverterSupport;
using Velbebex.MVVM.IoC;
using Velbebex.Services.RepeatInput;
using Velbebex.Services.Themes;
using System.Windows.Media.Imaging;

namespace GarraRio.Wpf.Controls
{
    /// <summary>
    /// A value with an up and a down button (its template comes from the theme): each button runs
    /// its command and repeats it while held, the mouse wheel runs one or the other, and each
    /// button is enabled while its command can run.
    /// </summary>
    internal sealed class UpDownGroup : ContentControl
    {
        public static readonly DependencyProperty UpCommandProperty = DependencyProperty.Register(
            nameof(UpCommand), typeof(ICommand), typeof(UpDownGroup), new PropertyMetadata(null, OnCommandChanged));

        public static readonly DependencyProperty DownCommandProperty = DependencyProperty.Register(
            nameof(DownCommand), typeof(ICommand), typeof(UpDownGroup), new PropertyMetadata(null, OnCommandChanged));

        public static readonly DependencyProperty UpCommandCanExecuteProperty = DependencyProperty.Register(
            nameof(UpCommandCanExecute), typeof(bool), typeof(UpDownGroup), new PropertyMetadata(true));

        public static readonly DependencyProperty DownCommandCanExecuteProperty = DependencyProperty.Register(
            nameof(DownCommandCanExecute), typeof(bool), typeof(UpDownGroup), new PropertyMetadata(true));

        public static readonly DependencyProperty UpRepeatServiceProperty = DependencyProperty.Register(
            nameof(UpRepeatService), typeof(RepeatInputService), typeof(UpDownGroup));

        public static readonly DependencyProperty DownRepeatServiceProperty = DependencyProperty.Register(
            nameof(DownRepeatService), typeof(RepeatInputService), typeof(UpDownGroup));

        private ICommand _upCommand;
        private ICommand _downCommand;

        public ICommand UpCommand
        {
            get => (ICommand)GetValue(UpCommandProperty);
            set => SetValue(UpCommandProperty, value);
        }

        public ICommand DownCommand
        {
            get => (ICommand)GetValue(DownCommandProperty);
            set => SetValue(DownCommandProperty, value);
        }

        public bool UpCommandCanExecute
        {
            get => (bool)GetValue(UpCommandCanExecuteProperty);
            set => SetValue(UpCommandCanExecuteProperty, value);
        }

        public bool DownCommandCanExecute
        {
            get => (bool)GetValue(DownCommandCanExecuteProperty);
            set => SetValue(DownCommandCanExecuteProperty, value);
        }

        /// <summary>
        /// Repeats the up command while its button is held (the template's button starts and stops it).
        /// </summary>
        public RepeatInputService UpRepeatService
        {
            get => (RepeatInputService)GetValue(UpRepeatServiceProperty);
            private set => SetValue(UpRepeatServiceProperty, value);
        }

        public RepeatInputService DownRepeatService
        {
            get => (RepeatInputService)GetValue(DownRepeatServiceProperty);
            private set => SetValue(DownRepeatServiceProperty, value);
        }

        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((UpDownGroup)d).HookCommands();

        /// <summary>
        /// Follows the commands bound now: their repeat services and whether each can run.
        /// </summary>
        private void HookCommands()
        {
            if (_upCommand != null)
            {
                _upCommand.CanExecuteChanged -= OnUpCanExecuteChanged;
            }

            if (_downCommand != null)
            {
                _downCommand.CanExecuteChanged -= OnDownCanExecuteChanged;
            }

            UpRepeatService?.Dispose();
            DownRepeatService?.Dispose();
            _upCommand = UpCommand;
            _downCommand = DownCommand;
            UpRepeatService = _upCommand == null ? null : new RepeatInputService(_upCommand);
            DownRepeatService = _downCommand == null ? null : new RepeatInputService(_downCommand);
            if (_upCommand != null)
            {
                _upCommand.CanExecuteChanged += OnUpCanExecuteChanged;
            }

            if (_downCommand != null)
            {
                _downCommand.CanExecuteChanged += OnDownCanExecuteChanged;
            }

            OnUpCanExecuteChanged(this, EventArgs.Empty);
            OnDownCanExecuteChanged(this, EventArgs.Empty);
        }

        private void OnUpCanExecuteChanged(object sender, EventArgs e) => UpCommandCanExecute = _upCommand?.CanExecute(null) ?? false;

        private void OnDownCanExecuteChanged(object sender, EventArgs e) => DownCommandCanExecute = _downCommand?.CanExecute(null) ?? false;

        /// <summary>
        /// A wheel turn away from the user runs the up command once, towards the user the down command.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            ICommand command = e.Delta > 0 ? UpCommand : DownCommand;
            if (command?.CanExecute(null) == true)
            {
                command.Execute(null);
            }

            e.Handled = true;
        }
    }

    /// <summary>
    /// The arrow image of an up or down button.
    /// </summary>
    internal sealed class UpDownImage : ThemedImageBase
    {
        private static readonly ThemedBitmapIconProvider ImageCache =
            VelbebexIoC.Default.Resolve<ThemedBitmapIconProvider>("ThemedIconService");

        public UpDownImage() : base(action => ImageCache.CacheChanged += action, action => ImageCache.CacheChanged -= action)
        {
        }

        protected override BitmapSource GetImage(string iconResourceId, ThemedIconState state) => ImageCache.GetImage(iconResourceId, state, null);
    }
}
