/*
 * Row view for one digital trigger entry, wired up whenever its DataContext changes. A new
 * DigitalTriggerEntryItemViewModel has its Index copied into a dependency property, and its
 * WhenDisposing stream, observed on the main scheduler, triggers cleanup on the UI thread.
 * PassFocus and SetDelete let the parent list move focus between rows.
 */
using System;
using System.CodeDom.Compiler;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using ConverterSupport;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Triggers.Properties.DigitalTrigger;

namespace GarraRio.Wpf.Triggers.Properties.DigitalTrigger
{
    /// <summary>
    ///     DigitalTriggerEntryItemView.xaml 的交互逻辑
    /// </summary>
    internal sealed partial class DigitalTriggerEntryItemView : UserControl
    {
        /// <summary>
        /// The property name is read from the Index accessor through an expression, so renaming
        /// Index keeps the registration in step; the parent finds rows by this value.
        /// </summary>
        private static readonly DependencyProperty IndexProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<DigitalTriggerEntryItemView>(x => x.Index),
            typeof(int),
            typeof(DigitalTriggerEntryItemView));

        private DigitalTriggerEntryItemViewModel m_viewModelCopy;

        //获取合理的调度程序
        private readonly Velbebex.MVVM.Interfaces.ISynchronizer m_synchronizer = VelbebexIoC.Default.Resolve<Velbebex.MVVM.Interfaces.ISynchronizer>();

        private readonly CompositeDisposable Subscriptions = new CompositeDisposable();

        public DigitalTriggerEntryItemView()
        {
            InitializeComponent();

            this.DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        ///     当检测到数据集发生变化,触发数据绑定
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A DataContext of any other type, including null, is ignored, so the previous model
            // copy and Index stay in place.
            if (e.NewValue is DigitalTriggerEntryItemViewModel viewModel)
            {
                m_viewModelCopy = viewModel;

                //订阅用于清理 DigitalTriggerEntryItemViewModel 订户的方法，以确保在 UI 线程上完成处置
                Subscriptions.Add(m_viewModelCopy
                    .WhenDisposing
                    .ObserveOn(m_synchronizer.MainScheduler)
                    .Subscribe(x => CleanUp()));

                // Copied once per DataContext change; a later change to the model's Index is not
                // reflected here.
                Index = m_viewModelCopy.Index;
            }
        }

        private void CleanUp()
        {
            // The handler is removed before disposal so no further DataContext change can add a
            // subscription to the disposed composite.
            this.DataContextChanged -= OnDataContextChanged;
            Subscriptions.Dispose();
        }

        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }

        public event PassFocusHandler PassFocus
        {
            // Subscribers to PassFocus are attached directly to the inner control's PointChanged
            // event, not wrapped.
            add { EntryControl.PointChanged += value; }
            remove { EntryControl.PointChanged -= value; }
        }

        public void SetDelete(bool delete)
        {
            EntryControl.FocusAndClear(delete);
        }
    }
}
