/*
 * Two button types are built here. ChoiceElementButton takes its text, selection, enabled state
 * and command from one choice-item view model by binding, and CollectionButton is a SelectedButton
 * with an added CornerRadius dependency property.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using Velbebex.ViewModels.Base;
using System.Windows.Data;
using Velbebex.MVVM.Extensions;
using ConverterSupport;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal sealed class ChoiceElementButton : MultiStateButton
    {
        public ChoiceElementButton(int index)
            : base(index)
        { }

        public ChoiceElementButton()
        { }

        /// <summary>
        /// Each binding names the view model as its Source, so none of them depends on the button's
        /// DataContext. Calling this again replaces the earlier bindings, because SetBinding
        /// overwrites any binding already on a property.
        /// </summary>
        public void InitializeFromViewModel(SynchronizedChoiceItemViewModelBase viewModel)
        {
            Binding bContent = new Binding()
            {
                Source = viewModel,
                Path = new PropertyPath(nameof(viewModel.Name))
            };

            BindingOperations.SetBinding(this, ContentControl.ContentProperty, bContent);


            // The path name is taken from SelectedButton.IsSelected, but it is resolved on the
            // view model, so the view model needs a property with that same name.
            Binding bSelected = new Binding()
            {
                Source = viewModel,
                Path = new PropertyPath(nameof(SelectedButton.IsSelected))
            };

            BindingOperations.SetBinding(this, IsSelectedProperty, bSelected);


            Binding bCommand = new Binding();
            bCommand.Source = viewModel;
            // The path is the property name that the extension returns for the item => item.Select
            // expression. A rename of Select therefore carries over here.
            bCommand.Path = new PropertyPath(((Expression<Func<SynchronizedChoiceItemViewModelBase, object>>)(item => item.Select)).GetPropertyNameFromTypedExpression());

            Binding bEnabled = new Binding()
            {
                Source = viewModel,
                Path = new PropertyPath(nameof(viewModel.IsEnabled))
            };

            BindingOperations.SetBinding(this, UIElement.IsEnabledProperty, bEnabled);


            BindingOperations.SetBinding(this, Button.CommandProperty, bCommand);
        }
    }

    internal sealed class CollectionButton : SelectedButton
    {
        /// <summary>
        /// The registered name comes from the CornerRadius property expression. Its default is a
        /// uniform CornerRadius built from CornerRadii.CornerRadiusNormal.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
            ((Expression<Func<CollectionButton, object>>)(control => control.CornerRadius)).GetPropertyNameFromTypedExpression(),
            typeof(CornerRadius), typeof(CollectionButton), new UIPropertyMetadata(new CornerRadius(CornerRadii.CornerRadiusNormal)));

        public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)this.GetValue(CornerRadiusProperty);
            }
            set
            {
                this.SetValue(CornerRadiusProperty, value);
            }
        }
    }
}
