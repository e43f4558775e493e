// Stand-in for the Blend SDK's System.Windows.Interactivity (not served by NuGet): the non-generic behavior base.
namespace System.Windows.Interactivity
{
    /// <summary>
    /// A behavior that attaches to one <see cref="DependencyObject"/> at a time.
    /// </summary>
    public abstract class Behavior : DependencyObject
    {
        /// <summary>
        /// This base is a plain DependencyObject and implements no IAttachedObject, unlike the
        /// Blend SDK, whose Behavior is an Animatable that can be frozen and cloned.
        /// </summary>
        private readonly Type _associatedType;
        private DependencyObject _associatedObject;

        internal Behavior(Type associatedType)
        {
            _associatedType = associatedType;
        }

        /// <summary>
        /// The object this behavior is attached to, or null.
        /// </summary>
        protected DependencyObject AssociatedObject => _associatedObject;

        /// <summary>
        /// Attaches the behavior to <paramref name="dependencyObject"/>.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            if (ReferenceEquals(dependencyObject, _associatedObject))
            {
                return;
            }

            if (_associatedObject != null)
            {
                throw new InvalidOperationException("The behavior is already attached to another object.");
            }

            if (dependencyObject != null && !_associatedType.IsInstanceOfType(dependencyObject))
            {
                throw new InvalidOperationException($"The behavior can only be attached to a {_associatedType.Name}.");
            }

            _associatedObject = dependencyObject;
            OnAttached();
        }

        /// <summary>
        /// Detaches the behavior from its object.
        /// </summary>
        public void Detach()
        {
            if (_associatedObject == null)
            {
                return;
            }

            OnDetaching();
            _associatedObject = null;
        }

        /// <summary>
        /// Called after the behavior is attached.
        /// </summary>
        protected virtual void OnAttached()
        {
        }

        /// <summary>
        /// Called before the behavior is detached.
        /// </summary>
        protected virtual void OnDetaching()
        {
        }
    }

    /// <summary>
    /// A behavior that attaches to an object of type <typeparamref name="T"/>.
    /// </summary>
    public abstract class Behavior<T> : Behavior
        where T : DependencyObject
    {
        protected Behavior()
            : base(typeof(T))
        {
        }

        /// <summary>
        /// The object this behavior is attached to, or null.
        /// </summary>
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }
}
