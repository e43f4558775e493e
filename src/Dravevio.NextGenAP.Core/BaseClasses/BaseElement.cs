using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Dravevio.NextGenAP.Core.BaseClasses
{
    /// <summary>
    /// Base class of the elements drawn on a host: a canvas at a position, with a name, selection and print state,
    /// the behaviors its subclass gives it, and copies of itself.
    /// </summary>
    public abstract class BaseElement : Canvas
    {
        /// <summary>
        /// The value of <see cref="X"/> and <see cref="Y"/> while the element has no position.
        /// </summary>
        private const double Unset = -1;

        private int _order;

        #region Dependency Properties / Events

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            nameof(IsSelected), typeof(bool), typeof(BaseElement), new PropertyMetadata(false, OnIsSelectedChanged));

        public static readonly DependencyProperty IsPrintModeProperty = DependencyProperty.Register(
            nameof(IsPrintMode), typeof(bool), typeof(BaseElement), new PropertyMetadata(false, OnIsPrintModeChanged));

        public static readonly DependencyProperty IsUsedProperty = DependencyProperty.Register(
            nameof(IsUsed), typeof(bool), typeof(BaseElement), new PropertyMetadata(false));

        public static readonly DependencyProperty DisplayNameProperty = DependencyProperty.Register(
            nameof(DisplayName), typeof(string), typeof(BaseElement), new PropertyMetadata(null, OnNameChanged));

        public static readonly DependencyProperty ShortNameProperty = DependencyProperty.Register(
            nameof(ShortName), typeof(string), typeof(BaseElement), new PropertyMetadata(null, OnNameChanged));

        /// <summary>
        /// Raised, bubbling, on an element whose connections have changed.
        /// </summary>
        public static readonly RoutedEvent ConnectionsChangedEvent = EventManager.RegisterRoutedEvent(
            "ConnectionsChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BaseElement));

        /// <summary>
        /// Raised on an element whose <see cref="Order"/> has changed.
        /// </summary>
        public static readonly RoutedEvent OrderChangedEvent = EventManager.RegisterRoutedEvent(
            "OrderChanged", RoutingStrategy.Direct, typeof(EventHandler), typeof(BaseElement));

        #endregion

        #region Constructor

        protected BaseElement()
        {
            Id = Guid.NewGuid();

            Loaded += OnLoadedEvent;
            Unloaded += OnUnloadedEvent;

            InitializeBehaviors(Interaction.GetBehaviors(this));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the identity of the element.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// Gets or sets the left of the element on its host (<see cref="Canvas.LeftProperty"/>); -1 while it has no position.
        /// </summary>
        public double X
        {
            get => double.IsNaN(GetLeft(this)) ? Unset : GetLeft(this);
            set => SetLeft(this, value);
        }

        /// <summary>
        /// Gets or sets the top of the element on its host (<see cref="Canvas.TopProperty"/>); -1 while it has no position.
        /// </summary>
        public double Y
        {
            get => double.IsNaN(GetTop(this)) ? Unset : GetTop(this);
            set => SetTop(this, value);
        }

        /// <summary>
        /// Gets the position of the element on its host.
        /// </summary>
        public Point Position => new Point(X, Y);

        /// <summary>
        /// Gets the area the element takes on its host.
        /// </summary>
        public Rect Bounds => new Rect(X, Y, DesiredSize.Width, DesiredSize.Height);

        /// <summary>
        /// Gets or sets the z-order of the element on its host.
        /// </summary>
        public int ZIndex
        {
            get => GetZIndex(this);
            set => SetZIndex(this, value);
        }

        /// <summary>
        /// Gets or sets the position of the element in an order, such as the number of a sequence state.
        /// Raises <see cref="OrderChangedEvent"/> when it changes.
        /// </summary>
        public int Order
        {
            get => _order;
            set
            {
                if (_order == value)
                {
                    return;
                }

                _order = value;
                RaiseEvent(new RoutedEventArgs(OrderChangedEvent, this));
            }
        }

        /// <summary>
        /// Gets or sets the name of the element; <see cref="GetDefaultDisplayName"/> until one is set.
        /// </summary>
        public string DisplayName
        {
            get => (string)GetValue(DisplayNameProperty) ?? GetDefaultDisplayName();
            set => SetValue(DisplayNameProperty, value);
        }

        /// <summary>
        /// Gets or sets the short name of the element; <see cref="DefaultShortName"/> until one is set.
        /// </summary>
        public string ShortName
        {
            get => (string)GetValue(ShortNameProperty) ?? DefaultShortName;
            set => SetValue(ShortNameProperty, value);
        }

        /// <summary>
        /// Gets the short name of an element of this type.
        /// </summary>
        public string DefaultShortName => GetDefaultShortName();

        /// <summary>
        /// Gets or sets whether the element is selected.
        /// </summary>
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// Gets or sets whether the element is drawn for printing.
        /// </summary>
        public bool IsPrintMode
        {
            get => (bool)GetValue(IsPrintModeProperty);
            set => SetValue(IsPrintModeProperty, value);
        }

        /// <summary>
        /// Gets or sets whether the element is already used in a program, so that it may not be dropped again.
        /// </summary>
        public bool IsUsed
        {
            get => (bool)GetValue(IsUsedProperty);
            set => SetValue(IsUsedProperty, value);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Moves the element; a coordinate that is not given stays.
        /// </summary>
        public void SetCurrent(double? x = null, double? y = null)
        {
            if (x.HasValue)
            {
                X = x.Value;
            }

            if (y.HasValue)
            {
                Y = y.Value;
            }
        }

        /// <summary>
        /// Gets the point connections attach to: by default the center of the element.
        /// </summary>
        public virtual Point GetPivotPoint()
        {
            var bounds = Bounds;
            return new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
        }

        /// <summary>
        /// Gets the area the element and everything attached to it take on the host.
        /// </summary>
        public virtual Rect GetTotalBounds()
        {
            return Bounds;
        }

        /// <summary>
        /// Creates a new element of the same type with the same members.
        /// </summary>
        public virtual BaseElement DeepCopy()
        {
            return CreateCopy();
        }

        /// <summary>
        /// Creates a new element of the same type with the same members, sharing what its subclass holds by reference.
        /// </summary>
        public virtual BaseElement ShallowCopy()
        {
            return CreateCopy();
        }

        /// <summary>
        /// Copies position, names and order to <paramref name="target"/>.
        /// </summary>
        public void CopyMembers(BaseElement target)
        {
            if (target == null)
            {
                return;
            }

            SetLeft(target, GetLeft(this));
            SetTop(target, GetTop(this));
            target.SetValue(DisplayNameProperty, GetValue(DisplayNameProperty));
            target.SetValue(ShortNameProperty, GetValue(ShortNameProperty));
            target.Order = Order;
        }

        /// <summary>
        /// Detaches every behavior of the element, so that it no longer reacts to drags, drops and messages.
        /// </summary>
        public void DetachBehaviors()
        {
            Interaction.GetBehaviors(this).Clear();
        }

        /// <summary>
        /// Releases the element's subscriptions: its behaviors are detached.
        /// </summary>
        public void Unregister()
        {
            DetachBehaviors();
        }

        /// <summary>
        /// Removes the element from the items control or panel that holds it.
        /// </summary>
        public void RemoveFromParent()
        {
            switch (Parent)
            {
                case ItemsControl itemsControl:
                    itemsControl.Items.Remove(this);
                    break;
                case Panel panel:
                    panel.Children.Remove(this);
                    break;
            }
        }

        /// <summary>
        /// Tells the element that the work mode of its host has changed, so that it is laid out and drawn again.
        /// </summary>
        public virtual void WorkModeChanged()
        {
            InvalidateMeasure();
            InvalidateVisual();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Adds the behaviors of the element; called once, when it is created.
        /// </summary>
        /// <param name="behaviors">The behaviors of the element</param>
        protected virtual void InitializeBehaviors(BehaviorCollection behaviors)
        {
            // A plain element has no behavior.
        }

        /// <summary>
        /// Called when the element has been loaded into the visual tree.
        /// </summary>
        protected virtual void OnLoaded()
        {
            // Hook for subclasses.
        }

        /// <summary>
        /// Called when the element has been removed from the visual tree.
        /// </summary>
        protected virtual void OnUnloaded()
        {
            // Hook for subclasses.
        }

        /// <summary>
        /// Applies the print mode: the child elements follow it and the element is drawn again.
        /// </summary>
        /// <param name="printModeValue">Whether the element is drawn for printing</param>
        protected virtual void SetPrintMode(bool printModeValue)
        {
            foreach (var child in InternalChildren.OfType<BaseElement>().ToList())
            {
                child.IsPrintMode = printModeValue;
            }

            InvalidateVisual();
        }

        /// <summary>
        /// Called when <see cref="DisplayName"/> or <see cref="ShortName"/> has changed; draws the element again.
        /// </summary>
        protected virtual void OnDisplayNameOrShortNameChanged()
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Gets the name of an element of this type.
        /// </summary>
        protected virtual string GetDefaultDisplayName()
        {
            return string.Empty;
        }

        /// <summary>
        /// Gets the short name of an element of this type.
        /// </summary>
        protected virtual string GetDefaultShortName()
        {
            return string.Empty;
        }

        #endregion

        #region Private Methods

        private BaseElement CreateCopy()
        {
            var copy = (BaseElement)Activator.CreateInstance(GetType());
            CopyMembers(copy);
            return copy;
        }

        private void OnLoadedEvent(object sender, RoutedEventArgs e)
        {
            OnLoaded();
        }

        private void OnUnloadedEvent(object sender, RoutedEventArgs e)
        {
            OnUnloaded();
        }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (BaseElement)d;
            element.InvalidateMeasure();
            element.InvalidateArrange();
            element.InvalidateVisual();
        }

        private static void OnIsPrintModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BaseElement)d).SetPrintMode((bool)e.NewValue);
        }

        private static void OnNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BaseElement)d).OnDisplayNameOrShortNameChanged();
        }

        #endregion
    }
}
