using System.CodeDom.Compiler;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using Velbebex.ViewModels.Dialogs;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.WPF.Extensions;
using Velbebex.MVVM.WPF.Converters;
using System;
using ConverterSupport;

namespace GarraRio.Wpf.Dialogs
{
    partial class DeviceItemView : IComponentConnector
    {
        #region Fields
        DeviceItemViewModel _viewModel;
        #endregion Fields

        #region ctors
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceItemView" /> class.
        /// </summary>
        public DeviceItemView()
        {
            InitializeComponent();
        }
        #endregion ctors

        #region Handlers
        /// <summary>
        /// Called when the DataContext property changes. Binds the device state label to the new view model.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Null when the new DataContext is not a DeviceItemViewModel; the binding below is
            // still rebuilt each time DataContext changes.
            this._viewModel = e.NewValue as DeviceItemViewModel;
            // The MultiBinding combines the localized format text with the state text and passes
            // both to LocalizedFormatConverter; the state path is taken from the DeviceState
            // property name, so renaming that property keeps the binding in step.
            this.DeviceStateLabel.SetBinding(TextBlock.TextProperty,
                new MultiBinding
                {
                    Bindings = {
                    new Binding("Format") {Source = new LocalizedData("")},
                    new Binding(ExpressionExtensions.GetPropertyNameFromExpression((Expression<Func<object>>) (() => this._viewModel.DeviceState))) {
                        Converter = new DeviceStateTextConverter()}
                                  },
                    Converter = new LocalizedFormatConverter()
                });
        }

        /// <summary>
        /// Opens the device double-clicked, as the open button does.
        /// </summary>
        void OnMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this._viewModel?.OpenDevice.Execute(null);
        }
        #endregion Handlers
    }
}
