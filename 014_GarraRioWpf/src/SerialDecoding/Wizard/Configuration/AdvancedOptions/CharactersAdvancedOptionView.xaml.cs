using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;

// ReSharper disable RedundantNameQualifier

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>
    /// Interaction logic for CharactersAdvancedOptionView.xaml
    /// </summary>
    internal sealed partial class CharactersAdvancedOptionView : AdvancedOptionViewBase
    {
        /// <summary>
        /// Set while the view writes the view model's values into the text box, so the TextChanged
        /// and SelectionChanged handlers that fire during those writes do not echo the same values
        /// back to the view model.
        /// </summary>
        private bool m_SuppressSelectionStartUpdate;

        private readonly ISynchronizer
            r_Synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();
        private readonly CompositeDisposable r_Subscriptions = new CompositeDisposable();

        private CompositeDisposable m_ViewSubscriptions;
        private CharactersAdvancedOptionViewModel m_ViewModel;

        public CharactersAdvancedOptionView()
        {
            InitializeComponent();

            // The view model is only known once DataContext is set, so binding is deferred until
            // DataContextChanged fires rather than done in the constructor.
            this.r_Subscriptions.Add(Observable
                .FromEventPattern<DependencyPropertyChangedEventHandler, DependencyPropertyChangedEventArgs>(
                    eventHandler => this.DataContextChanged += eventHandler,
                    eventHandler => this.DataContextChanged -= eventHandler)
                .Subscribe(eventPattern => this.OnDataContextChanged(eventPattern.EventArgs)));
        }

        private void OnDispose()
        {
            this.r_Subscriptions?.Dispose();
            m_ViewSubscriptions?.Dispose();
        }

        private void OnDataContextChanged(DependencyPropertyChangedEventArgs args)
        {
            // A null or unrelated data context leaves the current view model and bindings in
            // place.
            if (!(args.NewValue is CharactersAdvancedOptionViewModel localOldVar))
            {
                return;
            }

            m_ViewModel = localOldVar;

            // The view model owns this view's lifetime while it is current: disposing it disposes
            // both the DataContext subscription and the current bindings.
            m_ViewModel.ShouldDispose(global::System.Reactive.Disposables.Disposable.Create(() =>
            {
                if (ReferenceEquals(this.m_ViewModel, localOldVar))
                {
                    this.OnDispose();
                }
            }));

            // Bindings from a previous view model are dropped first, so only one view model is
            // ever driven by the text box.
            m_ViewSubscriptions?.Dispose();
            m_ViewSubscriptions = UpdateBinding();
        }

        private CompositeDisposable UpdateBinding()
        {
            // Length is assigned before start here, while the control is first seeded from the
            // view model; the handlers below are not yet attached, so these writes do not flow
            // back.
            this.CharacterInputTextBox.Text = this.m_ViewModel.CharacterInput;
            this.CharacterInputTextBox.SelectionLength = this.m_ViewModel.SelectionLength;
            this.CharacterInputTextBox.SelectionStart = this.m_ViewModel.SelectionStart;

            return new CompositeDisposable()
            {
                Observable.FromEventPattern<TextChangedEventHandler, TextChangedEventArgs>(
                        eventHandler => this.CharacterInputTextBox.TextChanged += eventHandler,
                        eventHandler => this.CharacterInputTextBox.TextChanged -= eventHandler)
                    .Subscribe(eventPattern =>
                    {
                        this.UpdateCharacterInput();
                    }),

                // Wire up events themselves.
                Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(
                        eventHandler => this.CharacterInputTextBox.SelectionChanged +=
                            eventHandler,
                        eventHandler => this.CharacterInputTextBox.SelectionChanged -=
                            eventHandler)
                    .Subscribe(eventPattern =>
                    {
                        this.UpdateCharacterInputSelections();
                    }),

                // Watch for updates on selection from view-model.
                this.m_ViewModel.AttachMethodUp(() => this.m_ViewModel.SelectionStart, SetSelectionStart),
                this.m_ViewModel.AttachMethodUp(() => this.m_ViewModel.SelectionLength, SetSelectionLength),
                this.m_ViewModel.AttachMethodUp(() => this.m_ViewModel.CharacterInput, SetText)
            };
        }

        /// <summary>
        /// Moving the caret to the end on focus loss goes through the view model, which then pushes
        /// the selection back to the control through SetSelectionStart and SetSelectionLength.
        /// </summary>
        private void CharacterInputTextBox_OnPreviewLostKeyboardFocus(
            object sender,
            KeyboardFocusChangedEventArgs e)
        {
            this.r_Synchronizer.InvokeOnMainThread(() =>
            {
                // When we lose focus (we won't refresh or handle selections), we should ensure that we retain selection 
                // to the end of the line, as this is the default behaviour expected by users.
                this.m_ViewModel.SelectionLength = 0;
                // For example, with text "ABC" the caret ends at index 3 with nothing selected.
                this.m_ViewModel.SelectionStart = this.CharacterInputTextBox.Text.Length;
            });

            // The event is still passed on to the base handling, so focus does leave normally.
            this.OnPreviewLostKeyboardFocus(e);
        }

        private void UpdateCharacterInputSelections()
        {
            this.r_Synchronizer.InvokeOnMainThread(() =>
            {
                // Only update view model if we're initiating an update from the user.
                if (this.m_SuppressSelectionStartUpdate)
                {
                    return;
                }

                this.m_ViewModel.SelectionLength = this.CharacterInputTextBox.SelectionLength;
                this.m_ViewModel.SelectionStart = this.CharacterInputTextBox.SelectionStart;
            });
        }

        private void UpdateCharacterInput()
        {
            this.r_Synchronizer.InvokeOnMainThread(() =>
            {
                // Only update view model if we're initiating an update from the user.
                if (this.m_SuppressSelectionStartUpdate)
                {
                    return;
                }

                this.m_ViewModel.CharacterInput = this.CharacterInputTextBox.Text;
            });
        }

        private void SetSelectionLength(int length)
        {
            // Each callback supplies only one changed value; the other is read from the view
            // model, so the control always gets a consistent pair.
            this.UpdateCharacterInputSelection(this.m_ViewModel.SelectionStart, length);
        }

        private void SetSelectionStart(int start)
        {
            this.UpdateCharacterInputSelection(start, this.m_ViewModel.SelectionLength);
        }

        private void UpdateCharacterInputSelection(int newStart, int newLength)
        {
            // We need not bother with property updates, because we're accessing the underlying
            // control that propagates up to the model.
            // Doing it this way negates the need for a complicated event setup.
            void UpdateSelection()
            {
                // Only update the control if the selection has changed.
                if ((this.CharacterInputTextBox.SelectionStart == newStart) &&
                    (this.CharacterInputTextBox.SelectionLength == newLength))
                {
                    return;
                }

                this.CharacterInputTextBox.SelectionStart = newStart;
                // Setting CaretIndex after SelectionStart and before SelectionLength keeps the
                // caret at the start of the new selection.
                this.CharacterInputTextBox.CaretIndex = newStart;
                this.CharacterInputTextBox.SelectionLength = newLength;
            }

            DoLockedSelectionUpdate(() => true, UpdateSelection);
        }

        private void SetText(string text)
        {
            // We need not bother with property updates, because we're accessing the underlying
            // control that propagates up to the model.
            // Doing it this way negates the need for a complicated event setup.
            void UpdateText()
            {
                // Only update the control if the text has changed.
                if (this.CharacterInputTextBox.Text == text)
                {
                    return;
                }

                this.CharacterInputTextBox.Text = text;
            }

            DoLockedSelectionUpdate(() => true, UpdateText);
        }

        private void DoLockedSelectionUpdate(Func<bool> condition, Action update)
        {
            this.r_Synchronizer.InvokeOnMainThread(() =>
            {
                if (!condition())
                {
                    return;
                }

                try
                {
                    // The finally block resets the flag even if the update throws, so user edits
                    // are not silently ignored afterwards.
                    this.m_SuppressSelectionStartUpdate = true;
                    update();
                }
                finally
                {
                    this.m_SuppressSelectionStartUpdate = false;
                }
            });
        }
    }
}
