/*
 * Shows a modal message whose text is built in code by a multi-binding. A localized format string
 * is joined with either the message text or the first argument by the format converter. The window
 * closes once MessageDismissed turns true, from the OK button or the view model, and recentres on
 * its owner when its size changes.
 */
namespace GarraRio.Wpf.Dialogs
{
    using System;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using ConverterSupport;
    using GarraRio.Wpf.Controls;
    using Velbebex.MVVM.Base;
    using Velbebex.MVVM.WPF.Extensions;
    using Velbebex.Resources;
    using Velbebex.ViewModels.Dialogs;
    using Velbebex.MVVM.Extensions;

    internal sealed partial class MessageView : DismissableDialogWindow
    {
        private readonly IDisposable messageDismissedSubscription;

        private MessageViewModel viewModel;

        public MessageView(MessageViewModel viewModel)
        {
            this.InitializeComponent();

            this.viewModel = viewModel;
            this.DataContext = viewModel;

            MultiBinding multiBinding = null;
            // With no argument, the message text fills a fixed localized plain format. Otherwise
            // the message text serves as the key of the localized format, and Arg1 fills it.
            if (viewModel.Arg1 == null)
            {
                var binding = new Binding("Text") { Source = new LocalizedData("PlainMessageFormat") };
                var messageText = new Binding(ExpressionExtensions.GetPropertyNameFromExpression(() => viewModel.MessageText))
                {
                    Source = viewModel,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };

                multiBinding = new MultiBinding { Bindings = { binding, messageText } };
            }
            else
            {
                var localizedData = new Binding("Text") { Source = new LocalizedData(this.viewModel.MessageText) };
                var textArgument1 = new Binding(ExpressionExtensions.GetPropertyNameFromExpression(() => viewModel.Arg1))
                {
                    Source = viewModel,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };

                multiBinding = new MultiBinding { Bindings = { localizedData, textArgument1 } };
            }

            multiBinding.Converter = new MultiValueFormatConverter();

            this.MessageTxt.SetBinding(TextBlock.TextProperty, multiBinding);

            var expression = this.MessageTxt.GetBindingExpression(TextBlock.TextProperty);

            if (expression != null)
            {
                // Pushes the current source values into the text block straight away.
                expression.UpdateTarget();
            }

            // The returned subscription is kept so that it can be disposed once the message is
            // dismissed.
            this.messageDismissedSubscription = viewModel.AttachMethodUp(() => viewModel.MessageDismissed, this.OnMessageDismissedChanged);
        }

        private void OnMessageDismissedChanged(bool messageDismissed)
        {
            if (!messageDismissed)
            {
                return;
            }

            // Also marks the view model as dismissed on the OK-button path, so both paths leave it
            // in the same state.
            this.viewModel.MessageDismissed = true;
            this.messageDismissedSubscription.Dispose();

            this.Close();
        }

        private void OkButtonOnClick(object sender, RoutedEventArgs e)
        {
            this.OnMessageDismissedChanged(true);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            if (this.Owner == null)
            {
                return;
            }

            // Centres the window on its owner using the new size. For example, owner top 100 and
            // height 600 with a window 200 high gives a top of 100 + (600 - 200) / 2 = 300.
            this.Top = this.Owner.Top + ((this.Owner.ActualHeight - sizeInfo.NewSize.Height) / 2);
            this.Left = this.Owner.Left + ((this.Owner.ActualWidth - sizeInfo.NewSize.Width) / 2);
        }

        protected override void OnDismiss()
        {
            // Closes directly, without setting the view model's dismissed flag.
            this.Close();
        }
    }
}
