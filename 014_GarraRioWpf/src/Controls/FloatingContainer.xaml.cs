using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls
{
	/// <summary>
	/// Interaction logic for FloatingContainer.xaml
	/// </summary>
	internal sealed partial class FloatingContainer : ContentControl
	{
		#region Public Dependency Properties

		/// <summary>
		/// Defines the DependencyProperty for <see cref="Title"/>.
		/// </summary>
		public static readonly DependencyProperty TitleProperty;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="HasTitleBar"/>.
		/// </summary>
		public static readonly DependencyProperty HasTitleBarProperty;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="Body"/>.
		/// </summary>
		public static readonly DependencyProperty BodyProperty;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="CanMinimize"/>.
		/// </summary>
		public static readonly DependencyProperty CanMinimizeProperty;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="IsMinimized"/>.
		/// </summary>
		public static readonly DependencyProperty IsMinimizedProperty;

		/// <summary>
		/// Defines the RoutedEvent for <see cref="Minimized"/>.
		/// </summary>
		public static readonly RoutedEvent MinimizedEvent;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="IsRestored"/>.
		/// </summary>
		public static readonly DependencyProperty IsRestoredProperty;

		/// <summary>
		/// Defines the RoutedEvent for <see cref="Restored"/>.
		/// </summary>
		public static readonly RoutedEvent RestoredEvent;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="CanCollapse"/>.
		/// </summary>
		public static readonly DependencyProperty CanCollapseProperty;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="IsCollapsed"/>.
		/// </summary>
		public static readonly DependencyProperty IsCollapsedProperty;

		/// <summary>
		/// Defines the RoutedEvent for <see cref="Collapsed"/>.
		/// </summary>
		public static readonly RoutedEvent CollapsedEvent;

		/// <summary>
		/// Defines the RoutedEvent for <see cref="Opened"/>.
		/// </summary>
		public static readonly RoutedEvent OpenedEvent;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="CloseCommand"/>.
		/// </summary>
		public static DependencyProperty CloseCommandProperty;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="CanClose"/>.
		/// </summary>
		public static readonly DependencyProperty CanCloseProperty;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="IsClosed"/>.
		/// </summary>
		public static readonly DependencyProperty IsClosedProperty;

		/// <summary>
		/// Defines the RoutedEvent for <see cref="Closed"/>.
		/// </summary>
		public static readonly RoutedEvent ClosedEvent;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="CanSelect"/>.
		/// </summary>
		public static readonly DependencyProperty CanSelectProperty;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="IsSelected"/>.
		/// </summary>
		public static readonly DependencyProperty IsSelectedProperty;

		/// <summary>
		/// Defines the RoutedEvent for <see cref="Selected"/>.
		/// </summary>
		public static readonly RoutedEvent SelectedEvent;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="CanGrab"/>.
		/// </summary>
		public static readonly DependencyProperty CanGrabProperty;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="IsGrabbed"/>.
		/// </summary>
		public static readonly DependencyProperty IsGrabbedProperty;

		/// <summary>
		/// Defines the RoutedEvent for <see cref="Grabbed"/>.
		/// </summary>
		public static readonly RoutedEvent GrabbedEvent;

		/// <summary>
		/// Defines the RoutedEvent for <see cref="Released"/>.
		/// </summary>
		public static readonly RoutedEvent ReleasedEvent;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="TopMargin"/>.
		/// </summary>
		public static readonly DependencyProperty TopMarginProperty;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="IsLeftAnchorOn"/>.
		/// </summary>
		public static readonly DependencyProperty IsLeftAnchorOnProperty;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="LeftAnchor"/>.
		/// </summary>
		public static readonly DependencyProperty LeftAnchorProperty;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="IsTopAnchorOn"/>.
		/// </summary>
		public static readonly DependencyProperty IsTopAnchorOnProperty;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="TopAnchor"/>.
		/// </summary>
		public static readonly DependencyProperty TopAnchorProperty;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="IsRightAnchorOn"/>.
		/// </summary>
		public static readonly DependencyProperty IsRightAnchorOnProperty;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="RightAnchor"/>.
		/// </summary>
		public static readonly DependencyProperty RightAnchorProperty;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="IsBottomAnchorOn"/>.
		/// </summary>
		public static readonly DependencyProperty IsBottomAnchorOnProperty;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="BottomAnchor"/>.
		/// </summary>
		public static readonly DependencyProperty BottomAnchorProperty;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="CanResize"/>.
		/// </summary>
		public static readonly DependencyProperty CanResizeProperty;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="BodyMinWidth"/>.
		/// </summary>
		public static readonly DependencyProperty BodyMinWidthProperty;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="BodyMinHeight"/>.
		/// </summary>
		public static readonly DependencyProperty BodyMinHeightProperty;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="CompactWidth"/>.
		/// </summary>
		public static readonly DependencyProperty CompactWidthProperty;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="CompactHeight"/>.
		/// </summary>
		public static readonly DependencyProperty CompactHeightProperty;

		/// <summary>
		/// Defines the DependencyProperty for <see cref="NameString"/>.
		/// </summary>
		public static readonly DependencyProperty NameStringProperty;

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the title of the container.
		/// </summary>
		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance of <see cref="FloatingContainer"/> has a title bar.
		/// </summary>
		public bool HasTitleBar
		{
			get { return (bool)GetValue(HasTitleBarProperty); }
			set { SetValue(HasTitleBarProperty, value); }
		}

		/// <summary>
		/// Gets or sets the body.
		/// </summary>
		public FrameworkElement Body
		{
			get { return (FrameworkElement)GetValue(BodyProperty); }
			set { SetValue(BodyProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether <see cref="FloatingContainer"/> can minimize.
		/// </summary>
		public bool CanMinimize
		{
			get { return (bool)GetValue(CanMinimizeProperty); }
			set
			{
				// Turning off minimizing first takes the container out of the minimized state, so
				// it cannot stay stuck minimized.
				if(value == false && IsMinimized == true)
				{
					IsMinimized = false;
				}

				SetValue(CanMinimizeProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance of <see cref="FloatingContainer"/> is minimized.
		/// </summary>
		public bool IsMinimized
		{
			get { return (bool)GetValue(IsMinimizedProperty); }
			set
			{
				bool oldValue = (bool)GetValue(IsMinimizedProperty);
				// The event fires only on a change to true; setting the same value again raises
				// nothing.
				SetValue(IsMinimizedProperty, value);

				if(oldValue != value)
				{
					if(value == true) OnMinimized();
				}
			}
		}

		/// <summary>
		/// Occurs when the container becomes minimized.
		/// </summary>
		public event RoutedEventHandler Minimized
		{
			add { AddHandler(MinimizedEvent, value); }
			remove { RemoveHandler(MinimizedEvent, value); }
		}

		void OnMinimized()
		{
			RoutedEventArgs newEventArgs = new RoutedEventArgs(FloatingContainer.MinimizedEvent);
			RaiseEvent(newEventArgs);
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="FloatingContainer"/> can restore.
		/// </summary>
		public bool CanRestore
		{
			// Restore is allowed whenever either minimizing or collapsing is allowed.
			get { return (CanMinimize == true) ? true : CanCollapse; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance of <see cref="FloatingContainer"/> is restored.
		/// </summary>
		public bool IsRestored
		{
			get { return (bool)GetValue(IsRestoredProperty); }
			set
			{
				bool oldValue = (bool)GetValue(IsRestoredProperty);
				SetValue(IsRestoredProperty, value);
				
				if(oldValue != value)
				{
					if(value == true) OnRestored();
				}
			}
		}

		/// <summary>
		/// Occurs when the container becomes restored.
		/// </summary>
		public event RoutedEventHandler Restored
		{
			add { AddHandler(RestoredEvent, value); }
			remove { RemoveHandler(RestoredEvent, value); }
		}

		void OnRestored()
		{
			RoutedEventArgs newEventArgs = new RoutedEventArgs(FloatingContainer.RestoredEvent);			
			RaiseEvent(newEventArgs);
		}

		/// <summary>
		/// Gets or sets a value indicating whether the <see cref="FloatingContainer"/> can collapse.
		/// </summary>
		public bool CanCollapse
		{
			get { return (bool)GetValue(CanCollapseProperty); }
			set
			{
				if(value == false && IsCollapsed == true)
				{
					IsCollapsed = false;
				}

				SetValue(CanCollapseProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is collapsed.
		/// </summary>
		public bool IsCollapsed
		{
			get { return (bool)GetValue(IsCollapsedProperty); }
			set
			{
				bool oldValue = (bool)GetValue(IsCollapsedProperty);
				SetValue(IsCollapsedProperty, value);

				if(oldValue != value)
				{
					if(value == true) OnCollapsed();					
				}
			}
		}

		/// <summary>
		/// Occurs when the container becomes collapsed.
		/// </summary>
		public event RoutedEventHandler Collapsed
		{
			add { AddHandler(CollapsedEvent, value); }
			remove { RemoveHandler(CollapsedEvent, value); }
		}

		void OnCollapsed()
		{
			RoutedEventArgs newEventArgs = new RoutedEventArgs(FloatingContainer.CollapsedEvent);			
			RaiseEvent(newEventArgs);
		}

		/// <summary>
		/// Occurs when the container reopens.
		/// </summary>
		public event RoutedEventHandler Opened
		{
			add { AddHandler(OpenedEvent, value); }
			remove { RemoveHandler(OpenedEvent, value); }
		}

		void OnOpened()
		{
			RoutedEventArgs newEventArgs = new RoutedEventArgs(FloatingContainer.OpenedEvent);
			RaiseEvent(newEventArgs);
		}

		/// <summary>
		/// Gets or sets the command to execute when the IsClosed becomes true.
		/// </summary>
		public ICommand CloseCommand
		{
			get { return (ICommand)GetValue(CloseCommandProperty); }
			set { SetValue(CloseCommandProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the <see cref="FloatingContainer"/> can close.
		/// </summary>
		public bool CanClose
		{
			get { return (bool)GetValue(CanCloseProperty); }
			set { SetValue(CanCloseProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is closed.
		/// </summary>
		public bool IsClosed
		{
			get { return (bool)GetValue(IsClosedProperty); }
			set
			{
				bool oldValue = IsClosed;
				SetValue(IsClosedProperty, value);

				// The close path returns early, so the margin is not constrained while the
				// container is closed.
				if(oldValue != value && value == true)
				{
					OnClosed();
					return;
				}

				if(oldValue != value)
				{
					OnOpened();
				}

				// Only reached when the value did not become true; after reopening, the margin is
				// fitted to the parent's current size again.
				this.ConstrainedMargin = this.Margin;
			}
		}

		/// <summary>
		/// Occurs when the container becomes closed.
		/// </summary>
		public event RoutedEventHandler Closed
		{
			add { AddHandler(ClosedEvent, value); }
			remove { RemoveHandler(ClosedEvent, value); }
		}

		void OnClosed()
		{
			RoutedEventArgs newEventArgs = new RoutedEventArgs(FloatingContainer.ClosedEvent);
			RaiseEvent(newEventArgs);

			ICommand command = this.CloseCommand;
			if(command == null)
			{
				return;
			}

			// The command receives IsClosed, which is always true at this point.
			command.Execute(this.IsClosed);
		}

		/// <summary>
		/// Gets or sets a value indicating whether the <see cref="FloatingContainer"/> can select.
		/// </summary>
		public bool CanSelect
		{
			get { return (bool)GetValue(CanSelectProperty); }
			set { SetValue(CanSelectProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is selected.
		/// </summary>
		public bool IsSelected
		{
			get { return (bool)GetValue(IsSelectedProperty); }
			private set
			{
				bool oldValue = IsSelected;
				SetValue(IsSelectedProperty, value);

				if(oldValue != value && value == true)
				{
					OnSelected();
				}
			}
		}

		/// <summary>
		/// Occurs when the container becomes selected.
		/// </summary>
		public event RoutedEventHandler Selected
		{
			add { AddHandler(SelectedEvent, value); }
			remove { RemoveHandler(SelectedEvent, value); }
		}

		void OnSelected()
		{
			RoutedEventArgs newEventArgs = new RoutedEventArgs(FloatingContainer.SelectedEvent);
			RaiseEvent(newEventArgs);
		}

		/// <summary>
		/// Gets or sets a value indicating whether the <see cref="FloatingContainer"/> can grab.
		/// </summary>
		public bool CanGrab
		{
			get { return (bool)GetValue(CanGrabProperty); }
			set { SetValue(CanGrabProperty, value); }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is grabbed.
		/// </summary>
		public bool IsGrabbed
		{
			get { return (bool)GetValue(IsGrabbedProperty); }
			private set
			{
				bool oldValue = IsGrabbed;
				SetValue(IsGrabbedProperty, value);

				if(oldValue != value)
				{
					if(value == true)
					{
						OnGrabbed();
					}
					else
					{
						OnReleased();
					}
				}
			}
		}

		/// <summary>
		/// Occurs when the container becomes grabbed.
		/// </summary>
		public event RoutedEventHandler Grabbed
		{
			add { AddHandler(GrabbedEvent, value); }
			remove { RemoveHandler(GrabbedEvent, value); }
		}

		void OnGrabbed()
		{
			RoutedEventArgs newEventArgs = new RoutedEventArgs(FloatingContainer.GrabbedEvent);
			RaiseEvent(newEventArgs);	
		}

		/// <summary>
		/// Gets a value indicating whether this container is currently not grabbed.
		/// </summary>
		public bool IsGrabActive
		{
			// True when not grabbed, despite the name.
			get { return (bool)GetValue(IsGrabbedProperty) == false; }
		}

		/// <summary>
		/// Occurs when the container is released.
		/// </summary>
		public event RoutedEventHandler Released
		{
			add { AddHandler(ReleasedEvent, value); }
			remove { RemoveHandler(ReleasedEvent, value); }
		}

		void OnReleased()
		{
			RoutedEventArgs newEventArgs = new RoutedEventArgs(FloatingContainer.ReleasedEvent);
			RaiseEvent(newEventArgs);	
		}

		/// <summary>
		/// Gets or sets the top margin of the container.
		/// </summary>
		public int TopMargin
		{
			get { return (int)GetValue(TopMarginProperty); }
			set { SetValue(TopMarginProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance has a left anchor.
		/// </summary>
		public bool IsLeftAnchorOn
		{
			get { return (bool)GetValue(IsLeftAnchorOnProperty); }
			set
			{
				SetValue(IsLeftAnchorOnProperty, value);
				// Left and right anchors are mutually exclusive. Turning on one turns off the
				// other, and that setter then constrains the margin.
				if(value == true && IsRightAnchorOn == true)
				{
					IsRightAnchorOn = false;
				}
				else
				{
					this.ConstrainedMargin = this.Margin;
				}
			}
		}

		/// <summary>
		/// Gets or sets the left anchor.
		/// </summary>
		public double LeftAnchor
		{
			get { return (double)GetValue(LeftAnchorProperty); }
			set
			{
				SetValue(LeftAnchorProperty, value);
				this.ConstrainedMargin = this.Margin;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance has a top anchor.
		/// </summary>
		public bool IsTopAnchorOn
		{
			get { return (bool)GetValue(IsTopAnchorOnProperty); }
			set
			{
				SetValue(IsTopAnchorOnProperty, value);
				if(value == true && IsBottomAnchorOn == true)
				{
					IsBottomAnchorOn = false;
				}
				else
				{
					this.ConstrainedMargin = this.Margin;
				}
			}
		}

		/// <summary>
		/// Gets or sets the top anchor.
		/// </summary>
		public double TopAnchor
		{
			get { return (double)GetValue(TopAnchorProperty); }
			set
			{
				SetValue(TopAnchorProperty, value);
				this.ConstrainedMargin = this.Margin;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance has right anchor.
		/// </summary>
		public bool IsRightAnchorOn
		{
			get { return (bool)GetValue(IsRightAnchorOnProperty); }
			set
			{
				SetValue(IsRightAnchorOnProperty, value);
				if(value == true && IsLeftAnchorOn == true)
				{
					IsLeftAnchorOn = false;
				}
				else
				{
					this.ConstrainedMargin = this.Margin;
				}
			}
		}

		/// <summary>
		/// Gets or sets the right anchor.
		/// </summary>
		public double RightAnchor
		{
			get { return (double)GetValue(RightAnchorProperty); }
			set
			{
				SetValue(RightAnchorProperty, value);
				this.ConstrainedMargin = this.Margin;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance has bottom anchor.
		/// </summary>
		public bool IsBottomAnchorOn
		{
			get { return (bool)GetValue(IsBottomAnchorOnProperty); }
			set
			{
				SetValue(IsBottomAnchorOnProperty, value);
				if(value == true && IsTopAnchorOn == true)
				{
					IsTopAnchorOn = false;
				}
				else
				{
					this.ConstrainedMargin = this.Margin;
				}
			}
		}

		/// <summary>
		/// Gets or sets the bottom anchor.
		/// </summary>
		public double BottomAnchor
		{
			get { return (double)GetValue(BottomAnchorProperty); }
			set
			{
				SetValue(BottomAnchorProperty, value);
				this.ConstrainedMargin = this.Margin;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the <see cref="FloatingContainer"/> can be resized.
		/// </summary>
		public bool CanResize
		{
			get { return (bool)GetValue(CanResizeProperty); }
			set { SetValue(CanResizeProperty, value); }
		}

		/// <summary>
		/// Gets or sets the body minimum width.
		/// </summary>
		public double BodyMinWidth
		{
			get { return (double)GetValue(BodyMinWidthProperty); }
			set { SetValue(BodyMinWidthProperty, value); }
		}

		/// <summary>
		/// Gets or sets the body minimum height.
		/// </summary>
		public double BodyMinHeight
		{
			get { return (double)GetValue(BodyMinHeightProperty); }
			set { SetValue(BodyMinHeightProperty, value); }
		}

		/// <summary>
		/// Gets or sets the body compact width.
		/// </summary>
		public double CompactWidth
		{
			get { return (double)GetValue(CompactWidthProperty); }
			set { SetValue(CompactWidthProperty, value); }
		}

		/// <summary>
		/// Gets or sets the body compact height.
		/// </summary>
		public double CompactHeight
		{
			get { return (double)GetValue(CompactHeightProperty); }
			set { SetValue(CompactHeightProperty, value); }
		}

		/// <summary>
		/// Gets or sets the name of the container.
		/// </summary>
		public string NameString
		{
			get { return (string)GetValue(NameStringProperty); }
			set { SetValue(NameStringProperty, value); }
		}

		#endregion

		#region Private Fields
		
		/// <summary>
		/// Physically holds the parent container reference.
		/// </summary>
		FrameworkElement parentContainer;

		/// <summary>
		/// Indicates if the mouse is over the title label.
		/// </summary>
		bool isMouseOverTitleLabel;

		/// <summary>
		/// Holds the relative X coordinate of title label within the container which
		/// was used to grab the container.
		/// </summary>
		double xInTitleLabel;

		/// <summary>
		/// Holds the Y coordinate of title label within the container which
		/// was used to grab the container.
		/// </summary>
		double yInTitleLabel;

		/// <summary>
		/// Physically holds the horizontal change.
		/// </summary>
		double horizontalChangePhysically;

		/// <summary>
		/// Physically holds the vertical change.
		/// </summary>
		double verticalChangePhysically;

		/// <summary>
		/// Indicates if a resize thumb is being dragged.
		/// </summary>
		bool isUnderDragging;

		/// <summary>
		/// Holds the last width given to the body.
		/// </summary>
		double bodyWidth;

		/// <summary>
		/// Holds the last height given to the body.
		/// </summary>
		double bodyHeight;

		/// <summary>
		/// Physically holds the new left for floating container.
		/// </summary>
		double newLeftPhysically;

		/// <summary>
		/// Physically holds the new top for floating container.
		/// </summary>
		double newTopPhysically;

		/// <summary>
		/// Holds the single touch for the container move.
		/// </summary>
		TouchDevice singleTouch;

		/// <summary>
		/// Holds the moving start position by touch.
		/// </summary>
		Point startPosition;

		/// <summary>
		/// Holds the timestamp of the last touch down.
		/// </summary>
		int startTimestamp;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes static members of the <see cref="FloatingContainer"/> class.
		/// </summary>
		static FloatingContainer()
		{
			TitleProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.Title),
				typeof(string), typeof(FloatingContainer));
			HasTitleBarProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.HasTitleBar),
				typeof(bool), typeof(FloatingContainer));
			BodyProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.Body),
				typeof(FrameworkElement), typeof(FloatingContainer));
			CanMinimizeProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.CanMinimize),
				typeof(bool), typeof(FloatingContainer));
			IsMinimizedProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.IsMinimized),
				typeof(bool), typeof(FloatingContainer));
			MinimizedEvent = EventManager.RegisterRoutedEvent("Minimized", RoutingStrategy.Direct,
				typeof(RoutedEventHandler), typeof(FloatingContainer));
			IsRestoredProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.IsRestored),
				typeof(bool), typeof(FloatingContainer));
			RestoredEvent = EventManager.RegisterRoutedEvent("Restored", RoutingStrategy.Direct,
				typeof(RoutedEventHandler), typeof(FloatingContainer));
			CanCollapseProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.CanCollapse),
				typeof(bool), typeof(FloatingContainer));
			IsCollapsedProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.IsCollapsed),
				typeof(bool), typeof(FloatingContainer));
			CollapsedEvent = EventManager.RegisterRoutedEvent("Collapsed", RoutingStrategy.Direct,
				typeof(RoutedEventHandler), typeof(FloatingContainer));
			OpenedEvent = EventManager.RegisterRoutedEvent("Opened", RoutingStrategy.Direct,
				typeof(RoutedEventHandler), typeof(FloatingContainer));
			CloseCommandProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(c => c.CloseCommand),
				typeof(ICommand), typeof(FloatingContainer));
			CanCloseProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.CanClose),
				typeof(bool), typeof(FloatingContainer));
			IsClosedProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.IsClosed),
				typeof(bool), typeof(FloatingContainer));
			ClosedEvent = EventManager.RegisterRoutedEvent("Closed", RoutingStrategy.Direct,
				typeof(RoutedEventHandler), typeof(FloatingContainer));
			CanSelectProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.CanSelect),
				typeof(bool), typeof(FloatingContainer));
			IsSelectedProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.IsSelected),
				typeof(bool), typeof(FloatingContainer));
			SelectedEvent = EventManager.RegisterRoutedEvent("Selected", RoutingStrategy.Direct,
				typeof(RoutedEventHandler), typeof(FloatingContainer));
			CanGrabProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.CanGrab),
				typeof(bool), typeof(FloatingContainer));
			IsGrabbedProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.IsGrabbed),
				typeof(bool), typeof(FloatingContainer));
			GrabbedEvent = EventManager.RegisterRoutedEvent("Grabbed", RoutingStrategy.Direct,
				typeof(RoutedEventHandler), typeof(FloatingContainer));
			ReleasedEvent = EventManager.RegisterRoutedEvent("Released", RoutingStrategy.Direct,
				typeof(RoutedEventHandler), typeof(FloatingContainer));
			TopMarginProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.TopMargin),
				typeof(int), typeof(FloatingContainer), new PropertyMetadata(0));
			IsLeftAnchorOnProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.IsLeftAnchorOn),
				typeof(bool), typeof(FloatingContainer));
			LeftAnchorProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.LeftAnchor),
				typeof(double), typeof(FloatingContainer));
			IsTopAnchorOnProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.IsTopAnchorOn),
				typeof(bool), typeof(FloatingContainer));
			TopAnchorProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.TopAnchor),
				typeof(double), typeof(FloatingContainer));
			IsRightAnchorOnProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.IsRightAnchorOn),
				typeof(bool), typeof(FloatingContainer));
			RightAnchorProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.RightAnchor),
				typeof(double), typeof(FloatingContainer));
			IsBottomAnchorOnProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.IsBottomAnchorOn),
				typeof(bool), typeof(FloatingContainer));
			BottomAnchorProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.BottomAnchor),
				typeof(double), typeof(FloatingContainer));
			CanResizeProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.CanResize),
				typeof(bool), typeof(FloatingContainer));
			BodyMinWidthProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.BodyMinWidth),
				typeof(double), typeof(FloatingContainer));
			BodyMinHeightProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.BodyMinHeight),
				typeof(double), typeof(FloatingContainer));
			CompactWidthProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.CompactWidth),
				typeof(double), typeof(FloatingContainer));
			CompactHeightProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.CompactHeight),
				typeof(double), typeof(FloatingContainer));
			NameStringProperty = DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<FloatingContainer>(d => d.NameString),
				typeof(string), typeof(FloatingContainer));

			// Visibility and IsClosed changes are watched through type metadata. The handlers are
			// static and cast the sender.
			UIElement.VisibilityProperty.OverrideMetadata(typeof(FloatingContainer),
				new PropertyMetadata((d, args) => FloatingContainerVisibilityChanged(d, EventArgs.Empty)));
			IsClosedProperty.OverrideMetadata(typeof(FloatingContainer),
				new PropertyMetadata(false, (d, args) => FloatingContainerIsClosedChanged(d, EventArgs.Empty)));
		}

		public FloatingContainer()
		{
			// These fields start at zero, meaning no remembered position, so ConstrainedMargin
			// uses the passed margin.
			this.newLeftPhysically = 0;
			this.newTopPhysically = 0;
			this.startPosition = new Point(0, 0);
			this.startTimestamp = 0;

			this.InitializeComponent();

			this.HasTitleBar = true;
			this.CanSelect = true;
			this.CanGrab = true;
			this.CanMinimize = true;
			this.CanCollapse = false;
			this.CanClose = true;
			this.CanResize = false;
			this.IsRestored = true;
			this.Cursor = Cursors.Arrow;

		}

		#endregion

		#region Methods

		public void Minimize()
		{
			if(this.CanMinimize == true && this.IsMinimized == false)
			{
				this.IsMinimized = true;
			}

			if(this.IsRestored == true)
			{
				this.IsRestored = false;
			}

			if(this.IsCollapsed == true)
			{
				// Leaving the collapsed state puts back the last body size recorded by a resize or
				// a clamp.
				this.Body.Width = this.bodyWidth;
				this.Body.Height = this.bodyHeight;
				this.IsCollapsed = false;
			}
		}

		public void Restore()
		{ 
			if(this.CanRestore == true && this.IsRestored == false)
			{
				this.IsRestored = true;
			}

			if(this.IsMinimized == true)
			{
				this.IsMinimized = false;
			}

			if(this.IsCollapsed == true)
			{
				this.Body.Width = this.bodyWidth;
				this.Body.Height = this.bodyHeight;
				this.IsCollapsed = false;
			}
		}

		public void Collapse()
		{
			if(this.CanCollapse == true && this.IsCollapsed == false)
			{
				this.IsCollapsed = true;
				// The body size is set directly to the compact values; bodyWidth and bodyHeight
				// keep the size to return to.
				this.Body.Width = this.CompactWidth;
				this.Body.Height = this.CompactHeight;
			}

			if(IsMinimized == true) this.IsMinimized = false;
			if(IsRestored == true) this.IsRestored = false;
		}

		public void Select()
		{
			if(this.CanSelect == false)
			{
				return;
			}

			//Bring this container to the top.

			Panel panel = this.parentContainer as Panel;
			if(panel == null)
			{
				return;
			}

			// Changing z-order by reinserting requires the parent to be a Panel; with other
			// parents, Select does nothing.
			panel.Children.Remove(this);
			panel.Children.Add(this);
		}
		
		void TitleLabelOnMouseEnter(object sender, MouseEventArgs e)
		{
			if(this.isMouseOverTitleLabel == false)
			{
				this.isMouseOverTitleLabel = true;

				if(CanSelect == true)
				{					
					// The hand cursor is set application-wide and must be cleared on leave or
					// release, or it stays after the pointer moves off.
					Mouse.OverrideCursor = Cursors.Hand;
				}

				e.Handled = true;
			}
		}

		void TitleLabelOnMouseLeave(object sender, MouseEventArgs e)
		{
			if(this.isMouseOverTitleLabel == false)
			{
				return;
			}

			this.isMouseOverTitleLabel = false;
			Mouse.OverrideCursor = null;
			e.Handled = true;
		}

		void TitleLabelOnMouseDown(object sender, MouseButtonEventArgs e)
		{
			if(e.LeftButton == MouseButtonState.Pressed)
			{
				if(e.ClickCount == 1)
				{
					Point position = e.GetPosition(this.TitleLabel);
					this.FloatingContainerOnPressed(position);
				}
				else if(e.ClickCount == 2 && this.IsGrabbed == false)
				{
					Point position = e.GetPosition(this.TitleLabel);
					this.FloatingContainerOnDoubleClick(position);
				}
			}
		}

		void TitleLabelOnMouseUp(object sender, MouseButtonEventArgs e)
		{
			// Releases are handled only while the pointer is over the label; a release elsewhere
			// leaves IsSelected set.
			if(e.LeftButton != MouseButtonState.Released || this.isMouseOverTitleLabel == false)
			{
				return;
			}

			Point xy = e.GetPosition(this.TitleLabel);

			this.FloatingContainerOnReleased(xy);
		}

		void TitleLabelOnMouseMove(object sender, MouseEventArgs e)
		{
			if(e.LeftButton != MouseButtonState.Pressed ||
				(e.StylusDevice != null && e.StylusDevice.InAir == true))
			{
				return;
			}

			// A container anchored on both axes cannot be dragged at all; with one axis anchored,
			// it moves only along the free axis.
			if(this.parentContainer == null || this.CanSelect == false || this.CanGrab == false ||
				((this.IsLeftAnchorOn == true || this.IsRightAnchorOn == true) &&
				 (this.IsTopAnchorOn == true || this.IsBottomAnchorOn == true)))
			{
				return;
			}

			// A drag happens only after a press selected the container. The release clears
			// IsSelected again.
			if(this.IsSelected == false)
			{
				return;
			}

			if(this.IsGrabbed == false)
			{
				this.IsGrabbed = true;
				// Capture keeps the move events coming once the pointer leaves the title label
				// during a fast drag.
				Mouse.Capture(this.TitleLabel, CaptureMode.Element);
			}

			Point xy = e.GetPosition(this.TitleLabel);
			this.FloatingContainerMove(xy);
		}

		void FloatingContainerMove(Point xy)
		{
			double left;
			double top;

			if(this.IsLeftAnchorOn == true)
			{
				left = this.LeftAnchor;
			}
			else if(this.IsRightAnchorOn == true)
			{
				// A right anchor turns into a left margin: parent 800 wide, RightAnchor 10 and
				// container 200 wide give left 590.
				left = this.parentContainer.ActualWidth - this.RightAnchor - this.ActualWidth;
			}
			else
			{
				Thickness margin = this.ConstrainedMargin;
				// Drag keeps the grab point fixed under the pointer: the new left is the current
				// left plus how far the pointer moved from where it grabbed the label. E.g. left
				// 100, grabbed at x 40, pointer now at x 55, so the new left is 115.
				double x = margin.Left + xy.X - this.xInTitleLabel;

				// Clamping to the right edge comes before the Math.Max with 0, so a container
				// wider than its parent ends up pinned at left 0, not at a negative left.
				if(x + this.ActualWidth > this.parentContainer.ActualWidth)
				{
					x = this.parentContainer.ActualWidth - this.ActualWidth;
				}

				left = Math.Max(0, Math.Round(x));
			}

			if(this.IsTopAnchorOn == true)
			{
				top = this.TopAnchor;
			}
			else if(this.IsBottomAnchorOn == true)
			{
				top = this.parentContainer.ActualHeight - this.BottomAnchor - this.ActualHeight;
			}
			else
			{
				Thickness margin = this.ConstrainedMargin;
				double y = margin.Top + xy.Y - this.yInTitleLabel;

				if(y + this.ActualHeight > this.parentContainer.ActualHeight)
				{
					y = this.parentContainer.ActualHeight - this.ActualHeight;
				}

				// Vertical floor is TopMargin minus 20, never below 0; e.g. TopMargin 50 lets the
				// top edge rise to 30, TopMargin 10 gives a floor of 0.
				top = Math.Max(Math.Max(this.TopMargin - 20, 0), Math.Round(y));
			}

			// These remembered positions take priority over the passed value in ConstrainedMargin
			// whenever they are positive.
			this.newLeftPhysically = left;
			this.newTopPhysically = top;
			// Right and bottom are zeroed because the container is placed only through Left/Top
			// with top-left alignment.
			this.Margin = new Thickness(left, top, 0, 0);
		}

		void TouchDownTitleLabel(object sender, TouchEventArgs e)
		{
			// A new touch replaces the previous one; its handlers are removed so two devices
			// cannot both move the container.
			if(this.singleTouch != null)
			{
				this.singleTouch.Deactivated -= OnMoveTouchDeactivated;
				this.singleTouch.Updated -= OnMoveTouchUpdated;
			}

			var titleLabel = this.TitleLabel as IInputElement;

			if(titleLabel != null)
			{
				TouchPoint touchPoint = e.GetTouchPoint(titleLabel);
				bool isDoubleTap = this.CheckDoubleTap(touchPoint.Position, e.Timestamp);

				if(isDoubleTap == true)
				{
					this.FloatingContainerOnDoubleClick(touchPoint.Position);
				}
				else
				{
					this.FloatingContainerOnPressed(touchPoint.Position);

					this.singleTouch = e.TouchDevice;
					this.singleTouch.Updated += OnMoveTouchUpdated;
					this.singleTouch.Deactivated += OnMoveTouchDeactivated;
					this.startPosition = touchPoint.Position;
				}

				// The timestamp of every touch-down is recorded, so a third quick tap can pair
				// with the second.
				this.startTimestamp = e.Timestamp;
			}
		}

		void OnMoveTouchUpdated(object sender, EventArgs e)
		{
			if(this.singleTouch != null)
			{
				var titleLabel = this.TitleLabel as IInputElement;

				if(titleLabel != null)
				{
					Point position = singleTouch.GetTouchPoint(titleLabel).Position;

					// Touch points above the label reuse the last Y, so the container does not
					// jump upward.
					if(position.Y < 0)
					{
						position = new Point(position.X, this.startPosition.Y);
					}

					// Touch updates without movement are dropped, so the container is not laid out
					// again for nothing.
					if(this.startPosition.Equals(position) == true)
						return;

					this.startPosition = position;
					this.FloatingContainerMove(position);
				}
			}
		}

		void OnMoveTouchDeactivated(object sender, EventArgs e)
		{
			this.singleTouch.Deactivated -= OnMoveTouchDeactivated;
			this.FloatingContainerOnReleased(this.startPosition);
			this.singleTouch.Updated -= OnMoveTouchUpdated;
		}

		void FloatingContainerOnDoubleClick(Point point)
		{
			if(this.CanSelect == true)
			{
				// On a double click the container stays selected only if it cannot minimize,
				// because the double click will minimize or restore it.
				this.IsSelected = this.CanMinimize == false;

				if(this.IsSelected == false)
				{
					this.UpdateTitleLabelCursor(point);
				}
				else if(this.CanGrab == true &&
					((this.IsLeftAnchorOn == false && this.IsRightAnchorOn == false) ||
					 (this.IsTopAnchorOn == false && this.IsBottomAnchorOn == false)))
				{
					Mouse.OverrideCursor = Cursors.SizeAll;
				}
			}

			//Minimize or restore the container when its title bar is double clicked.
			if(this.IsMinimized == true)
			{
				this.Restore();
			}
			else
			{
				this.Minimize();
			}
		}

		void FloatingContainerOnPressed(Point point)
		{
			if(this.CanSelect == false)
			{
				return;
			}

			this.IsSelected = true;

			this.xInTitleLabel = point.X;
			this.yInTitleLabel = point.Y;
			this.Bringto();

			if(this.CanGrab == true &&
				((this.IsLeftAnchorOn == false && this.IsRightAnchorOn == false) ||
				 (this.IsTopAnchorOn == false && this.IsBottomAnchorOn == false)))
			{
				Mouse.OverrideCursor = Cursors.SizeAll;
			}
		}

		void FloatingContainerOnReleased(Point point)
		{
			if(this.CanSelect == false)
			{
				return;
			}

			this.IsSelected = false;

			if(this.IsGrabbed == true && this.CanGrab == true &&
				((this.IsLeftAnchorOn == false && this.IsRightAnchorOn == false) ||
				 (this.IsTopAnchorOn == false && this.IsBottomAnchorOn == false)))
			{
				Mouse.Capture(this.TitleLabel, CaptureMode.None);
				this.IsGrabbed = false;
			}

			this.UpdateTitleLabelCursor(point);
		}

		bool CheckDoubleTap(Point position, int timestamp)
		{
			// A double tap is two touch-downs no more than 200 timestamp units apart and within 5
			// px on both axes of the last touch-down.
			if(Math.Abs(this.startTimestamp - timestamp) <= 200 &&
				Math.Abs(this.startPosition.X - position.X) <= 5)
			{
				return Math.Abs(this.startPosition.Y - position.Y) <= 5;
			}

			return false;
		}

		void UpdateTitleLabelCursor(Point point)
		{
			if(this.CanSelect == true &&
				point.X >= 0 && point.X <= this.TitleLabel.ActualWidth &&
				point.Y >= 0 && point.Y <= this.TitleLabel.ActualHeight)
			{
				Mouse.OverrideCursor = Cursors.Hand;
				return;
			}

			Mouse.OverrideCursor = null;
		}

		void MinimizeButtonOnClick(object sender, RoutedEventArgs e)
		{
			if(this.IsMinimized == false)
			{
				this.Minimize();
			}
		}

		void CollapseButtonOnClick(object sender, RoutedEventArgs e)
		{
			if(this.IsCollapsed == false)
			{
				this.Collapse();
			}
		}

		void RestoreButtonOnClick(object sender, RoutedEventArgs e)
		{
			if(this.IsRestored == false)
			{
				this.Restore();
			}
		}

		void FloatingContainerSizeChanged(object sender, SizeChangedEventArgs e)
		{
			if(this.parentContainer == null || this.Body == null)
			{
				return;
			}

			Thickness margin = this.ConstrainedMargin;

			double left = margin.Left;
			double top = margin.Top;

			if(this.IsLeftAnchorOn == true)
			{
				left = this.LeftAnchor;
			}
			else if(this.IsRightAnchorOn == true)
			{
				left = this.parentContainer.ActualWidth - this.RightAnchor - this.ActualWidth;
			}
			else if(e.WidthChanged == true)
			{
				Size newSize = e.NewSize;

				// Handles a shrinking parent: the container is pushed left, and if it is wider
				// than the parent it goes to 0 and the body shrinks when resizing is allowed.
				if(newSize.Width < margin.Left + this.ActualWidth)
				{
					if(newSize.Width < this.ActualWidth)
					{
						if(this.CanResize == true)
						{
							double width = this.Body.ActualWidth + newSize.Width - this.ActualWidth;
							width = width < this.BodyMinWidth ? this.BodyMinWidth : width;
							this.bodyWidth = width;
							this.Body.Width = width;
						}

						left = 0;
					}
					else
					{
						left = newSize.Width - this.ActualWidth;
					}
				}
			}

			if(this.IsTopAnchorOn == true)
			{
				top = this.TopAnchor;
			}
			else if(this.IsBottomAnchorOn == true)
			{
				top = this.parentContainer.ActualHeight - this.BottomAnchor - this.ActualHeight;
			}
			else if(e.HeightChanged == true)
			{
				Size newSize = e.NewSize;

				if(newSize.Height < margin.Top + this.ActualHeight)
				{
					if(newSize.Height < this.ActualHeight)
					{
						if(this.CanResize == true)
						{
							double height = this.Body.ActualHeight + newSize.Height - this.ActualHeight;
							height = height < this.BodyMinHeight ? this.BodyMinHeight : height;
							this.bodyHeight = height;
							this.Body.Height = height;
						}

						top = 0;
					}
					else
					{
						top = newSize.Height - this.ActualHeight;
					}
				}
			}

			// A remembered left or top is replaced only if one was already set, so a zero still
			// means none is remembered.
			this.newLeftPhysically = newLeftPhysically > 0 ? left : 0;
			this.newTopPhysically = newTopPhysically > 0 ? top : 0;
			this.Margin = new Thickness(left, top, 0, 0);
		}

		void FloatingContainerOnLoaded(object sender, RoutedEventArgs e)
		{
			this.ConstrainedMargin = this.Margin;
		}

		void OnTopThumbDragDelta(object sender, DragDeltaEventArgs e)
		{
			this.ResizeTop(e);
			e.Handled = true;
		}

		void OnTopRightThumbDragDelta(object sender, DragDeltaEventArgs e)
		{
			// Corner thumbs apply both axes with one delta. Each axis keeps its own carry, so one
			// clamp does not block the other axis.
			this.ResizeRight(e);
			this.ResizeTop(e);
			e.Handled = true;
		}

		void OnRightThumbDragDelta(object sender, DragDeltaEventArgs e)
		{
			this.ResizeRight(e);
			e.Handled = true;
		}

		void OnBottomRightThumbDragDelta(object sender, DragDeltaEventArgs e)
		{
			this.ResizeRight(e);
			this.ResizeBottom(e);
			e.Handled = true;
		}

		void OnBottomThumbDragDelta(object sender, DragDeltaEventArgs e)
		{
			this.ResizeBottom(e);
			e.Handled = true;
		}

		void OnBottomLeftThumbDragDelta(object sender, DragDeltaEventArgs e)
		{
			this.ResizeLeft(e);
			this.ResizeBottom(e);
			e.Handled = true;
		}

		void OnLeftThumbDragDelta(object sender, DragDeltaEventArgs e)
		{
			this.ResizeLeft(e);
			e.Handled = true;
		}

		void OnTopLeftThumbDragDelta(object sender, DragDeltaEventArgs e)
		{
			this.ResizeLeft(e);
			this.ResizeTop(e);
			e.Handled = true;
		}

		void OnThumbDragStarted(object sender, DragStartedEventArgs e)
		{
			this.isUnderDragging = true;

			// Each new drag starts with no carried overshoot; a stale carry would swallow the
			// first movements.
			this.verticalChangePhysically = 0;
			this.horizontalChangePhysically = 0;
		}

		void OnThumbDragCompleted(object sender, DragCompletedEventArgs e)
		{
			this.isUnderDragging = false;
		}

		private void ResizeTop(DragDeltaEventArgs e)
		{
			if(this.Body == null || this.IsTopAnchorOn == true || this.IsCollapsed == true)
			{
				return;
			}

			// Overshoot carry: once a clamp has eaten part of the drag, deltas smaller in
			// magnitude than the stored excess are swallowed. This stops the edge from following
			// the pointer until the pointer comes back to where the clamp began.
			if(Math.Abs(this.verticalChangePhysically) > Math.Abs(e.VerticalChange))
			{
				this.verticalChangePhysically = e.VerticalChange;
				return;
			}

			Thickness margin = this.Margin;
			double top = margin.Top;
			double height = this.Body.ActualHeight;

			if(e.VerticalChange >= 0)
			{
				height -= e.VerticalChange;

				if(height < this.BodyMinHeight)
				{
					// Remember how far the pointer went past the minimum height, so later deltas
					// are swallowed until it returns.
					this.verticalChangePhysically = this.BodyMinHeight - height;
					height = this.BodyMinHeight;
				}
				else
				{
					this.verticalChangePhysically = 0;
				}

				// Only the top edge moves. Shrinking by d moves the top down by the same d, e.g.
				// height 300 minus 20 gives 280, and top goes 100 to 120.
				top += this.Body.ActualHeight - height;
			}
			else
			{
				top += e.VerticalChange;

				if(top <= 0)
				{
					this.verticalChangePhysically = top;
					top = 0;
				}
				else
				{
					this.verticalChangePhysically = 0;
				}

				// Growing upward cannot go above TopMargin minus 20; the floor of -1 only applies
				// when TopMargin is below 19.
				top = top > Math.Max(this.TopMargin - 20, -1) ? top : Math.Max(this.TopMargin - 20, -1);

				margin = this.Margin;
				// Height grows by exactly how far the top actually moved after clamping, so the
				// bottom edge stays put.
				height = height + (margin.Top - top);
			}

			margin = this.Margin;
			this.Margin = new Thickness(margin.Left, top, 0, 0);
			this.bodyHeight = height;
			this.Body.Height = height;
		}

		private void ResizeLeft(DragDeltaEventArgs e)
		{
			if(this.Body == null || this.IsLeftAnchorOn == true || this.IsCollapsed == true)
			{
				return;
			}

			if(Math.Abs(this.horizontalChangePhysically) > Math.Abs(e.HorizontalChange))
			{
				this.horizontalChangePhysically = e.HorizontalChange;
				return;
			}

			Thickness margin = this.Margin;
			double left = margin.Left;
			double width = this.Body.ActualWidth;

			if(e.HorizontalChange >= 0)
			{
				width -= e.HorizontalChange;

				if(width < this.BodyMinWidth)
				{
					this.horizontalChangePhysically = this.BodyMinWidth - width;
					width = this.BodyMinWidth;
				}
				else
				{
					this.horizontalChangePhysically = 0;
				}

				// Mirrors ResizeTop: the left edge moves by the width actually removed, so the
				// right edge stays fixed.
				left += this.Body.ActualWidth - width;
			}
			else
			{
				left += e.HorizontalChange;

				if(left <= 0)
				{
					this.horizontalChangePhysically = left;
					left = 0;
				}
				else
				{
					this.horizontalChangePhysically = 0;
				}

				margin = this.Margin;
				// Width grows only by the distance the left edge really moved, after clamping at
				// 0.
				width = width + (margin.Left - left);
			}

			newLeftPhysically = newLeftPhysically > 0 ? left : 0;

			margin = this.Margin;
			this.Margin = new Thickness(left, margin.Top, 0, 0);
			this.bodyWidth = width;
			this.Body.Width = width;
		}

		private void ResizeRight(DragDeltaEventArgs e)
		{
			if(this.Body == null || this.parentContainer == null || this.IsRightAnchorOn == true || this.IsCollapsed == true)
			{
				return;
			}

			if(Math.Abs(this.horizontalChangePhysically) > Math.Abs(e.HorizontalChange))
			{
				this.horizontalChangePhysically = e.HorizontalChange;
				return;
			}

			double width = this.Body.ActualWidth + e.HorizontalChange;

			if(e.HorizontalChange >= 0)
			{
				double newWidth = this.ActualWidth + e.HorizontalChange;
				Thickness margin = this.Margin;

				if(margin.Left + newWidth > this.parentContainer.ActualWidth)
				{
					// Limits growth to the space left before the parent's right edge. E.g. parent
					// 800, left 500, width 280 gives space 20; a 50 px drag grows the body by 20
					// and carries 30.
					double space = this.parentContainer.ActualWidth - margin.Left - this.ActualWidth;
					width = this.Body.ActualWidth + space;
					this.horizontalChangePhysically = e.HorizontalChange - space;
				}
				else
				{
					this.horizontalChangePhysically = 0;
				}
			}
			else if(width < this.BodyMinWidth)
			{
				// Carry holds the negative excess below BodyMinWidth: body 120 with a -40 drag
				// gives 80; if the min is 100, the carry is -40 + 80 - 100 = -60. That is wrong in
				// magnitude only when min is above width, so the sign stays negative.
				this.horizontalChangePhysically = e.HorizontalChange + width - this.BodyMinWidth;
				width = this.BodyMinWidth;
			}
			else
			{
				this.horizontalChangePhysically = 0;
			}

			this.bodyWidth = width;
			this.Body.Width = width;
		}

		private void ResizeBottom(DragDeltaEventArgs e)
		{
			if(this.Body == null || this.parentContainer == null || this.IsBottomAnchorOn == true || this.IsCollapsed == true)
			{
				return;
			}

			if(Math.Abs(this.verticalChangePhysically) > Math.Abs(e.VerticalChange))
			{
				this.verticalChangePhysically = e.VerticalChange;
				return;
			}

			double height = this.Body.ActualHeight + e.VerticalChange;

			if(e.VerticalChange >= 0)
			{
				double newHeight = this.ActualHeight + e.VerticalChange;
				Thickness margin = this.Margin;

				if(margin.Top + newHeight > this.parentContainer.ActualHeight)
				{
					// Same as ResizeRight, measured against the parent's bottom edge.
					double space = this.parentContainer.ActualHeight - margin.Top - this.ActualHeight;
					height = this.Body.ActualHeight + space;
					this.verticalChangePhysically = e.VerticalChange - space;
				}
				else
				{
					this.verticalChangePhysically = 0;
				}
			}
			else if(height < this.BodyMinHeight)
			{
				this.verticalChangePhysically = e.VerticalChange + height - this.BodyMinHeight;
				height = this.BodyMinHeight;
			}
			else
			{
				this.verticalChangePhysically = 0;
			}

			this.bodyHeight = height;
			this.Body.Height = height;
		}

		static void FloatingContainerIsClosedChanged(object sender, EventArgs e)
		{
			FloatingContainer container = sender as FloatingContainer;
			if(container != null)
			{
				// Closing hides the container but keeps its layout space; visibility then drives
				// IsSelected in the visibility handler.
				container.Visibility = container.IsClosed == true ? Visibility.Hidden : Visibility.Visible;
				if(container.IsClosed == false)
				{
					// When IsClosed goes false through its property setter, Opened is raised here
					// as well as in the setter, so it can fire twice.
					container.OnOpened();
				}
			}
		}

		static void FloatingContainerVisibilityChanged(object sender, EventArgs e)
		{
			FloatingContainer container = sender as FloatingContainer;
			if(container != null)
			{
				if(container.Visibility == Visibility.Visible)
				{
					// Becoming visible selects the container and brings it to the front. Any other
					// visibility clears the selection.
					container.IsSelected = true;
					container.Bringto();
				}
				else
				{
					container.IsSelected = false;
				}
			}
		}

		#endregion

		#region Event Handlers

		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			// While a thumb is being dragged, the Resize methods set Margin themselves.
			// Repositioning here too would fight them.
			if(this.isUnderDragging == false && this.parentContainer != null)
			{
				Thickness margin = this.ConstrainedMargin;

				double left = margin.Left;
				double top = margin.Top;

				if(sizeInfo.WidthChanged == true)
				{
					if(this.IsLeftAnchorOn == true)
					{
						left = this.LeftAnchor;
					}
					else if(this.IsRightAnchorOn == true)
					{
						left = this.parentContainer.ActualWidth - this.RightAnchor - this.ActualWidth;
					}
					else
					{
						// A positive value means the container shrank. Further down, left grows by
						// that amount so the right edge stays in place.
						double widthChange = sizeInfo.PreviousSize.Width - sizeInfo.NewSize.Width;

						// Changes of 1 px or less are ignored, so layout rounding does not make
						// the container creep.
						if(Math.Abs(widthChange) > 1)
						{
							if(sizeInfo.NewSize.Width > this.parentContainer.ActualWidth)
							{
								if(this.CanResize == true)
								{
									// Shrink the body by how much the container overflows the
									// parent, but never below BodyMinWidth.
									double width = this.Body.ActualWidth + this.parentContainer.ActualWidth - this.ActualWidth;
									width = width < this.BodyMinWidth ? this.BodyMinWidth : width;
									this.bodyWidth = width;
									this.Body.Width = width;
								}

								left = 0;
							}
							else if(sizeInfo.PreviousSize.Width > this.parentContainer.ActualWidth ||
								left + widthChange > this.parentContainer.ActualWidth)
							{
								left = this.parentContainer.ActualWidth - sizeInfo.NewSize.Width;
							}
							else
							{
								left += widthChange;
							}

							// Whatever branch ran, the container is never placed left of the
							// parent's origin.
							left = Math.Max(0, left);
						}
					}
				}

				if(sizeInfo.HeightChanged == true)
				{
					if(this.IsTopAnchorOn == true)
					{
						top = this.TopAnchor;
					}
					else if(this.IsBottomAnchorOn == true)
					{
						top = this.parentContainer.ActualHeight - this.BottomAnchor - this.ActualHeight;
					}
					else if(Math.Abs(sizeInfo.PreviousSize.Height - sizeInfo.NewSize.Height) > 1)
					{
						if(sizeInfo.NewSize.Height > this.parentContainer.ActualHeight)
						{
							if(this.CanResize == true)
							{
								double height = this.Body.ActualHeight + this.parentContainer.ActualHeight - this.ActualHeight;
								height = height < this.BodyMinHeight ? this.BodyMinHeight : height;
								this.bodyHeight = height;
								this.Body.Height = height;
							}

							top = 0;
						}
						else if(sizeInfo.PreviousSize.Height > this.parentContainer.ActualHeight ||
							sizeInfo.NewSize.Height + top > this.parentContainer.ActualHeight)
						{
							top = this.parentContainer.ActualHeight - sizeInfo.NewSize.Height;
						}

						top = Math.Max(0, top);
					}
				}

				// Remembered positions are updated only if one was set already; a zero means none
				// is remembered.
				newLeftPhysically = newLeftPhysically > 0 ? left : 0;
				newTopPhysically = newTopPhysically > 0 ? top : 0;

				this.Margin = new Thickness(left, top, 0, 0);
			}

			base.OnRenderSizeChanged(sizeInfo);
		}

		protected override void OnMouseDown(MouseButtonEventArgs e)
		{
			// Prevent the mouse down from being handled by the parent tool windows
			e.Handled = true;

			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseButtonEventArgs e)
		{
			e.Handled = true;

			base.OnMouseUp(e);
		}

		protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
		{
			// when the mouse is down on this floating container, bring it to the front if
			// this floating container can select.
			if(this.CanSelect == true)
			{
				// Preview runs before the children see the press, so clicking anywhere, even a
				// button, brings the container to the front first.
				this.IsSelected = true;
				this.Bringto();
			}

			base.OnPreviewMouseDown(e);
		}

		protected override void OnVisualParentChanged(DependencyObject oldParent)
		{
			// Only a new logical parent rewires the SizeChanged subscription. Re-adding to the
			// same panel, as Bringto does, must not subscribe twice.
			if(this.Parent == null || this.Parent.Equals(this.parentContainer) == true)
			{
				return;
			}

			if(this.parentContainer != null)
			{
				// Unhook from the old parent so it does not keep this instance alive or move it
				// after it leaves.
				this.parentContainer.SizeChanged -= this.FloatingContainerSizeChanged;
			}

			this.parentContainer = this.Parent as FrameworkElement;
			if(this.parentContainer != null)
			{
				this.parentContainer.SizeChanged += this.FloatingContainerSizeChanged;
				// Apply anchors and size limits right away against the new parent's size.
				this.ConstrainedMargin = this.Margin;
				this.MinWidth = 0;
			}

			base.OnVisualParentChanged(oldParent);
		}

		#endregion

		void Bringto()
		{
			// Removing and re-adding puts this last among Children, so it draws above its
			// siblings. The SizeChanged subscription is not touched, because the parent stays the
			// same.
			Panel panel = this.parentContainer as Panel;
			if(panel != null)
			{
				panel.Children.Remove(this);
				panel.Children.Add(this);
			}
		}

		/// <summary>
		/// The getter returns the raw Margin. The setter reworks the value: anchors win, then any
		/// positive remembered position, and only after that the passed value.
		/// </summary>
		public Thickness ConstrainedMargin
		{
			get
			{
				return this.Margin;
			}
			set
			{
				if(this.Body != null && this.parentContainer != null)
				{
					// This reads the current Margin through the getter, not the passed value. The
					// width check includes the left offset, but the height check below does not
					// include the top.
					if(this.parentContainer.ActualWidth < this.ConstrainedMargin.Left + this.ActualWidth)
					{
						if(this.CanResize == true)
						{
							double width = this.Body.ActualWidth + this.parentContainer.ActualWidth - this.ActualWidth;
							width = width < this.BodyMinWidth ? this.BodyMinWidth : width;
							this.bodyWidth = width;
							this.Body.Width = width;
						}

						this.newLeftPhysically = 0;
					}
					if(this.parentContainer.ActualHeight < this.ActualHeight)
					{
						if(this.CanResize == true)
						{
							double height = this.Body.ActualHeight + this.parentContainer.ActualHeight - this.ActualHeight;
							height = height < this.BodyMinHeight ? this.BodyMinHeight : height;
							this.bodyHeight = height;
							this.Body.Height = height;
						}

						this.newTopPhysically = 0;
					}
				}

				// Stops a later Minimize or Restore from giving the body a zero size when it was
				// never resized; the body minimum is used instead.
				if(this.bodyWidth < 1)
				{
					this.bodyWidth = this.BodyMinWidth;
				}
				if(this.bodyHeight < 1)
				{
					this.bodyHeight = this.BodyMinHeight;
				}

				// Each axis is resolved in this order: the left/top anchor, then right/bottom
				// turned into left/top, then the remembered position if positive, then the passed
				// value.
				this.Margin = new Thickness(this.IsLeftAnchorOn == true ? this.LeftAnchor : this.IsRightAnchorOn == true && this.parentContainer != null ?
					 this.parentContainer.ActualWidth - this.RightAnchor - this.ActualWidth :
					 this.newLeftPhysically > 0 ? this.newLeftPhysically : value.Left,
					 this.IsTopAnchorOn == true ? this.TopAnchor : this.IsBottomAnchorOn == true && this.parentContainer != null ?
					 this.parentContainer.ActualHeight - this.BottomAnchor - this.ActualHeight :
					 this.newTopPhysically > 0 ? this.newTopPhysically : value.Top,
					 value.Right, value.Bottom);
			}
		}
	}
}
