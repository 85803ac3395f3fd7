namespace GarraRio.Wpf.Viewports.Grid
{
    using System;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using ConverterSupport;
    using Velbebex.Common.Types.Drawing;
    using Velbebex.Common.Types.Events;
    using Velbebex.Common.Types.Views;
    using Velbebex.Interop.Windows.Helpers;
    using Velbebex.MVVM.Base;
    using Velbebex.MVVM.Extensions;
    using Velbebex.MVVM.Interfaces;
    using Velbebex.MVVM.IoC;
    using Velbebex.Services.EventPublishers;
    using Velbebex.ViewModels.Viewports;
    using Velbebex.ViewModels.Viewports.GraphMember;
    using Velbebex.ViewModels.Viewports.MainViewportGrid;
    using Velbebex.ViewModels.Viewports.UtilityViewports.Awg;
    using Velbebex.ViewModels.Viewports.UtilityViewports.ChannelLabels;
    using Velbebex.ViewModels.Viewports.UtilityViewports.ConnectDetect;
    using Velbebex.ViewModels.Viewports.UtilityViewports.InteractiveTest;
    using Velbebex.ViewModels.Viewports.UtilityViewports.Masks;
    using Velbebex.ViewModels.Viewports.UtilityViewports.Measurements;
    using Velbebex.ViewModels.Viewports.UtilityViewports.Notes;
    using Velbebex.ViewModels.Viewports.UtilityViewports.SerialDecoding;
    using Velbebex.ViewModels.Viewports.UtilityViewports.WaveformNavigator;
    using Point = Velbebex.Common.Types.Drawing.Point;
    using Size = Velbebex.Common.Types.Drawing.Size;

    /// <summary>
    /// Interaction logic for ViewportView.xaml.
    /// </summary>
    internal sealed partial class ViewportView : UserControl
    {
        private static readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();
        private static readonly ViewportRequestRegister viewportRequestRegister = VelbebexIoC.Default.Resolve<ViewportRequestRegister>();
        private static readonly DockRequestRegister dockRequestRegister = VelbebexIoC.Default.Resolve<DockRequestRegister>();
        private readonly IEventPublisher eventPublisher = VelbebexIoC.Default.Resolve<IEventPublisher>();
        private readonly CompositeDisposable compositeDisposable = new CompositeDisposable();
        private ViewportViewModel viewModel;

        /// <summary>
        /// This is a read-only dependency property. Only this class can set it through the key, and
        /// it starts as Size.Empty until a view model is attached.
        /// </summary>
        public static readonly DependencyPropertyKey SpanPropertyKey = DependencyProperty.RegisterReadOnly(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportView>(view => view.Span),
            typeof(Size),
            typeof(ViewportView),
            new PropertyMetadata(Size.Empty));

        /// <summary>
        /// This is also read-only, and it starts as Point.Empty until a view model is attached.
        /// </summary>
        public static readonly DependencyPropertyKey LocationPropertyKey = DependencyProperty.RegisterReadOnly(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportView>(view => view.Location),
            typeof(Point),
            typeof(ViewportView),
            new PropertyMetadata(Point.Empty));

        public ViewportView()
        {
            this.InitializeComponent();

            // All view model wiring happens here, not in the constructor, because the DataContext
            // is assigned after construction.
            this.DataContextChanged += this.OnDataContextChanged;
        }

        /// <summary>
        /// Reacts to a new DataContext being assigned to this view.
        /// </summary>
        /// <param name="sender">The Sender of this property change.</param>
        /// <param name="e">The new value of the DataContext, in this case it must be a <see cref="ViewportViewModel"/>.</param>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This releases the subscriptions in compositeDisposable, unhooks CollectionChanged and
            // the overlay handlers, and empties the panels of the previous view model.
            this.DetachViewModel(); // No matter what this is a good place to clean up.

            this.viewModel = e.NewValue as ViewportViewModel;
            this.AttachEvents();
            this.AttachViewModel();
        }

        /// <summary>
        /// Attaches the view model streams. Assigns to local variable and reacts to view model changes.
        /// </summary>
        private void AttachViewModel()
        {
            if (this.viewModel == null)
            {
                return;
            }

            // The handler is subscribed before the existing headers are copied with ToArray. A
            // header added between the two steps could be added twice.
            this.viewModel.MemberHeaders.CollectionChanged += this.OnMemberHeadersCollectionChanged;
            foreach (var header in this.viewModel.MemberHeaders.ToArray())
            {
                this.AddHeader(header);
            }

            // Location and Span are seeded from their current values. This means the properties
            // are correct before the first update arrives.
            this.SetValue(LocationPropertyKey, this.viewModel.Location);

            // The span and location are pushed into the read-only properties whenever the view
            // model changes them. The returned disposables are kept so OnDetached can end these
            // subscriptions.
            this.compositeDisposable.Add(this.viewModel.AttachMethodUp(() => this.viewModel.Span, this.OnSpanUpdated));
            this.compositeDisposable.Add(this.viewModel.AttachMethodUp(() => this.viewModel.Location, this.OnLocationUpdated));

            this.SetValue(SpanPropertyKey, this.viewModel.Span);
        }

        /// <summary>
        /// Gets the span of this viewport, updates as soon as <see cref="OnSpanUpdated"/> is fired.
        /// </summary>
        public Size Span => (Size)this.GetValue(SpanPropertyKey.DependencyProperty);

        /// <summary>
        /// Gets the location of this viewport, updates as soon as <see cref="OnLocationUpdated"/> is fired.
        /// </summary>
        public Point Location => (Point)this.GetValue(LocationPropertyKey.DependencyProperty);

        /// <summary>
        /// Detaches the view model streams.
        /// </summary>
        private void DetachViewModel()
        {
            this.compositeDisposable.Clear();
            if (this.viewModel == null)
            {
                return;
            }

            this.viewModel.MemberHeaders.CollectionChanged -= this.OnMemberHeadersCollectionChanged;
            this.Overlay.DockRequested -= this.OnDockRequested;
            this.Overlay.Hovered -= this.OnHovered;
            this.HeadersPanel.Children.Clear();
            this.BodiesPanel.Children.Clear();
        }

        /// <summary>
        /// React to any changes to the collection that represents the headers of this viewport.
        /// </summary>
        /// <param name="sender">The collection where the event was raised from.</param>
        /// <param name="e">The arguments that score the change.</param>
        private void OnMemberHeadersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // CollectionChanged may arrive on any thread, and the panels may only be touched on
            // the UI thread, so all panel changes are marshalled through the synchronizer.
            synchronizer.InvokeOnMainThread(() =>
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (var header in e.NewItems.OfType<MemberHeaderViewModel>())
                        {
                            this.AddHeader(header);
                        }

                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (var header in e.OldItems.OfType<MemberHeaderViewModel>())
                        {
                            this.RemoveHeader(header);
                        }

                        break;

                    // A plain ObservableCollection Clear raises Reset with OldItems null, so both
                    // panels are emptied instead.
                    case NotifyCollectionChangedAction.Reset:
                        this.HeadersPanel.Children.Clear();
                        this.BodiesPanel.Children.Clear();
                        break;

                    // Replace and Move leave the panels unchanged.
                    case NotifyCollectionChangedAction.Replace:
                    case NotifyCollectionChangedAction.Move:
                        return;
                }
            });
        }

        /// <summary>
        /// Adds the passed <see cref="MemberHeaderViewModel"/> to the visual tree.
        /// </summary>
        /// <param name="header">The member header that needs to be added to the control.</param>
        private void AddHeader(MemberHeaderViewModel header)
        {
            HeaderElement boundHeader = null;

            // A pending viewport or dock request for the same member reuses its existing header
            // element instead of building a new one, and Complete clears that request. The
            // viewport register is checked before the dock register, so if both hold a request for
            // this member, only the viewport one is consumed.
            if (viewportRequestRegister?.Request != null && viewportRequestRegister.Request.MemberId.Equals(header.MemberId))
            {
                boundHeader = viewportRequestRegister.Request;
                viewportRequestRegister.Complete();
            }
            else if (dockRequestRegister?.Request != null && dockRequestRegister.Request.MemberId.Equals(header.MemberId))
            {
                boundHeader = dockRequestRegister.Request;
                dockRequestRegister.Complete();
            }
            else
            {
                switch (header)
                {
                    case GraphMemberHeaderViewModel graphMemberHeaderViewModel:
                        boundHeader = new GraphMemberHeaderView(graphMemberHeaderViewModel);
                        break;
                    case ThumbnailViewerMemberHeaderViewModel thumbnailViewerMemberHeaderViewModel:
                        boundHeader = new ThumbnailViewerMemberHeaderView(thumbnailViewerMemberHeaderViewModel);
                        break;
                    case NotesMemberHeaderViewModel notesMemberHeaderViewModel:
                        boundHeader = new NotesMemberHeaderView(notesMemberHeaderViewModel);
                        break;
                    case ConnectDetectMemberHeaderViewModel connectDetectMemberHeaderViewModel:
                        boundHeader = new ConnectDetectMemberHeaderView(connectDetectMemberHeaderViewModel);
                        break;
                    case MeasurementsMemberHeaderViewModel measurementsMemberHeaderViewModel:
                        boundHeader = new MeasurementsMemberHeaderView(measurementsMemberHeaderViewModel);
                        break;
                    case MainViewportGridHeaderViewModel mainViewportGridHeaderViewModel:
                        boundHeader = new GenericMemberHeaderView(mainViewportGridHeaderViewModel);
                        break;
                    case ChannelLabelsMemberHeaderViewModel channelLabelsMemberHeaderViewModel:
                        boundHeader = new ChannelLabelsMemberHeaderView(channelLabelsMemberHeaderViewModel);
                        break;
                    case SerialDecodingTableMemberHeaderViewModel serialDecodingTableMemberHeaderViewModel:
                        boundHeader = new SerialDecodingTableMemberHeaderView(serialDecodingTableMemberHeaderViewModel);
                        break;
                    case AwgMemberHeaderViewModel awgMemberHeaderViewModel:
                        boundHeader = new AwgMemberHeaderView(awgMemberHeaderViewModel);
                        break;
                    case MasksMemberHeaderViewModel masksMemberHeaderViewModel:
                        boundHeader = new MasksMemberHeaderView(masksMemberHeaderViewModel);
                        break;
                    case InteractiveTestMemberHeaderViewModel interactiveTestMemberHeaderViewModel:
                        boundHeader = new InteractiveTestMemberHeaderView(interactiveTestMemberHeaderViewModel);
                        break;
                    // Header view models not listed here produce no element, so the member is
                    // silently not shown.
                    default:
                        break;
                }
            }

            if (boundHeader != null)
            {
                switch (boundHeader)
                {
                    // Only elements that are UIElements are placed. The header goes into
                    // HeadersPanel and its MemberBody into BodiesPanel, so both panels always gain
                    // or lose children in pairs. MemberBody is cast directly, so it must be a
                    // UIElement or the cast throws.
                    case UIElement element:
                        this.HeadersPanel.Children.Add(element);
                        this.BodiesPanel.Children.Add((UIElement)boundHeader.MemberBody);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Removes the passed member header from the display.
        /// </summary>
        /// <param name="header">The member header that needs to be removed.</param>
        private void RemoveHeader(MemberHeaderViewModel header)
        {
            // A header moved in from another viewport is found through the viewport request
            // register first, because the pending request's element is what sits in the panels.
            // While either register holds a request, the method returns after checking it, even
            // when the ids differ, so the panel search below is skipped.
            if (viewportRequestRegister.Request is { } boundHeader)
            {
                if (header.MemberId.Equals(boundHeader.MemberId))
                {
                    this.HeadersPanel.Children.Remove(boundHeader as UIElement);
                    this.BodiesPanel.Children.Remove((UIElement)boundHeader.MemberBody);
                }

                return;
            }

            if (dockRequestRegister.Request is { } request)
            {
                if (header.MemberId.Equals(request.MemberId))
                {
                    this.HeadersPanel.Children.Remove(request as UIElement);
                    this.BodiesPanel.Children.Remove((UIElement)request.MemberBody);
                }

                return;
            }

            // Removing inside the foreach is only allowed because the loop returns right after the
            // removal. At most one element per member id is removed.
            foreach (var child in this.HeadersPanel.Children)
            {
                if (child is HeaderElement childHeader)
                {
                    if (header.MemberId.Equals(childHeader.MemberId))
                    {
                        this.HeadersPanel.Children.Remove(childHeader as UIElement);
                        this.BodiesPanel.Children.Remove((UIElement)childHeader.MemberBody);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Attaches the events.
        /// </summary>
        private void AttachEvents()
        {
            // The grab subscription is attached even when the view model is null. The overlay
            // handlers are attached only for a non-null view model.
            this.compositeDisposable.Add(this.eventPublisher.GetEvent<ViewsGrabEvent>().Subscribe(this.OnGrabbed));

            if (this.viewModel != null)
            {
                this.Overlay.DockRequested += this.OnDockRequested;
                this.Overlay.Hovered += this.OnHovered;
                this.compositeDisposable.Add(this.eventPublisher.GetEvent<ViewsMoveEvent>().Subscribe(this.OnMoved));
                this.compositeDisposable.Add(this.eventPublisher.GetEvent<ViewsDropEvent>().Subscribe(this.OnDrop));

                // When the view model is disposed, OnDetached tears down this view. ObserveOn
                // makes sure that teardown runs on the main scheduler.
                this.compositeDisposable.Add(this.viewModel.WhenDisposing.ObserveOn(synchronizer.MainScheduler).Subscribe(this.OnDetached));
            }
        }

        /// <summary>
        /// Reacts to the overlay asking for a member to be docked into this viewport.
        /// </summary>
        /// <param name="sender">The sender that delivered this message.</param>
        /// <param name="e">The arguments for this event.</param>
        private void OnDockRequested(object sender, DockRequestEventArgs e)
        {
            // If docking is disabled or no request is present, the dock request is ignored. The
            // element is docked before the command runs, and the command receives the member id
            // and the drop position.
            if (!this.viewModel.IsDockingEnabled || e?.Request == null)
            {
                return;
            }

            e.Request.Dock();
            var dockingRequest = new DockingRequest(e.Request.MemberId, e.Position);
            this.viewModel.DockCommand.Execute(dockingRequest);
        }

        /// <summary>
        /// Reacts to the cursor hovering over the overlay control.
        /// </summary>
        /// <param name="sender">The source of the hovering event.</param>
        /// <param name="hoverEvent">The arguments telling whether the overlay is being hovered.</param>
        private void OnHovered(object sender, ViewportHoverEventArgs hoverEvent)
        {
            this.viewModel.HoverCommand.Execute(hoverEvent.Hovering);
        }

        /// <summary>
        /// Reacte to a <see cref="ViewsGrabEvent"/>. The Grabbed element may or may not be a <see cref="HeaderElement"/>.
        /// </summary>
        /// <param name="grab">The graber element.</param>
        private void OnGrabbed(ViewsGrabEvent grab)
        {
            // GrabbedObject and GrabbedWindow may be other types. In that case the overlay
            // receives null for them.
            this.Overlay.UpdateDockTarget(grab.Location, grab.GrabbedObject as HeaderElement, grab.GrabbedWindow as Window);
        }

        /// <summary>
        /// Reacts to a <see cref="ViewsMoveEvent"/>. The object being moved may or may not be a <see cref="HeaderElement"/>.
        /// </summary>
        /// <param name="moveEvent">The move event.</param>
        private void OnMoved(ViewsMoveEvent moveEvent)
        {
            this.Overlay.UpdateDockTarget(moveEvent.Location, moveEvent.MovedObject as HeaderElement, moveEvent.MovedWindow as Window);
        }

        /// <summary>
        /// Reacts to a <see cref="ViewsDropEvent"/>, may or may not have been performed over a <see cref="HeaderElement"/>.
        /// </summary>
        /// <param name="dropEvent">The drop that was just received.</param>
        private void OnDrop(ViewsDropEvent dropEvent)
        {
            // The overlay follows the drag while active and commits the side chosen once the drag is over.
            this.Overlay.IsOverlayActive = false;
            this.Overlay.UpdateOverlayState(dropEvent.ToBeDocked as HeaderElement);
            this.Overlay.IsOverlayActive = true;
        }

        /// <summary>
        /// Detaches the viewport by completing all disposables and detaching from the overlay object.
        /// </summary>
        /// <param name="viewModel">The view model that has disposed. Ignored here.</param>
        private void OnDetached(IDisposable viewModel)
        {
            // The overlay handlers are unhooked here before the disposables are released.
            this.Overlay.DockRequested -= this.OnDockRequested;
            this.Overlay.Hovered -= this.OnHovered;

            // Clear disposes the subscriptions but leaves the container usable for a view model
            // attached later, which Dispose would not.
            this.compositeDisposable.Clear();
        }

        /// <summary>
        /// Stores the new location of the viewport.
        /// </summary>
        /// <param name="location">The new location.</param>
        private void OnLocationUpdated(Point location)
        {
            this.SetValue(LocationPropertyKey, location);
        }

        /// <summary>
        /// Stores the new span of the viewport.
        /// </summary>
        /// <param name="span">The new span.</param>
        private void OnSpanUpdated(Size span)
        {
            this.SetValue(SpanPropertyKey, span);
        }
    }
}
